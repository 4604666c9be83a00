// Stand-in for UnityEngine renderers: enabled, materials (the material getter instantiates once, like Unity), shadows, property block.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] private bool m_ReceiveShadows = true;
        private bool[] m_Instanced = new bool[0];
        private MaterialPropertyBlock m_Block;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_CastShadows; } set { m_CastShadows = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetShared(0, value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = new bool[m_Materials.Length]; }
        }

        // First access gives this renderer its own copy of the shared material (named "<name> (Instance)").
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { SetShared(0, value); m_Instanced[0] = true; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++)
                    result[i] = Instance(i);
                return result;
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Instanced.Length; i++)
                    m_Instanced[i] = true;
            }
        }

        // Arrays are replaced, never written in place, so a clone made by Instantiate never shares changes.
        private void SetShared(int index, Material value)
        {
            Material[] mats = (Material[])m_Materials.Clone();
            bool[] inst = new bool[Mathf.Max(mats.Length, index + 1)];
            System.Array.Copy(m_Instanced, inst, Mathf.Min(m_Instanced.Length, inst.Length));
            System.Array.Resize(ref mats, inst.Length);
            mats[index] = value;
            m_Materials = mats;
            m_Instanced = inst;
        }

        private Material Instance(int index)
        {
            if (index < m_Instanced.Length && m_Instanced[index] || m_Materials[index] == null)
                return m_Materials[index];
            Material copy = new Material(m_Materials[index]);
            copy.name = m_Materials[index].name + " (Instance)";
            SetShared(index, copy);
            m_Instanced[index] = true;
            return copy;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_Block = null;
                return;
            }
            m_Block = new MaterialPropertyBlock();
            m_Block.m_Props.CopyFrom(properties.m_Props);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null)
                dest.m_Props.CopyFrom(m_Block.m_Props);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        /// <summary>
        /// Unity's SpriteRenderer has a sprite property, but this stub has none, so code can
        /// neither read nor set this serialized sprite.
        /// </summary>
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    /// <summary>
    /// Unity's TrailRenderer adds trail settings such as time and width, but this stub adds nothing
    /// to Renderer.
    /// </summary>
    public class TrailRenderer : Renderer
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity also defines TwoSided as 2, which is missing here.
    /// </summary>
    public enum ShadowCastingMode { Off = 0, On = 1, ShadowsOnly = 3 }
}
