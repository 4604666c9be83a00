/*
 * Drives a projector that casts a bound character's shadow through a light camera. Setting
 * enableShadowProjector turns that camera on or off. Setting bindShadowCasterObj passes the caster
 * on to a CameraMaterialChange component on the camera. Setting enableDistortEffect writes 1 or 0
 * to this object's own renderer material. Awake reapplies the stored flag so the camera matches
 * it: the camera is off unless the property was set to true before Awake.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// 影子投射器：用灯光摄像机把绑定角色的影子投到影墙上，穿越时可开启扭曲效果
    /// </summary>
    public class TShadowProjector : MonoBehaviour
    {
        private const string kDistort = "_Distort";

        public Camera lightCamera;

        private bool m_EnableShadowProjector;
        private ShadowCasterObject m_BindShadowCasterObj;
        private bool m_EnableDistortEffect;

        public bool enableShadowProjector
        {
            get { return m_EnableShadowProjector; }
            set
            {
                m_EnableShadowProjector = value;
                if (lightCamera)
                {
                    lightCamera.enabled = value;
                }
            }
        }

        public ShadowCasterObject bindShadowCasterObj
        {
            get { return m_BindShadowCasterObj; }
            set
            {
                m_BindShadowCasterObj = value;
                // With no light camera, or no such component on it, only the field is stored.
                CameraMaterialChange materialChange = lightCamera ? lightCamera.GetComponent<CameraMaterialChange>() : null;
                if (materialChange)
                {
                    materialChange.shadowCastObj = value;
                }
            }
        }

        public bool enableDistortEffect
        {
            get { return m_EnableDistortEffect; }
            set
            {
                m_EnableDistortEffect = value;
                Renderer projRenderer = GetComponent<Renderer>();
                if (projRenderer && projRenderer.material.HasProperty(kDistort))
                {
                    projRenderer.material.SetFloat(kDistort, value ? 1.0f : 0.0f);
                }
            }
        }

        void Awake()
        {
            enableShadowProjector = m_EnableShadowProjector;
        }
    }
}
