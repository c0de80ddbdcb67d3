/*
 * Pairs a tile family with one face value; GetAllAvailable yields one of these per tile in a deck.
 */
namespace RoadTrip2017.MiniGames.Mahjong {

    public class TileSetInfo {

        public TileSet TileSet { get; set; }

        public string Value { get; set; }

        public override string ToString() {
            return string.Format("{0}: {1}", TileSet.name, Value);
        }
    }
}
