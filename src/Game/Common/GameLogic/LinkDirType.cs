/*
 * Four directions; LinkDirTypeCnt equals 4, the direction count, not a direction.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum LinkDirType
    {
        Left,
        Right,
        Up,
        Down,
        LinkDirTypeCnt,
    }
}
