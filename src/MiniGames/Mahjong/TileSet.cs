/*
 * Describes one family of Mahjong tiles: its face values, how many copies of each value a deck
 * holds, and its score. CreateTileSet builds a set in code by storing the type and letting
 * SetupTileSet fill the values and copy count for that type. Asset-based sets get the same fields
 * through serialization. GetIsMatch decides whether two tiles can be removed together, and
 * TilesBase uses it when listing pairs. TileSets reads GetValues and NumOfEachTile to expand the
 * deck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {
    
    public class TileSet : ScriptableObject {

        /// <summary>
        /// Copies of each value in a deck, limited to 1–4 in the inspector. A value of 1 also lets
        /// any two values match in GetIsMatch.
        /// </summary>
        [SerializeField]
        [Range(1, 4)]
        private int numOfEachTile;

        [SerializeField]
        private int scoring;

        [SerializeField]
        private List<TileInfo> tileInfos = new List<TileInfo>();

        public List<TileInfo> TileInfos {
            get { return tileInfos; }
        }

        public int Scoring {
            get { return scoring; }
        }

        public int NumOfEachTile {
            get { return numOfEachTile; }
        }

        public TileSetType TileSetType {
            get { return tileSetType; }
        }

        [SerializeField]
        private TileSetType tileSetType;

        public IEnumerable<string> GetValues() {
            return tileInfos.Select(info => info.Value);
        }

        public TileInfo GetTileInfoForValue(string value) {
            // Case-insensitive lookup. It returns null when no value matches and throws when more
            // than one does, so values must be unique when case is ignored.
            return tileInfos.SingleOrDefault(info => info.Value.Equals(value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The family check compares the two tiles' own TileSet references; only NumOfEachTile is
        /// read from this instance.
        /// </summary>
        public bool GetIsMatch(Tile a, Tile b) {
            // If the tile type is not the same, return false
            if (a.TileSet.Equals(b.TileSet)) {
                // Single-copy families, as built by SetupFlowerTileSet and SetupSeasonTileSet,
                // match any two of their tiles, so Plum pairs with Orchid.
                if (NumOfEachTile == 1) {
                    return true;
                }

                // The same tile types will still only match if they have the same value
                return a.Value.Equals(b.Value);
            }

            return false;
        }

        public static TileSet CreateTileSet(TileSetType tileSetType) {
            var tileSet = CreateInstance<TileSet>();

            tileSet.tileSetType = tileSetType;

            // The type must be assigned first, because SetupTileSet switches on it; an undefined
            // enum value throws ArgumentOutOfRangeException.
            tileSet.SetupTileSet();

            return tileSet;
        }

        private void SetupTileSet() {
            switch (TileSetType) {
                case TileSetType.Circle:
                case TileSetType.Bamboo:
                case TileSetType.Number:
                    SetupSuitedTileSet();
                    break;

                case TileSetType.Wind:
                    SetupWindTileSet();
                    break;

                case TileSetType.Dragon:
                    SetupDragonTileSet();
                    break;

                case TileSetType.Flower:
                    SetupFlowerTileSet();
                    break;

                case TileSetType.Season:
                    SetupSeasonTileSet();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Clearing first lets a set be rebuilt without duplicate values. Nine values at four
        /// copies each give 36 tiles.
        /// </summary>
        private void SetupSuitedTileSet() {
            tileInfos.Clear();

            tileInfos.Add(new TileInfo {Value = "1"});
            tileInfos.Add(new TileInfo {Value = "2"});
            tileInfos.Add(new TileInfo {Value = "3"});
            tileInfos.Add(new TileInfo{Value = "4"});
            tileInfos.Add(new TileInfo{Value = "5"});
            tileInfos.Add(new TileInfo{Value = "6"});
            tileInfos.Add(new TileInfo{Value = "7"});
            tileInfos.Add(new TileInfo{Value = "8"});
            tileInfos.Add(new TileInfo{Value = "9"});

            numOfEachTile = 4;
        }

        /// <summary>
        /// Four values at four copies each give 16 tiles.
        /// </summary>
        private void SetupWindTileSet() {
            tileInfos.Clear();

            tileInfos.Add(new TileInfo{Value = "North"});
            tileInfos.Add(new TileInfo{Value = "East"});
            tileInfos.Add(new TileInfo{Value = "West"});
            tileInfos.Add(new TileInfo{Value = "South"});

            numOfEachTile = 4;
        }

        /// <summary>
        /// Three values at four copies each give 12 tiles.
        /// </summary>
        private void SetupDragonTileSet() {
            tileInfos.Clear();

            tileInfos.Add(new TileInfo{Value = "Red"});
            tileInfos.Add(new TileInfo{Value = "Green"});
            tileInfos.Add(new TileInfo{Value = "White"});

            numOfEachTile = 4;
        }

        /// <summary>
        /// Four values at one copy each give 4 tiles, and any two of them match.
        /// </summary>
        private void SetupFlowerTileSet() {
            tileInfos.Clear();

            tileInfos.Add(new TileInfo{Value = "Plum"});
            tileInfos.Add(new TileInfo{Value = "Orchid"});
            tileInfos.Add(new TileInfo{Value = "Chrysanthemum"});
            tileInfos.Add(new TileInfo{Value = "Bamboo"});

            numOfEachTile = 1;
        }

        private void SetupSeasonTileSet() {
            tileInfos.Clear();

            tileInfos.Add(new TileInfo{Value =  "Spring"});
            tileInfos.Add(new TileInfo{Value =  "Summer"});
            tileInfos.Add(new TileInfo{Value =  "Autumn"});
            tileInfos.Add(new TileInfo{Value =  "Winter"});
            numOfEachTile = 1;
        }

        public override string ToString() {
            // name is the asset name inherited from ScriptableObject.
            return string.Format("{0}: {1}", name, numOfEachTile);
        }
    }
}
