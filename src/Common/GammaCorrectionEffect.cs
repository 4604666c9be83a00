using UnityEngine;

namespace Assets.Scripts.Common
{
    // 摄像机亮度（伽马）校正，亮度设置通过 ChangeGammaValueEvent 传入
    public class GammaCorrectionEffect : MonoBehaviour
    {
        private const string kGammaProperty = "_Gamma";

        public Shader shader;
        public float gamma = 1f;

        private Material m_Material;

        public Material material
        {
            get
            {
                if (m_Material == null && shader != null)
                {
                    m_Material = new Material(shader);
                    m_Material.SetFloat(kGammaProperty, gamma);
                }
                return m_Material;
            }
        }

        void OnEnable()
        {
            // 新场景的相机沿用当前的亮度设置
            TGameOptionSetting options = TMonoSingleton<TUIManager>.instance.gameOptionSet;
            if (options != null)
            {
                gamma = options.gammaValue;
                if (m_Material != null)
                {
                    m_Material.SetFloat(kGammaProperty, gamma);
                }
            }
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_ChangeGammaValue, OnChangeGammaValue);
        }

        void OnDisable()
        {
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_ChangeGammaValue, OnChangeGammaValue);
            }
        }

        private void OnChangeGammaValue(TGameObjEvent param)
        {
            ChangeGammaValueEvent evt = param as ChangeGammaValueEvent;
            if (evt == null)
            {
                return;
            }
            gamma = evt.gammaVal;
            if (material != null)
            {
                material.SetFloat(kGammaProperty, gamma);
            }
        }
    }
}
