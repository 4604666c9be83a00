/*
 * Drives a button's highlight and hint from a selection flag while a joystick is the active input.
 * Start finds the InteractButtonController on the collider target named by the sibling
 * PlayMakerDispatch. Each Update then copies isSelected to that controller when the button counts
 * as active, and otherwise hides only the hint. A click jumps the sibling PlayMaker FSM to its
 * start state, again only while the button is active.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    class InteractButtonOperator : MonoBehaviour
    {
        private InteractButtonController buttonController = null;
        private PlayMakerFSM playMakerFSM = null;
        private PlayMakerDispatch playMakerDispatch = null;

        private bool isSelected = false;

        // Use this for initialization
        void Start()
        {
            playMakerFSM = GetComponent<PlayMakerFSM>();
            playMakerDispatch = GetComponent<PlayMakerDispatch>();

            if(playMakerDispatch != null && playMakerDispatch.colliderTarget != null)
            {
                buttonController = playMakerDispatch.colliderTarget.GetComponent<InteractButtonController>();
            }

            if (buttonController != null)
            {
                buttonController.HightLightObject(isSelected);
                buttonController.showInteractHint = isSelected;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (buttonController != null)
            {
                if (TInputManager.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick) && CheckActiveState())
                {
                    buttonController.HightLightObject(isSelected);
                    buttonController.showInteractHint = isSelected;
                }
                else
                {
                    // The highlight keeps its last value here; only the hint is cleared.
                    buttonController.showInteractHint = false;
                }
            }
        }

        /// <summary>
        /// Active means the dispatch exists and is flagged active and, when the target carries a
        /// Collider, that collider is enabled; a target without a collider counts as active.
        /// </summary>
        public bool CheckActiveState()
        {
            if (!playMakerDispatch)
            {
                return false;
            }

            if(!playMakerDispatch.isActive)
            {
                return false;
            }

            if(buttonController)
            {
                Collider btnCollider = buttonController.GetComponent<Collider>();

                if(btnCollider)
                {
                    return btnCollider.enabled;
                }
            }

            return true;
        }

        public void SetSelectedState(bool selected)
        {
            // Applied to the button on the next Update, not immediately.
            this.isSelected = selected;
        }

        public void SendButtonClickEvent()
        {
            if (playMakerFSM && CheckActiveState())
            {
                playMakerFSM.SetState("TOS START");
            }
        }
    }
}
