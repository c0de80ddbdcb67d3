// Stand-in for Unity's rendering types: Renderer, SpriteRenderer, TrailRenderer, Material, Shader, Sprite, Texture,
// Texture2D (LoadImage reads the PNG/JPEG header for the size) and Gizmos. Plain: nothing is drawn; the values the
// game sets are kept (not a material's: nothing reads them), and bounds come from the sprite's size (or a size the host
// gives) times the object's scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material m_Material;
        [NonSerialized] private bool m_Instanced;

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>This renderer's own copy of its material, made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Sprites/Default"));
                    m_Material.name += " (Instance)";
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = true; }
        }

        /// <summary>The world box; a renderer with nothing to draw has a point box at its position.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public partial class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX, m_FlipY;
        [SerializeField] private Vector2 m_Size;
        [SerializeField] private bool m_HasSize;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The local size drawn: the sprite's, unless one was set (sprites are blank art, so the host may set it).</summary>
        public Vector2 size
        {
            get => m_HasSize ? m_Size : m_Sprite != null ? (Vector2)m_Sprite.bounds.size : new Vector2(0, 0);
            set { m_Size = value; m_HasSize = true; }
        }

        /// <summary>The local box drawn (center and size), if there is a sprite or a set size.</summary>
        internal bool LocalBounds(out Vector2 center, out Vector2 localSize)
        {
            center = m_Sprite != null ? (Vector2)m_Sprite.bounds.center : new Vector2(0, 0);
            if (m_FlipX) center.x = -center.x;
            if (m_FlipY) center.y = -center.y;
            localSize = size;
            return m_HasSize || m_Sprite != null;
        }

        public override Bounds bounds
        {
            get
            {
                var p = transform.position;
                if (!LocalBounds(out var c, out var s)) return new Bounds(p, Vector3.zero);
                var sc = transform.lossyScale;
                return new Bounds(new Vector3(p.x + c.x * sc.x, p.y + c.y * sc.y, p.z),
                    new Vector3(Math.Abs(s.x * sc.x), Math.Abs(s.y * sc.y), 0));
            }
        }
    }

    public partial class TrailRenderer : Renderer
    {
    }

    public partial class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
        }

        public void SetFloat(string name, float value) { }
    }

    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>Shaders are art: any name gives a blank shader of that name (the same one each time).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!found.TryGetValue(name, out var shader)) found[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public partial class Texture : Object
    {
        private protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        /// <summary>
        /// Takes the size of a PNG or JPEG image (from its header; no pixels are decoded). Data that is neither leaves an
        /// 8x8 texture and answers false, as Unity does.
        /// </summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data != null && (ReadPng(data, out var w, out var h) || ReadJpeg(data, out w, out h)))
            {
                m_Width = w; m_Height = h;
                return true;
            }
            m_Width = m_Height = 8;
            return false;
        }

        public void Apply() { }

        private static bool ReadPng(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24) return false;
            for (var i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
            w = BigEndian(d, 16, 4); h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        private static bool ReadJpeg(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            var i = 2;
            while (i + 3 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                var marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA) return false;
                var length = BigEndian(d, i + 2, 2);
                var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isFrame)
                {
                    if (i + 9 > d.Length) return false;
                    h = BigEndian(d, i + 5, 2); w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int BigEndian(byte[] d, int at, int count)
        {
            var v = 0;
            for (var i = 0; i < count; i++) v = (v << 8) | d[at + i];
            return v;
        }
    }

    public partial class Sprite : Object
    {
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100;

        /// <summary>A sprite over rect of texture; pivot is normalized (0.5, 0.5 = centre). The texture may be null (blank art).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f,
            };
        }

        /// <summary>The local box in world units, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
                var center = (new Vector2(m_Rect.width, m_Rect.height) * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }

    /// <summary>Editor drawing: nothing is drawn; color and matrix are kept.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
