// Stand-in for the LordaDex example asset's CameraController: the component its MenuController turns on and off.
// The example's camera steering is not needed by the game; the component only exists to be enabled.
using UnityEngine;

namespace LordaDex.Examples
{
    public class CameraController : MonoBehaviour
    {
    }
}
