// Stand-in for the ProceduralImage asset-store package (UnityEngine.UI.ProceduralImage.ProceduralImage): an Image
// with rounded corners. Nothing is drawn; it is a plain UI.Image.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
    }
}
