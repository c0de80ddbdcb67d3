/*
 * Keeps one TileSet per TileSetType, each in the array slot given by the enum's integer value. It
 * also expands the stored sets into the list of tile faces a deck is built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

    [CreateAssetMenu(menuName = "RoadTrip2017/Mahjong/Tile Sets", fileName = "Assets/Resources/MiniGames/Mahjong/tilesets")]
    public class TileSets : ScriptableObject {
        [SerializeField]
        private TileSet[] tileSets = new TileSet[Enum.GetNames(typeof(TileSetType)).Length];

        public bool GetHasTileSet(TileSetType tileSetType) {
            return tileSets[(int)tileSetType] != null;
        }

        public TileSet GetTileSet(TileSetType tileSetType) {
            return tileSets[(int)tileSetType];
        }

        /// <summary>
        /// Only builds the set; it is stored once the caller passes it to SetTileSet.
        /// </summary>
        public TileSet AddTileSet(TileSetType tileSetType) {
            return TileSet.CreateTileSet(tileSetType);
        }

        public void SetTileSet(TileSetType tileSetType, TileSet tileSet) {
            tileSets[(int)tileSetType] = tileSet;
        }

        public IEnumerable<TileSetInfo> GetAllAvailable() {
            // Every slot is dereferenced, so all slots must hold a set before enumerating. A
            // suited set yields its nine values four times over, 36 entries, and a flower set
            // yields its four values once.
            foreach (TileSet tileSet in tileSets) {
                for (int i = 0; i < tileSet.NumOfEachTile; i++) {
                    foreach (string value in tileSet.GetValues()) {
                        yield return new TileSetInfo {
                                                     TileSet = tileSet,
                                                     Value   = value
                                                     };
                    }
                }
            }
        }

        /// <summary>
        /// Filters the full expansion lazily, so each enumeration walks every set again.
        /// </summary>
        public IEnumerable<TileSetInfo> GetAvailable(List<TileSetType> tileSetTypes) {
            return GetAllAvailable().Where(info => tileSetTypes.Contains(info.TileSet.TileSetType));
        }
    }
}
