/*
 * Serializable map entry whose name, text id, thumbnail sprite and locked flag are set in the
 * inspector through private fields and exposed read-only; nothing here changes them at runtime.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Game
{
    [Serializable]
    public class MapInfo
    {
        [SerializeField]
        private string name;

		[SerializeField]
		private string textId;

        [SerializeField]
        private Sprite thumbSprite;

        [SerializeField]
        private bool isLocked;

		public string Name
		{
			get
			{
				return name;
			}
		}

        public string TextId
        {
            get
            {
                return textId;
            }
        }

        public Sprite ThumbSprite
        {
            get
            {
                return thumbSprite;
            }
        }

        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
        }
    }
}
