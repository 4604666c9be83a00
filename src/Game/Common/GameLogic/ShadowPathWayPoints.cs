/*
 * Projects points onto a path built from the base class segments, and at Start computes a wall
 * direction from one axis of the shadowWall transform. TransShadowPathPoint tests every segment
 * and returns the closest point found.
 */
namespace Assets.Scripts.Game.Common.GameLogic {
    using UnityEngine;
    public class ShadowPathWayPoints : BasePathWayPoints {
        private Vector3 _shadowWallDir = Vector3.zero;
        public AxisType axisType = AxisType.AxisZ;
        public Vector3 shadowWallDir {
            get {
                return _shadowWallDir;
            }
        }
        public Transform shadowWall = null;
        private WayPointData wayPtData = new WayPointData();
        /// <summary>
        /// MinusAxisZ and any unlisted axis value both return the wall's negative forward vector.
        /// </summary>
        private Vector3 GetShadowWallDir(AxisType axis) {
            switch (axis) {
            case AxisType.AxisX: {
                return shadowWall.right;
            }
            case AxisType.MinusAxisX: {
                return -shadowWall.right;
            }
            case AxisType.AxisZ: {
                return shadowWall.forward;
            }
            case AxisType.MinusAxisZ:
            default: {
                return -shadowWall.forward;
            }
            }
        }
        /// <summary>
        /// shadowWallDir stays zero until this runs, and shadowWall is read here without a null
        /// check.
        /// </summary>
        protected override void Start() {
            base.Start();
            _shadowWallDir = GetShadowWallDir(axisType);
        }
        /// <summary>
        /// Keeps the segment with the smallest distance, the earlier one on ties, and returns its
        /// closest point. With no segments it returns Vector3.zero.
        /// </summary>
        public Vector3 TransShadowPathPoint(Vector3 point) {
            Vector3 transPoint = Vector3.zero, goalPoint = Vector3.zero;
            float minDist = float.MaxValue, param = 0;
            for (int i = 0; i < segments.Length; i++) {
                float dist = CalcDistancePointToSegment(segments[i], point, ref transPoint, ref param);
                if (dist < minDist) {
                    minDist = dist;
                    goalPoint = transPoint;
                }
            }
            return goalPoint;
        }
    }
}
