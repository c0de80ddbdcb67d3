namespace RoadTrip2017.MiniGames.Mahjong
{
    /// <summary>
    /// The kinds of tile sets; the suited kinds share one layout of faces.
    /// </summary>
    public enum TileSetType
    {
        Circle,
        Bamboo,
        Number,
        Wind,
        Dragon,
        Flower,
        Season
    }
}
