using UnityEngine;

namespace LordaDex.Examples
{
	/**
	* Android only: hide Back and Menu buttons at the bottom of the screen to keep a minimalist interface
	*/
	public class HideAndroidButtons : MonoBehaviour
	{
	}
}
