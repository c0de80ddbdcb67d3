/*
 * Registry asset of tile types, reached through a static Instance. On first access, Instance
 * searches loaded objects with Resources.FindObjectsOfTypeAll and caches the first TileTypes
 * found. If none is loaded it returns null and searches again next time. Lookups filter
 * tileTypeInfos by name, either as a list or a single case-insensitive match.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    #region Enums
    #endregion

    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Tile Types", fileName = "Assets/Resources/MiniGames/Match3/tileTypes")]
    public class TileTypes : ScriptableObject
    {
        private static TileTypes instance;

        [SerializeField] private List<TileTypeInfo> tileTypeInfos = new List<TileTypeInfo>();
        
        /////////////////////////////////////////////
        #region Public Properties

        public List<TileTypeInfo> TileTypeInfos
        {
            get
            {
                return this.tileTypeInfos;
            }
        }

        public List<string> TileTypeNames
        {
            get
            {
                // Builds a new list on every read.
                return this.tileTypeInfos.Select(info => info.Name).ToList();
            }
        }

        public IEnumerable<TileTypeInfo> GetTypeInfos(List<string> tileTypeNames)
        {
            // An empty list means no filter. Otherwise names must match exactly, and results keep
            // tileTypeInfos order.
            return tileTypeNames.Count == 0
                ? this.tileTypeInfos
                : this.tileTypeInfos.Where(info => tileTypeNames.Contains(info.Name));
        }

        public TileTypeInfo GetTileTypeInfo(string tileTypeName)
        {
            // Returns null if no name matches. Throws if two names differ only in case, such as
            // "Gem" and "gem".
            return this.tileTypeInfos.SingleOrDefault(info => info.Name.Equals(tileTypeName, StringComparison.OrdinalIgnoreCase));
        }

        public static TileTypes Instance
        {
            get
            {
                if (instance == null)
                {
                    // Only loaded objects are searched, so the asset must be in memory first.
                    instance = Resources.FindObjectsOfTypeAll<TileTypes>().FirstOrDefault();
                }
                return instance;
            }
        }

        #endregion
        /////////////////////////////////////////////
    }
}
