// Stand-in for the 2DxFX asset-store sprite effects (_2dxFX_ColorChange, _2dxFX_Shiny_Reflect): plain
// MonoBehaviours holding the values the game sets. Nothing is drawn; CallUpdate copies the values into the
// renderer's material, as the asset does (and, like it, throws without a renderer: the game catches that).
using UnityEngine;

public class _2dxFX_ColorChange : MonoBehaviour
{
    [Range(0, 360)] public float _HueShift = 180f;
    [Range(-2, 2)] public float _Saturation = 1f;
    [Range(-2, 2)] public float _ValueBrightness = 1f;
}

public class _2dxFX_Shiny_Reflect : MonoBehaviour
{
    [Range(-0.5f, 1.5f)] public float Light = 1f;
    [Range(0.05f, 1f)] public float LightSize = 0.5f;
    public bool UseShinyCurve = true;

    /// <summary>Applies the values to the renderer's material (a renderer is needed, as with the asset).</summary>
    public void CallUpdate()
    {
        var m = GetComponent<Renderer>().material;
        m.SetFloat("_Distortion", Light);
        m.SetFloat("_Value2", LightSize);
    }
}
