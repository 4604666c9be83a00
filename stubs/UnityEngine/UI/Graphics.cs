// Stand-in for UnityEngine.UI graphics: UIBehaviour, Graphic, Image, Text, Mask, RectMask2D keep their state (nothing is drawn).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        // Plain estimate: lines (explicit and wrapped at half-em wide characters in the rect width) times font size.
        public virtual float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_Text))
                {
                    return 0f;
                }
                RectTransform rt = GetComponent<RectTransform>();
                float width = rt != null ? rt.rect.width : 0f;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    // Unity measures with the font's real glyphs and line spacing, but here each
                    // character counts as half the font size wide and each line as 1.15 times the
                    // font size, so 20 characters at size 14 in a 100-wide rect give ceil(140/100)
                    // = 2 lines, 32.2 high.
                    lines += width > 0f ? Mathf.Max(1, Mathf.CeilToInt(line.Length * m_FontSize * 0.5f / width)) : 1;
                }
                return lines * m_FontSize * 1.15f;
            }
        }
    }

    /// <summary>
    /// Unlike Unity's Mask, this one has an empty body: it has no showMaskGraphic setting and clips
    /// nothing.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UnityEngine.EventSystems.UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UnityEngine.EventSystems.UIBehaviour
    {
    }
}
