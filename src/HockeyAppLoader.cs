/*
 * On Awake, instantiates the HockeyApp prefab unless a GameObject named "HockeyApp" can already be
 * found in the loaded scenes.
 */
using UnityEngine;

namespace RoadTrip2017
{
	public class HockeyAppLoader : MonoBehaviour
	{
		[SerializeField]
		private GameObject hockeyAppAmazonAppStorePrefab;
		[SerializeField]
		private GameObject hockeyAppAmazonAppStorePaidPrefab;
		[SerializeField]
		private GameObject hockeyAppGooglePlayStorePrefab;
		[SerializeField]
		private GameObject hockeyAppPrefab;

		public void Awake()
		{
			if (GameObject.Find("HockeyApp") != null)
				return;

			Instantiate(hockeyAppPrefab);
		}
	}
}
