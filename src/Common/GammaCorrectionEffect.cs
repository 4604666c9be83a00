/*
 * Holds a gamma value and a material built from the shader, and pushes the value into the
 * material's _Gamma property. When enabled it takes the current option value, then follows later
 * changes through the event manager until disabled.
 */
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

        void OnEnable()
        {
            // 新场景的相机沿用当前的亮度设置
            TGameOptionSetting options = TMonoSingleton<TUIManager>.instance.gameOptionSet;
            if (options != null)
            {
                SetGamma(options.gammaValue);
            }
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_ChangeGammaValue, OnChangeGammaValue);
        }

        void OnDisable()
        {
            // The listener is removed only when GetInstance returns a manager, so disabling does
            // not fail once the manager is gone.
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_ChangeGammaValue, OnChangeGammaValue);
            }
        }

        private void OnChangeGammaValue(TGameObjEvent param)
        {
            SetGamma(((ChangeGammaValueEvent)param).gammaVal);
        }

        private void SetGamma(float value)
        {
            gamma = value;
            // The material is created on the first set and never while shader is null. Even then,
            // gamma itself is still updated.
            if (m_Material == null && shader != null)
            {
                m_Material = new Material(shader);
            }
            if (m_Material != null)
            {
                m_Material.SetFloat(kGammaProperty, gamma);
            }
        }
    }
}
