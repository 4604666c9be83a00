/*
 * Lists a shadow gate's effect states, with -1 marking none.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum ShadowGateEffectState
    {
        Invalid = -1,
        Close,
        StandBy,
        Activate,
        CanUse,
        Uncontrolled,
    }
}
