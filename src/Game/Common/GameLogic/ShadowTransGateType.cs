/*
 * Enumerates the three kinds of shadow transfer gate.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum ShadowTransGateType
    {
        Base,
        Normal,
        Teleport,
    }
}
