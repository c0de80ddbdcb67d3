namespace RoadTrip2017.Controllers
{
    /// <summary>
    /// The answer a confirmation dialog closed with.
    /// </summary>
    public enum DialogResult
    {
        No,
        Yes
    }
}
