// Stand-in for UnityEngine Material, Shader and MaterialPropertyBlock: property values kept in dictionaries, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public Shader() { }

        // Every shader name exists in the stand-in; one Shader object per name, as Unity returns the same asset.
        public static Shader Find(string name)
        {
            Shader shader;
            // Unity's Shader.Find returns null for a name no shader has; here a Shader is made and
            // cached for any name, and a cached one that was destroyed is replaced.
            if (!s_Shaders.TryGetValue(name, out shader) || !shader)
            {
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    // Named property store shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyStore
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal T Get<T>(string name, T fallback)
        {
            object v;
            return values.TryGetValue(name, out v) && v is T t ? t : fallback;
        }

        internal void CopyFrom(PropertyStore other)
        {
            values.Clear();
            foreach (KeyValuePair<string, object> kv in other.values)
                values[kv.Key] = kv.Value;
        }
    }

    public class Material : Object
    {
        private Shader m_Shader;
        private readonly PropertyStore m_Props = new PropertyStore();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        public Material() { }
        public Material(Shader shader) { m_Shader = shader; name = ""; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader
        {
            get { return m_Shader ? m_Shader : (m_Shader = Shader.Find(name ?? "")); }
            set { m_Shader = value; }
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void CopyPropertiesFromMaterial(Material source)
        {
            m_Props.CopyFrom(source.m_Props);
            m_Keywords.Clear();
            m_Keywords.UnionWith(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
        }

        // A property exists once a value was given to it (the stand-in has no shader source to read declarations from).
        public bool HasProperty(string name) { return m_Props.values.ContainsKey(name); }

        public void SetFloat(string name, float value) { m_Props.values[name] = value; }
        public float GetFloat(string name) { return m_Props.Get(name, 0f); }
        public void SetColor(string name, Color value) { m_Props.values[name] = value; }
        public Color GetColor(string name)
        {
            object v;
            if (m_Props.values.TryGetValue(name, out v) && v is Vector4 vec)
                return new Color(vec.x, vec.y, vec.z, vec.w);
            return m_Props.Get(name, new Color(0f, 0f, 0f, 0f));
        }
        public void SetVector(string name, Vector4 value) { m_Props.values[name] = value; }
        public Vector4 GetVector(string name)
        {
            object v;
            if (m_Props.values.TryGetValue(name, out v) && v is Color c)
                return new Vector4(c.r, c.g, c.b, c.a);
            return m_Props.Get(name, Vector4.zero);
        }
        public void SetTexture(string name, Texture value) { m_Props.values[name] = value; }
        public Texture GetTexture(string name) { return m_Props.Get<Texture>(name, null); }
        /// <summary>
        /// Unity keeps a texture's offset in the z and w of its "_ST" vector, so GetVector(name +
        /// "_ST") reads it there; here the offset sits under its own key, which GetVector and
        /// HasProperty(name + "_ST") never see.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) { m_Props.values[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return m_Props.Get(name + "_ST.offset", Vector2.zero); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyStore m_Props = new PropertyStore();

        public bool isEmpty { get { return m_Props.values.Count == 0; } }
        public void Clear() { m_Props.values.Clear(); }
        public void SetFloat(string name, float value) { m_Props.values[name] = value; }
        public float GetFloat(string name) { return m_Props.Get(name, 0f); }
        public void SetVector(string name, Vector4 value) { m_Props.values[name] = value; }
        public Vector4 GetVector(string name) { return m_Props.Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { m_Props.values[name] = value; }
        public Texture GetTexture(string name) { return m_Props.Get<Texture>(name, null); }
    }
}
