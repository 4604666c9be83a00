/*
 * Interact trigger whose constructor presets both the event type and its name to start-interact.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class StartInteractTrigger : InteractEventTrigger
    {
        #region Behaviour Functions
        private StartInteractTrigger()
        {
            eventTypeName = "OnStartInteract";
            eventType = TriggerEventType.OnStartInteract;
        }
        #endregion
    }
}
