/*
 * Loads and opens its view through the base class with no extra setup.
 */
using UnityEngine;
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{
    public class DialogReshuffle : DialogBase<DialogReshuffle, RoadTrip2017.Views.DialogReshuffle>
    {
        public override void Setup()
        {
        }

    }
}
