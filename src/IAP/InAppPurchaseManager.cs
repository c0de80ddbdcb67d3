/*
 * A component with no members, bound into the container by MainInstaller.
 */
using UnityEngine;

namespace RoadTrip2017.IAP
{
	public class InAppPurchaseManager : MonoBehaviour
	{
	}
}
