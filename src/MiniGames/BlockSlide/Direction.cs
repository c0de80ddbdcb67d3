namespace RoadTrip2017.MiniGames.BlockSlide
{
    /// <summary>
    /// The axis a block slides along. The solver casts it to Solver.Block.Orientation, so the
    /// values match.
    /// </summary>
    public enum Direction
    {
        Horizontal = Solver.Block.Orientation.Horizontal,
        Vertical = Solver.Block.Orientation.Vertical
    }
}
