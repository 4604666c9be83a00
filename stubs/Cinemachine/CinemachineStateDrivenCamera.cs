// Stand-in for Cinemachine: a state-driven camera keeping its default and custom blend settings as fields.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            /// <summary>
            /// Only Cut and EaseInOut exist here; Cinemachine also defines others, such as Linear.
            /// </summary>
            Cut,
            EaseInOut
        }

        public Style m_Style;
    }

    [System.Serializable]
    public class CinemachineBlenderSettings
    {
        [System.Serializable]
        public struct CustomBlend
        {
            public CinemachineBlendDefinition m_Blend;
        }

        public CustomBlend[] m_CustomBlends = null;
    }

    public class CinemachineStateDrivenCamera : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition { m_Style = CinemachineBlendDefinition.Style.EaseInOut };
        public CinemachineBlenderSettings m_CustomBlends = null;
    }
}
