/*
 * Position along a path: start, somewhere between, or end point.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum PathwayPosition
    {
        StartPoint,
        OnTheWay,
        EndPoint,
    }
}
