/*
 * Tags this trigger with the enter-interact-object type, which InteractEventTriggers uses as its
 * key.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
        public class EnterInteractObjTrigger : InteractEventTrigger {
		private EnterInteractObjTrigger()
		{
			eventTypeName = "OnEnterInteractObj";
                        eventType = TriggerEventType.OnEnterInteractObject;
		}
        }
}
