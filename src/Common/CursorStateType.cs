namespace Assets.Scripts.Common
{
    // Used as bit numbers: flag 1 << (int)state.
    public enum CursorStateType
    {
        Normal = 0,
        Interact = 1,
        Click = 2,
    }
}
