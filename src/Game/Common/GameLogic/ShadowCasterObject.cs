/*
 * Writes shader parameters into the materials of every renderer under this object, so a shader can
 * split the character between its real and shadow look. Setting seperatorLine stores the value and
 * writes it at once. A camera about to render calls SetShaderParameter to set the direction flag
 * and its own position, and afterwards ResetShaderParameter zeroes the flag and writes the stored
 * split value back. Renderers are gathered in Awake, or on the first write if that comes earlier.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// 投射影子的角色：seperatorLine 1为完全现实，0为完全影子；渲染前把参数写入材质
    /// </summary>
    public class ShadowCasterObject : MonoBehaviour
    {
        private const string kSeperatorLine = "_SeperatorLine";
        private const string kLeftDir = "_LeftDir";
        private const string kCameraPos = "_ShadowCameraPos";

        private Renderer[] m_Renderers;
        private float m_SeperatorLine = 1.0f;

        public float seperatorLine
        {
            get { return m_SeperatorLine; }
            set
            {
                m_SeperatorLine = value;
                SetMaterialsFloat(kSeperatorLine, value);
            }
        }

        void Awake()
        {
            m_Renderers = GetComponentsInChildren<Renderer>();
        }

        private void SetMaterialsFloat(string name, float value)
        {
            if (m_Renderers == null)
            {
                m_Renderers = GetComponentsInChildren<Renderer>();
            }
            for (int i = 0; i < m_Renderers.Length; ++i)
            {
                // Renderer.material gives each renderer its own material instance, so these writes
                // leave the shared asset alone; a destroyed renderer tests false and is skipped.
                if (m_Renderers[i] && m_Renderers[i].material.HasProperty(name))
                {
                    m_Renderers[i].material.SetFloat(name, value);
                }
            }
        }

        /// <summary>
        /// 摄像机渲染前：按摄像机位置与分界方向设置材质参数
        /// </summary>
        public void SetShaderParameter(Camera camera, bool leftDir)
        {
            Vector3 camPos = camera.transform.position;
            // This call comes before the loop below, which reads m_Renderers directly, so the
            // cache is filled even if Awake has not run yet.
            SetMaterialsFloat(kLeftDir, leftDir ? 1.0f : 0.0f);
            for (int i = 0; i < m_Renderers.Length; ++i)
            {
                if (m_Renderers[i] && m_Renderers[i].material.HasProperty(kCameraPos))
                {
                    m_Renderers[i].material.SetVector(kCameraPos, new Vector4(camPos.x, camPos.y, camPos.z, 1.0f));
                }
            }
        }

        /// <summary>
        /// 摄像机渲染后：恢复材质参数
        /// </summary>
        public void ResetShaderParameter()
        {
            SetMaterialsFloat(kLeftDir, 0.0f);
            SetMaterialsFloat(kSeperatorLine, m_SeperatorLine);
        }
    }
}
