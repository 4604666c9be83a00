/*
 * Five interaction kinds; None is zero, the default for unset fields.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum InteractEventType
    {
        None,
        PlayMakerFSM,
        PlayMakerObj,
        Cinemachine,
        UIItemTarget,
    }
}
