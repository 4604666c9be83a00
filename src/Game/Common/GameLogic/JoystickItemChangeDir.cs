/*
 * Axis along which joystick input moves between controllers.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum JoystickItemChangeDir
    {
        Horizontal,
        Vertical,
    }
}
