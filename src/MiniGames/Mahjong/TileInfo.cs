/*
 * A serializable pair of a tile value and the sprite shown on its face.
 */
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

	[System.Serializable]
	public class TileInfo {

		[SerializeField] private Sprite sprite;
		[SerializeField] private string value;

		public string Value {
			get { return value; }
			set { this.value = value; }
		}

		public Sprite Sprite { get { return sprite; } }
	}
}
