/*
 * Abstract component, one per GameObject, whose subclasses turn an image rect into a Vector4
 * radius.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.ProceduralImage
{
	[DisallowMultipleComponent]
	public abstract class ProceduralImageModifier : MonoBehaviour
	{
		public abstract Vector4 CalculateRadius (Rect imageRect);
	}
}
