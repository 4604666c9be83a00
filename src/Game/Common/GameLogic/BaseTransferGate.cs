/*
 * Defines a teleport gate's safe zone from its BoxCollider and provides axis-based directions and
 * offsets for crossing it. Start computes half-extents along the gate's local X and Z from the box
 * size and lossy scale, widens them by safeZoneOffset, and looks up the PlayMakerFSM named fsmName
 * on playMakerObj. CheckInGate and the GetTeleport methods measure against the transform's right
 * and forward vectors, so they follow the gate's rotation, and they use the half-extents computed
 * in Start.
 */
using System.Runtime;
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Common.GameLogic {
    [RequireComponent(typeof(BoxCollider))]
    public class BaseTransferGate : MonoBehaviour {

        /// <summary>
        /// 关联的playmaker对象，负责场景切换
        /// </summary>
        public GameObject playMakerObj;

        /// <summary>
        /// FSM的名称
        /// </summary>
        public string fsmName;

        /// <summary>
        /// 关联的PlayMaker
        /// </summary>
        [HideInInspector]
        public PlayMakerFSM playMaker;

        /// <summary>
        /// 切换动作的开始状态
        /// </summary>
        public string startTransState;

        /// <summary>
        /// 切换动作的结束状态
        /// </summary>
        public string endTransState;

        /// <summary>
        /// 阴影挂载的位置
        /// </summary>
        public GameObject shadowPath;

        /// <summary>
        /// Half-width of the safe zone along transform.right, measured from the transform's
        /// position. It is set in Start and is zero before then.
        /// </summary>
        private float xAxisSafeDist;

        private float zAxisSafeDist;

        /// <summary>
        /// Margin added to each half-extent of the box.
        /// </summary>
        public float safeZoneOffset = 0.4f;

        /// <summary>
        /// 判断点是否在传送门安全区之内
        /// </summary>
        public bool CheckInGate(Vector3 pos) {
            // Tests the point in the gate's local frame: its projected distances on right and
            // forward must both lie within the half-extents, and height along up is ignored.
            // Example: box size x 2, scale 1 and offset 0.4 give xAxisSafeDist 1.4, so a point 1.5
            // units to the right is outside.
            Vector3 diff = pos - this.transform.position;
            float dist = Mathf.Abs(Vector3.Dot(diff, this.transform.right));

            if (dist > xAxisSafeDist) {
                return false;
            }

            dist = Mathf.Abs(Vector3.Dot(diff, this.transform.forward));
            if (dist > zAxisSafeDist) {
                return false;
            }
            return true;
        }

        public float GetAxisSafeDist(AxisType axisType) {
            // AxisX and MinusAxisX share the X half-extent; every other value uses Z.
            if (axisType == AxisType.AxisX || axisType == AxisType.MinusAxisX) {
                return xAxisSafeDist;
            } else {
                return zAxisSafeDist;
            }
        }

        /// <summary>
        /// Any value other than AxisX, MinusAxisX or AxisZ gives -forward.
        /// </summary>
        public Vector3 GetTeleportDirection(AxisType axisType) {
            if (axisType == AxisType.AxisX) {
                return this.transform.right;
            } else if (axisType == AxisType.MinusAxisX) {
                return -this.transform.right;
            } else if (axisType == AxisType.AxisZ) {
                return this.transform.forward;
            } else {
                return -this.transform.forward;
            }
        }

        /// <summary>
        /// Vector from the gate's position to the edge of the safe zone in the chosen direction.
        /// </summary>
        public Vector3 GetTeleportOffset(AxisType axisType) {
            if (axisType == AxisType.AxisX) {
                return this.transform.right * xAxisSafeDist;
            } else if (axisType == AxisType.MinusAxisX) {
                return -this.transform.right * xAxisSafeDist;
            } else if (axisType == AxisType.AxisZ) {
                return this.transform.forward * zAxisSafeDist;
            } else {
                return -this.transform.forward * zAxisSafeDist;
            }
        }

        protected virtual void Start()
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();

            xAxisSafeDist = boxCollider.size.x * this.transform.lossyScale.x * 0.5f + safeZoneOffset;
            zAxisSafeDist = boxCollider.size.z * this.transform.lossyScale.z * 0.5f + safeZoneOffset;

            if (playMakerObj)
            {
                PlayMakerFSM[] fsm = playMakerObj.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < fsm.Length; i++)
                {
                    // The first FSM whose name matches is used; with no match, playMaker keeps its
                    // current value.
                    if (fsmName == fsm[i].FsmName)
                    {
                        playMaker = fsm[i];
                        break;
                    }
                }
            }

        }

    }
}
