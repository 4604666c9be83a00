namespace Assets.Scripts.Common
{
    public enum JoystickKeyType
    {
        KeyA,
        KeyB,
        KeyX,
        KeyY,
        JoystickXAxis = KeyX,
        JoystickYAxis = KeyY,
    }
}
