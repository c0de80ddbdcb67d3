/*
 * Dialog type with no members of its own beyond Dialog.
 */
namespace RoadTrip2017.Views
{
    public class DialogNoMoreMoves : Dialog
    {
    }
}
