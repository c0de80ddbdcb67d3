// Stand-in for the ProceduralImage asset-store package (UnityEngine.UI.ProceduralImage.ProceduralImage): an Image
// with rounded corners. Nothing is drawn; it is a UI.Image that keeps its border and falloff values.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        [SerializeField] private float borderWidth;
        [SerializeField] private float falloffDistance = 1f;

        public float BorderWidth { get => borderWidth; set => borderWidth = value; }
        public float FalloffDistance { get => falloffDistance; set => falloffDistance = value; }
    }
}
