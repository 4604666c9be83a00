// Stand-in for UnityEngine asset types (textures, sprites, fonts, animation assets): blank placeholders with a name and sizes.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public Texture() { }
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_White;

        public Texture2D() { }
        public static Texture2D whiteTexture { get { return s_White ? s_White : (s_White = new Texture2D(4, 4) { name = "UnityWhite" }); } }
        /// <summary>
        /// The texture holds only its size, with no pixels.
        /// </summary>
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    // Handle to a render texture's colour or depth surface.
    public struct RenderBuffer
    {
        internal RenderTexture m_Texture;
        internal bool m_Depth;
    }

    public class RenderTexture : Texture
    {
        private bool m_Created;

        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderBuffer colorBuffer { get { return new RenderBuffer { m_Texture = this }; } }
        public RenderBuffer depthBuffer { get { return new RenderBuffer { m_Texture = this, m_Depth = true }; } }
        /// <summary>
        /// Only sets a flag, so no surface is allocated, whereas Unity's Create allocates the
        /// render texture on the GPU.
        /// </summary>
        public bool Create() { m_Created = true; return true; }
    }

    public class Sprite : Object
    {
        private Rect m_Rect;
        private Vector2 m_Pivot;

        public Sprite() { }
        public Rect rect { get { return m_Rect; } }
        public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Rect = rect, m_Pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object
    {
        public Font() { }
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
    }

    public class AnimationClip : Object
    {
        private float m_Length = 1f;
        private bool m_Loop;

        public AnimationClip() { }
        public float length { get { return m_Length; } set { m_Length = value; } }
        public bool isLooping { get { return m_Loop; } set { m_Loop = value; } }
    }
}
