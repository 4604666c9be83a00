/*
 * Listens for SelectSecondObjectChanged events between Start and OnDestroy, with each step skipped
 * if no event manager exists. On each event it reads the TSecondInteractObjectManager on the same
 * GameObject, and if an object is selected it switches that object's PlayMakerFSM to the "Get
 * Focus" state.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.HallOfDoors.GameLogic
{
	public class FocusEventHandler : MonoBehaviour 
	{
        // Use this for initialization
        void Start()
        {
            if (TMonoSingleton<TEventManager>.GetInstance() != null)
            {
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_SelectSecondObjectChanged, OnGetFocus);
            }
        }

        void OnDestroy()
        {
            if (TMonoSingleton<TEventManager>.GetInstance() != null)
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_SelectSecondObjectChanged, OnGetFocus);
            }
        }
        

		void OnGetFocus(TGameObjEvent eventData)
		{
			// The cast gives null for any other event class, and such events are ignored.
			SelectSecondObjectChangedEvent e = eventData as SelectSecondObjectChangedEvent;
			if(null != e)
			{
				var interacter = GetComponent<Game.Common.GameLogic.TSecondInteractObjectManager>();
				// An index of -1 means nothing is selected, so no state change is sent.
				if (interacter.currentSelectIndex != -1)
				{
					var selectObject = interacter.secondInteractObjects[interacter.currentSelectIndex].gameObject;
					// Selected objects without a PlayMakerFSM are skipped rather than causing an
					// error.
					if(null != selectObject.GetComponent<PlayMakerFSM>())
					{ 
						selectObject.GetComponent<PlayMakerFSM>().SetState("Get Focus");
					}
				}
			}
		}
    }
}
