/*
 * Transfer axis choice; AxisNone and XAxis alias None and AxisX.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum TransAxisType
    {
        None,
        AxisX,
        AxisZ,
        AxisNone = None,
        XAxis = AxisX,
    }
}
