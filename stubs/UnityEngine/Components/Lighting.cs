// Stand-in for UnityEngine Light and RenderSettings: light and ambient settings kept as state, nothing lit.
namespace UnityEngine
{
    /// <summary>
    /// Unity's LightType also defines Directional as 1, but this stub does not, so the value 1 has
    /// no name here.
    /// </summary>
    public enum LightType { Spot = 0, Point = 2, Area = 3 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        [SerializeField] private LightType m_Type = LightType.Point;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_Range = 10f;
        [SerializeField] private LightShadows m_Shadows = LightShadows.None;
        [SerializeField] private float m_ShadowNearPlane = 0.2f;
        [SerializeField] private Texture m_Cookie;

        public LightType type { get { return m_Type; } set { m_Type = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
        public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
        public float shadowNearPlane { get { return m_ShadowNearPlane; } set { m_ShadowNearPlane = value; } }
        public Texture cookie { get { return m_Cookie; } set { m_Cookie = value; } }
    }

    public sealed class RenderSettings
    {
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
    }
}
