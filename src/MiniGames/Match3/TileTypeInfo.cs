/*
 * Serializable description of one tile type: its name, base sprite, vertical, horizontal and
 * all-arrow variants, and bomb sprite. TileTypes looks entries up by Name. ToString returning Name
 * makes each entry show its type name wherever an object is converted to text.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System;
    using UnityEngine;

    [Serializable]
    public class TileTypeInfo
    {
        /// <summary>
        /// Matched case-insensitively by TileTypes.GetTileTypeInfo but exactly by GetTypeInfos.
        /// </summary>
        [SerializeField] private string name;
        [SerializeField] private Sprite baseSprite;
        [SerializeField] private Sprite baseArrowsVSprite;
        [SerializeField] private Sprite baseArrowsHSprite;
        [SerializeField] private Sprite baseArrowsAllSprite;
        [SerializeField] private Sprite baseBombSprite;

        /////////////////////////////////////////////
        #region Public Properties

        public string Name { get { return this.name; } }
        public Sprite BaseSprite { get { return this.baseSprite; } }
        public Sprite BaseArrowsVSprite { get { return this.baseArrowsVSprite; } }
        public Sprite BaseArrowsHSprite { get { return this.baseArrowsHSprite; } }
        public Sprite BaseArrowsAllSprite { get { return this.baseArrowsAllSprite; } }
        public Sprite BaseBombSprite { get { return this.baseBombSprite; } }

        #endregion
        /////////////////////////////////////////////

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
