using UnityEngine;
using UnityEngine.UI;

namespace LordaDex.Examples
{
	/**
	* Displays some debug information such as the current screen resolution.
	*/
	public class DebugText : MonoBehaviour
	{
		private Text m_Text;

		void Start ()
		{
			// Requires a Text on the same object; otherwise Update throws every frame.
			m_Text = GetComponent<Text> ();
		}

		void Update ()
		{
			string debugText = Screen.width + "x" + Screen.height + "  Screen.dpi: " + Screen.dpi;
			m_Text.text = debugText;
		}
	}
}
