/*
 * Keeps an object's highlight and interaction hint switched off at start and lets another script
 * turn them on. The hint flag lives in a local field and, when an InteractHintController sits on
 * the same object, is also forwarded to it, so the hint reads the same whether or not that
 * component exists.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    class InteractButtonController : MonoBehaviour
    {
        private HighlightController highLightController = null;
        private InteractHintController interactHintController = null;
        private bool _showInteractHint = false;

        public bool showInteractHint
        {
            get
            {
                // The component's own flag wins when it is present; the field only answers for
                // objects without one.
                if(interactHintController)
                {
                    return interactHintController.showHint;
                }
                else
                {
                    return _showInteractHint;
                }
            }
            set 
            {
                if (interactHintController)
                {
                    interactHintController.showHint = value;
                }

                // The field is written in both cases, so it always mirrors the last value set.
                _showInteractHint = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            highLightController = GetComponent<HighlightController>();

            if(highLightController)
            {
                highLightController.highlight = false;
            }

            interactHintController = GetComponent<InteractHintController>();

            if (interactHintController)
            {
                interactHintController.showHint = false;
            }

            _showInteractHint = false;
        }

        public void HightLightObject(bool enable)
        {
            if (highLightController)
            {
                highLightController.highlight = enable;
            }
        }
    }
}
