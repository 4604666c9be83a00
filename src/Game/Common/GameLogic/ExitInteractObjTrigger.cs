/*
 * Tags this trigger with the exit-interact-object type as its key for dispatch.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
	public class ExitInteractObjTrigger : InteractEventTrigger {
		private ExitInteractObjTrigger()
		{
			eventTypeName = "OnExitInteractObject";
			eventType = TriggerEventType.OnExitInteractObject;
		}
	}
}
