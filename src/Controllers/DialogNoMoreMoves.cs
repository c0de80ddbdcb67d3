/*
 * Loads and opens its view through the base class with no extra setup.
 */
using UnityEngine;
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{
    public class DialogNoMoreMoves : DialogBase<DialogNoMoreMoves, RoadTrip2017.Views.DialogNoMoreMoves>
    {
        public override void Setup()
        {
        }

    }
}
