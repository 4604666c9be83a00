/*
 * Pad keys; the two axis names alias KeyX and KeyY values.
 */
namespace Assets.Scripts.Common
{
    public enum JoystickKeyType
    {
        KeyA,
        KeyX,
        KeyY,
        JoystickXAxis = KeyX,
        JoystickYAxis = KeyY,
    }
}
