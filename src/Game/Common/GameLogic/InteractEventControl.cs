/*
 * Three levels of interaction events. InteractEvent subclasses do the work through CustomInit and
 * SendCustomEvent. InteractEventTrigger groups events under one TriggerEventType and fires them in
 * array order. InteractEventTriggers maps each trigger by its type at Start and dispatches
 * TriggerEvent calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Common.GameLogic
{
	public abstract class InteractEvent : MonoBehaviour {

		protected abstract void SendCustomEvent();

		public virtual InteractEventType GetEventType() {
			return InteractEventType.None;
		}
		
		public void Init() {
			CustomInit ();
		}
		
		public void SendEvent() {
			SendCustomEvent ();
		}
		
		protected virtual void CustomInit() { 
		}

	}

	public class InteractEventTrigger : MonoBehaviour {
		public InteractEvent[] interactEvents = new InteractEvent[0];

		protected string eventTypeName = "None";
                protected TriggerEventType eventType = TriggerEventType.None;

		/// <summary>
		/// The owning InteractEventTriggers calls Init again in its Start, so an event's CustomInit
		/// can run more than once.
		/// </summary>
		private void Awake() {
			Init ();
		}

		public void Init() {
			for (int i = 0; i < interactEvents.Length; ++i) {
				interactEvents [i].Init ();
			}
		}

		public void SendEvent() {
			for (int i = 0; i < interactEvents.Length; ++i) {
				interactEvents[i].SendEvent();
			}

		}

		public string GetEventTypeName() {
			return eventTypeName;
		}

		public TriggerEventType GetTriggerType() {
			return eventType;
		}
	}

	public class InteractEventTriggers : MonoBehaviour {
		public InteractEventTrigger[] eventTriggers = new InteractEventTrigger[0];
		private Dictionary<TriggerEventType, InteractEventTrigger> mapListeners = new Dictionary<TriggerEventType, InteractEventTrigger>();

		/// <summary>
		/// Compares exact runtime types, so a subclass of the given type does not match.
		/// </summary>
		public bool CheckTriggerTypeExist(System.Type type) {
			for (int i = 0; i < eventTriggers.Length; ++i) {
				if (eventTriggers[i].GetType() == type) {
					return true;
				}
			}
			return false;
		}

		public void Start () {
			for (int i = 0; i < eventTriggers.Length; ++i) {
				eventTriggers[i].Init();
                                // Each trigger needs a distinct TriggerEventType; a duplicate
                                // makes Dictionary.Add throw.
                                mapListeners.Add(eventTriggers[i].GetTriggerType(), eventTriggers[i]);
			}
		}

		public void TriggerEvent(TriggerEventType type) {
			InteractEventTrigger trigger;
			// A type with no registered trigger is ignored.
			if (mapListeners.TryGetValue(type, out trigger)) {
				trigger.SendEvent();
			}
		}
	}
}
