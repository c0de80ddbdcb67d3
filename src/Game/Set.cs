/*
 * A named group of items with a cursor, Index, that moves forward as items are found. The text ids
 * count down from Count, so the first item asked for gets the highest number. Count reads Items,
 * so Items must be set before Count or the text methods are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoadTrip2017.Game
{
	[Serializable]
	public class Set
	{
		[SerializeField]
		private string id;
		[SerializeField]
		private List<string> itemsById;

		public Set(string id, List<string> itemsById)
		{
			this.id = id;
			this.itemsById = itemsById;
		}

		public Set(string id, List<Item> items)
		{
			this.id = id;
			Items = items;
		}

		public bool IsCompleted
		{
			get { return Items != null && Items.TrueForAll(item => item.IsFound); }
		}

		public bool IsClicked
		{
			get { return Items != null && Items.TrueForAll(item => item.IsClicked); }
		}

		public string Id { get { return id; } }
		public int Count { get { return Items.Count; } }
		public List<Item> Items { get; set; }
		public int Index { get; set; }
		public List<string> ItemsById { get { return itemsById; } }

		public void OnItemFound()
		{
			// Index stops at Count - 1, so extra finds past the last item leave it there.
			if (Index < Count - 1)
			{
				Index++;
			}
		}

		public string GetTextId()
		{
			// With Id "hat" and 3 items, Index 0 gives "hat3" and Index 2 gives "hat1". A
			// single-item set uses the bare Id.
			return Count > 1 ? string.Format("{0}{1}", Id, Count - Index) : Id;
		}

		public string GetAltText()
		{
			return Count > 1 ? string.Format("{0}{1}Alt", Id, Count - Index) : Id + "Alt";
		}

		public override string ToString()
		{
			return string.Format("{0}:{1} Items", Id, Count);
		}
	}
}
