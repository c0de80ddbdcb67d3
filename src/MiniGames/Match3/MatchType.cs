namespace RoadTrip2017.MiniGames.Match3
{
    /// <summary>
    /// The shape of a match, and the power-up a tile carries. MatchSingle scores a tile cleared on
    /// its own.
    /// </summary>
    public enum MatchType
    {
        None,
        Match3,
        MatchV,
        MatchH,
        MatchAll,
        MatchBomb,
        MatchNuke,
        MatchSingle
    }

    /// <summary>
    /// A cell of the grid: Normal holds tiles, Block holds none, Filled and Empty are drawn apart.
    /// </summary>
    public enum GridTileType
    {
        Normal,
        Block,
        Filled,
        Empty
    }

    public enum LockType
    {
        None,
        Barrier,
        OilSlick
    }
}
