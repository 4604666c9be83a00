/*
 * A shadow transfer gate with two click zones, one for entering shadow and one for leaving it.
 * Each zone is a BoxCollider plus an InteractHintController on its own zone object, and only one
 * zone is clickable at a time. Start enables the to-shadow zone. In Sequence mode, each shadow
 * state change makes SetShadowState swap the clickable zone, the base class's current hint
 * controller and the attention distance. In any other mode both zones and both hint controllers
 * are switched off.
 */
using UnityEngine;
using RootMotion.FinalIK;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class NormalShadowTransGate : ShadowTransGate
    {
        public TransAxisType toShadowAxis = TransAxisType.XAxis;
        public TransDirType toShadowDir = TransDirType.Positive;
        public GameObject toShadowTransZone;
        public float toShadowAttnDist = 2.5f;

        public TransAxisType fromShadowAxis = TransAxisType.XAxis;
        public TransDirType fromShadowDir = TransDirType.Positive;
        public GameObject fromShadowTransZone;
        public float fromShadowAttnDist = 2.5f;

        private BoxCollider toShadowClickZone;
        private InteractHintController toShadowHintCtrl;

        private BoxCollider fromShadowClickZone;
        private InteractHintController fromShadowHintCtrl;

        protected override void Awake()
        {
            if (toShadowTransZone)
            {
                toShadowClickZone = toShadowTransZone.GetComponent<BoxCollider>();
                toShadowHintCtrl = toShadowTransZone.GetComponent<InteractHintController>();
            }

            if (fromShadowTransZone)
            {
                fromShadowClickZone = fromShadowTransZone.GetComponent<BoxCollider>();
                fromShadowHintCtrl = fromShadowTransZone.GetComponent<InteractHintController>();
            }

            base.Awake();
            // Set after base.Awake, so this type wins over any value the base assigns.
            _transGateType = ShadowTransGateType.Normal;
        }

        protected override void Start()
        {
            base.Start();

            if (toShadowClickZone)
            {
                // Starting state: only the to-shadow zone accepts clicks.
                toShadowClickZone.enabled = true;
            }

            if (fromShadowClickZone)
            {
                fromShadowClickZone.enabled = false;
            }

            interactHintCtrl = toShadowHintCtrl;
            if (interactHintCtrl)
            {
                // The active hint is enabled only when the gate is enabled and a transfer is
                // possible.
                interactHintCtrl.enableHintController = enableTransGate && transferable;
                interactHintCtrl.showHint = showInteractHint;
            }
        }

        public override bool CheckShadowTransTypeSupport(TransferType transType)
        {
            // Every transfer type is accepted.
            return true;
        }

        protected override void SetShadowState(bool state)
        {
            base.SetShadowState(state);
            if (shadowTransMode == ShadowTransMode.Sequence)
            {
                // State true enables the from-shadow zone and its distance; false returns to the
                // to-shadow zone, as at Start.
                if (state == true)  
                {
                    if (fromShadowClickZone)
                    {
                        fromShadowClickZone.enabled = true;
                    }

                    if (toShadowClickZone)
                    {
                        toShadowClickZone.enabled = false;
                    }

                    interactHintCtrl = fromShadowHintCtrl;
                    // Only the outgoing controller is turned off here; the incoming one is set up
                    // after the branch.
                    if (toShadowHintCtrl)
                    {
                        toShadowHintCtrl.enableHintController = false;
                    }

                    // Example: with the default values both distances are 2.5, so only the zone
                    // changes.
                    attenDist = fromShadowAttnDist;
                }
                else
                {
                    if (toShadowClickZone)
                    {
                        toShadowClickZone.enabled = true;
                    }

                    if (fromShadowClickZone)
                    {
                        fromShadowClickZone.enabled = false;
                    }

                    interactHintCtrl = toShadowHintCtrl;
                    if (fromShadowHintCtrl)
                    {
                        fromShadowHintCtrl.enableHintController = false;
                    }

                    attenDist = toShadowAttnDist;
                }

                if (interactHintCtrl)
                {
                    interactHintCtrl.enableHintController = enableTransGate && transferable;
                    interactHintCtrl.showHint = showInteractHint;
                }
            }
            else
            {
                // Other modes leave no zone clickable, no hint shown and attenDist at 0;
                // interactHintCtrl keeps its last value.
                if (fromShadowClickZone)
                {
                    fromShadowClickZone.enabled = false;
                }

                if (toShadowClickZone)
                {
                    toShadowClickZone.enabled = false;
                }

                if (fromShadowHintCtrl)
                {
                    fromShadowHintCtrl.enableHintController = false;
                }

                if (toShadowHintCtrl)
                {
                    toShadowHintCtrl.enableHintController = false;
                }

                attenDist = 0.0f;
            }
        }
    }
}
