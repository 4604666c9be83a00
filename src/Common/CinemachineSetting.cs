/*
 * Holds a state-driven camera with its default and per-blend styles so both can be written back.
 */
using Cinemachine;

namespace Assets.Scripts.Common
{
    // 读档时临时改写的镜头混合方式，稍后还原
    public struct CinemachineSetting
    {
        public CinemachineStateDrivenCamera drivenCamera;
        public CinemachineBlendDefinition.Style defaultStyle;
        public CinemachineBlendDefinition.Style[] customStyles;
    }
}
