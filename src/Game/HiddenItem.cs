/*
 * Item subclass adding no members, so it behaves exactly as Item.
 */
namespace RoadTrip2017.Game
{
    public class HiddenItem : Item
    {
    }
}
