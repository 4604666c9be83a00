/*
 * A teleporting shadow transfer gate that supports one transfer direction, links to a partner gate
 * and supplies the player's facing on arrival. Start copies the inspector values for the partner
 * and the attention distance into base-class properties. It also sets up the interact hint from
 * the gate's enable and transferable state.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class TeleportShadowTransGate : ShadowTransGate
    {
        public TeleportShadowTransGate teleportObj;
        public TransAxisType transAxis;
        public TransDirType transDir;
        public bool toShadow;
        public float attentionDistance = 2.5f;

        #region Behaviour Functions
        protected override void Awake()
        {
            base.Awake();
            _transGateType = ShadowTransGateType.Teleport;
        }

        protected override void Start()
        {
            base.Start();
            interactHintCtrl = GetComponent<InteractHintController>();
            if (interactHintCtrl) {
                interactHintCtrl.enableHintController = enableTransGate && transferable;
                interactHintCtrl.showHint = showInteractHint;
            }

            attenDist = attentionDistance;
            teleportTransObj = teleportObj;
        }
        #endregion

        #region Public Function
        public TeleportShadowTransGate teleportTransObj { get; set; }

        public override bool CheckShadowTransTypeSupport(TransferType transType)
        {
            // Example: with toShadow true, only ToShadowWorld is supported and every other type
            // returns false.
            if (transType == TransferType.ToShadowWorld)
                return toShadow;
            else
                return !toShadow;
        }

        public Quaternion GetTeleportRotation(Vector3 playerDir)
        {
            // AxisNone keeps the player's own direction. Otherwise the gate's X or forward axis is
            // used, flipped to agree with the player's direction under AdjustByParam or always
            // flipped under Negative. Example: under AdjustByParam, a player moving against the
            // gate's axis (dot below 0) gets the reversed axis.
            if  (transAxis == TransAxisType.AxisNone) {
                return Quaternion.LookRotation(playerDir);
            }
            else {
                Vector3 teleportDir;
                if (transAxis == TransAxisType.AxisX)
                    teleportDir = transform.right;
                else
                    teleportDir = transform.forward;

                if (transDir == TransDirType.AdjustByParam) {
                    if (Vector3.Dot(teleportDir, playerDir) < 0)
                        teleportDir = -teleportDir;
                }
                else if (transDir == TransDirType.Negative)
                    teleportDir = -teleportDir;
                return Quaternion.LookRotation(teleportDir);
            }
        }
        #endregion
    }
}
