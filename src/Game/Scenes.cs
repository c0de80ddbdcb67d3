/*
 * Scene-level component that holds the prefabs used for the plain, special and hidden item kinds,
 * along with a size vector. It exposes these as read-only properties for other code to use.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Game
{
	public class Scenes : MonoBehaviour
	{
		[SerializeField]
		private Item itemPrefab;
		[SerializeField]
		private SpecialItem specialItemPrefab;
		[SerializeField]
		private HiddenItem hiddenItemPrefab;
		[SerializeField]
		private Vector2 size;
		[SerializeField]
		private List<SceneInfo> sceneInfos = new List<SceneInfo>();

		public Vector2 Size { get { return size; } }

		public Item ItemPrefab { get { return itemPrefab; } }
		public SpecialItem SpecialItemPrefab { get { return specialItemPrefab; } }
		public HiddenItem HiddenItemPrefab { get { return hiddenItemPrefab; } }
	}
}
