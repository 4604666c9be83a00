/*
 * Its only member reuses the integer value of PlayerMoveController's Movement flag.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum MoveControllerDisableFlag
    {
        ControllerMoveable = (int)PlayerMoveController.DisableMoveCtrlFlag.Movement,
    }
}
