/*
 * Gathers every Item under this object, inactive ones included, splits out the hidden and special
 * kinds, and links each serialized Set to its items by name. InitSets must run before Items is
 * read, since Items is null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameKit;
using UnityEngine;

namespace RoadTrip2017.Game
{
	[Serializable]
	public class SceneInfo
	{
		[SerializeField]
		private string name;
		[SerializeField]
		private GameObject prefab;
	}

	public class Scene : MonoBehaviour
	{
		[SerializeField]
		private List<Set> sets = new List<Set>();

		public List<Set> Sets { get { return sets; } }
		public List<Item> Items { get; set; }
		public List<HiddenItem> HiddenItems { get; set; }
		public List<SpecialItem> SpecialItems { get; set; }

		public void InitSets()
		{
			Items = GetComponentsInChildren<Item>(true).ToList();

			HiddenItems = Items.OfType<HiddenItem>().ToList();
			SpecialItems = Items.OfType<SpecialItem>().ToList();

			foreach (Set set in sets)
			{
				// An item joins a set only when its GameObject name equals one of the set's ids;
				// an item named in two sets keeps the later set.
				set.Items = Items.FindAll(item => set.ItemsById.Contains(item.name));
				foreach (var item in set.Items)
				{
					item.Set = set;
				}
			}
		}

		public Item GetItemById(string id)
		{
			// SingleOrDefault returns null when no name matches but throws when two items share
			// the id.
			return Items.SingleOrDefault(item => item.name.Equals(id));
		}
	}

}
