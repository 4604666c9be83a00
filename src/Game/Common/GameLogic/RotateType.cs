/*
 * Selects a rotation axis, X, Y or Z, numbered 0 to 2.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum RotateType
    {
        XAxis,
        YAxis,
        ZAxis,
    }
}
