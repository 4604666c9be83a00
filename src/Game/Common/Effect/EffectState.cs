/*
 * Four states numbered 0 to 3 in declaration order, Touch through Transfer.
 */
namespace Assets.Scripts.Game.Common.Effect
{
    /// <summary>
    /// 前三个值即ShadowGateEffectController.transEffects中循环特效的序号
    /// </summary>
    public enum EffectState
    {
        Touch,
        Standby,
        Activate,
        Transfer,
    }
}
