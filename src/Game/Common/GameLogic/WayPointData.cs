/*
 * Plain data with no behaviour; as a struct, each assignment copies all four fields.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// 路径上离某点最近的位置：所在线段、线段上的距离、位置和方向
    /// </summary>
    public struct WayPointData
    {
        public float segPos;
        public int segIndex;
        public Vector3 wayPoint;
        public Vector3 wayDir;
    }
}
