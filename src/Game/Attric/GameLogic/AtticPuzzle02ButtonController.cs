/*
 * Tracks whether one puzzle button can be used, and drives its highlight and interact hint. Start
 * finds a HighlightController on the assigned button object, and an InteractHintController and a
 * Collider on this object. Each frame, Update marks the button active only while the global
 * PlayMaker bool Highlight Visible is true and the collider is enabled, and pushes that state into
 * both helpers. Callers read the result through CheckActive, show selection through
 * showInteractHint and HighLightObject, and forward presses to this object's FSMs with
 * SendFSMEvent.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    [RequireComponent(typeof(HighlightController))]
    class AtticPuzzle02ButtonController : MonoBehaviour
    {
        public GameObject button;
        HighlightController highLightController;
        InteractHintController interactHintController;
        Collider mouseCollider;
        private bool isActive;
        private bool _showInteractHint;

        HutongGames.PlayMaker.FsmBool highlightVisible;

        /// <summary>
        /// Reads come from the hint controller when one was found. Writes go to it and always to
        /// the backing field, so the value is still kept when there is no controller.
        /// </summary>
        public bool showInteractHint
        {
            get
            {
                if (interactHintController)
                {
                    return interactHintController.showHint;
                }
                else return _showInteractHint; 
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

        void Start()
        {
            // Without an assigned button, neither helper is looked up, so highlight and hint calls
            // do nothing.
            if (button)
            {
                highLightController = button.GetComponent<HighlightController>();
                if(highLightController)
                {
                    highLightController.highlight = false;
                    highLightController.EnableHighLightObject(false);
                }
                interactHintController = this.GetComponent<InteractHintController>();
                if (interactHintController)
                {
                    interactHintController.showHint = false;
                }
            }

            mouseCollider = this.GetComponent<Collider>();
            if(mouseCollider != null)
            {
                // Gives CheckActive the collider's state until the first Update recomputes it.
                isActive = mouseCollider.enabled;
            }

            highlightVisible = HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmBool("Highlight Visible");
        }

        public bool CheckActive()
        {
            return isActive;
        }

        void Update()
        {
            // The collider is read only when the global bool exists and is true.
            if (null != highlightVisible && highlightVisible.Value && mouseCollider.enabled)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }

            if (highLightController)
            {
                highLightController.EnableHighLightObject(isActive);
            }
            if (interactHintController)
            {
                interactHintController.enableHintController = isActive;
            }
        }

        public void HighLightObject(bool enable)
        {
            if (highLightController)
            {
                // Sets the selection highlight flag, which is separate from the enable state
                // Update sets every frame.
                highLightController.highlight = enable;
            }
        }

        public void SendFSMEvent(string eventName)
        {
            var fsms = this.GetComponents<PlayMakerFSM>();
            for (int i = 0; i < fsms.Length; i++)
            {
                if (fsms[i])
                {
                    fsms[i].SendEvent(eventName);
                }
            }
        }
    }
}
