/*
 * Four operations numbered 0 to 3: Play, Pause, Resume, Stop.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum OperatorType
    {
        Play,
        Pause,
        Resume,
        Stop,
    }
}
