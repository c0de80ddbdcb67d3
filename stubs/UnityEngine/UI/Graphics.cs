// Stand-in for Unity's UI (UnityEngine.UI) graphics: Graphic, MaskableGraphic, Image, RawImage,
// Text, ILayoutElement. No rendering: colour, sprite, fill and text are plain values kept for the
// game and the host's screen dump. Text.preferredWidth is a plausible estimate (longest line x
// fontSize x 0.5), for code that lays out from it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The part of Unity's ILayoutElement that is read here.</summary>
    public interface ILayoutElement
    {
        float preferredWidth { get; }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return UIGeometry.RectOf(this); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = value < 0 ? 0 : value > 1 ? 1 : value; } }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_RichText = true;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

        public virtual float preferredWidth { get { return TextMetrics.Width(m_Text, m_FontSize, m_RichText); } }
    }

    /// <summary>Plausible text measures: half a font size per character.</summary>
    internal static class TextMetrics
    {
        internal static string Plain(string text, bool richText)
        {
            if (string.IsNullOrEmpty(text) || !richText) return text ?? string.Empty;
            return System.Text.RegularExpressions.Regex.Replace(text, "<[^<>]*>", string.Empty);
        }

        internal static float Width(string text, float fontSize, bool richText)
        {
            var longest = 0;
            foreach (var line in Plain(text, richText).Split('\n'))
            {
                if (line.Length > longest) longest = line.Length;
            }
            return longest * fontSize * 0.5f;
        }
    }
}
