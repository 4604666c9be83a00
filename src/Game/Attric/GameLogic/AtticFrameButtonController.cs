/*
 * Wraps one attic frame or book button: it keeps an active flag, mirrors it into the interact
 * hint, and applies the highlight requested by AtticFrame. A button counts as active while its
 * Collider is enabled and its interact object's highlight object is not active. Under joystick
 * input Update keeps the flag in step with the collider and shows the highlight only when the
 * button is active and a highlight was requested; SendFSMEvent passes click events on to the
 * PlayMaker FSM.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    class AtticFrameButtonController : MonoBehaviour
    {
        private HighlightController highLightController;
        private InteractHintController interactHintController;

        private InteractObjectEx interactObj;
        private Collider mouseCollider;
        private PlayMakerFSM playMaker;

        private bool enableHighLight;
        private bool isActive;

        /// <summary>
        /// Backing value used when no InteractHintController exists; the setter writes both so the
        /// getter can fall back to it.
        /// </summary>
        private bool _showInteractHint = false;

        public bool showInteractHint
        {
            get
            {
                if (interactHintController)
                {
                    return interactHintController.showHint;
                }
                return _showInteractHint;
            }
            set
            {
                if (interactHintController)
                {
                    interactHintController.showHint = value;
                }
                _showInteractHint = value;
            }
        }

        private void Start()
        {
            highLightController = GetComponent<HighlightController>();
            interactHintController = GetComponent<InteractHintController>();

            InteractObjProxy proxy = GetComponent<InteractObjProxy>();
            if (proxy)
            {
                interactObj = proxy.interactObject;
            }
            mouseCollider = GetComponent<Collider>();
            playMaker = GetComponent<PlayMakerFSM>();

            // Start needs a Collider on the same object, as its enabled state is read here.
            isActive = mouseCollider.enabled;

            if(interactObj && interactObj.CheckHighLightObjectActive())
            {
                isActive = false;
            }

            if (interactHintController)
            {
                // The hint starts hidden, and the hint controller is enabled only for an active
                // button.
                interactHintController.showHint = _showInteractHint = false;
                interactHintController.enableHintController = isActive;
            }
        }

        public bool CheckActive()
        {
            return isActive;
        }

        // Update is called once per frame
        void Update()
        {
            // While the interact object's highlight object is active the button is forced inactive
            // every frame and nothing else is updated.
            if (interactObj && interactObj.CheckHighLightObjectActive())
            {
                isActive = false;
                if (interactHintController)
                {
                    interactHintController.enableHintController = false;
                }
                return;
            }

             if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {				
                // isActive may have been forced false above, so this comparison also restores it
                // from the collider once that highlight object is gone; the restore only happens
                // under joystick input.
                if (isActive != mouseCollider.enabled)
                {
                    isActive = mouseCollider.enabled;
                    if (interactHintController)
                    {
                        interactHintController.enableHintController = isActive;
                    }
                }

                if (highLightController)
                {
                    if (isActive)
                    {
                        // The request stored by HighLightObject is reapplied each frame, but only
                        // while active; an inactive button is kept unhighlighted.
                        highLightController.EnableHighLightObject(enableHighLight);
                    }
                    else
                    {
                        highLightController.EnableHighLightObject(false);
                    }
                }
            }
        }

        public void HighLightObject(bool enable)
        {
            // The request is stored so Update can reapply it, and is applied at once as well.
            enableHighLight = enable;
            if (highLightController)
            {
                highLightController.EnableHighLightObject(enableHighLight);
            }
        }

        public void SendFSMEvent(string eventName)
        {
            if (playMaker)
            {
                playMaker.SendEvent(eventName);
            }
        }
    }
}
