/*
 * Routes game events to handlers by event type. TEventManager keeps one EventListeners per
 * TGameObjEventType, created on first registration. SendEvent finds the list by the event's own
 * type and calls its handlers synchronously in registration order. ClearAllEventListener drops
 * every registration at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class EventListeners
    {
        /// <summary>
        /// Multicast delegate: adding a handler twice makes it run twice, and each removal takes
        /// away one instance.
        /// </summary>
        public event GameObjEventHandler GameObjEventListeners;

        public void AddListener(GameObjEventHandler handler)
        {
            GameObjEventListeners += handler;
        }

        public void RemoveListener(GameObjEventHandler handler)
        {
            GameObjEventListeners -= handler;
        }

        public void Invoke(TGameObjEvent eventData)
        {
            // Null once every handler is removed; an exception in one handler stops the remaining
            // handlers for that event.
            if (GameObjEventListeners != null)
                GameObjEventListeners(eventData);
        }
    }

    public class TEventManager : TMonoSingleton<TEventManager>
    {
        Dictionary<TGameObjEventType, EventListeners> eventListeners = new Dictionary<TGameObjEventType, EventListeners>();
        public void RegisterEventType(TGameObjEventType eventType)
        {
            // Creating the list only once means repeated registration never throws on a duplicate
            // key.
            if (!eventListeners.ContainsKey(eventType))
            {
                eventListeners.Add(eventType, new EventListeners());
            }
        }
        public void ClearAllEventListener()
        {
            // Removes the lists themselves, so existing subscribers receive nothing until they
            // register again.
            if (eventListeners != null)
            {
                eventListeners.Clear();
            }
        }
        public void RegisterEventListener(TGameObjEventType eventType, GameObjEventHandler handler)
        {
            if (handler != null)
            {
                RegisterEventType(eventType);
                EventListeners items;
                if (eventListeners.TryGetValue(eventType, out items))
                {
                    items.AddListener(handler);
                }
            }
        }

        public void UnRegisterEventListener(TGameObjEventType eventType, GameObjEventHandler handler)
        {
            EventListeners items;
            // A null handler or a type that was never registered is ignored.
            if (handler != null && eventListeners.TryGetValue(eventType, out items))
            {
                items.RemoveListener(handler);
            }
        }

        public void SendEvent(TGameObjEvent eventData)
        {
            EventListeners items;
            // Events whose type has no list are dropped silently.
            if (eventListeners.TryGetValue(eventData.GetEventType(), out items))
            {
                if (items != null)
                {
                    items.Invoke(eventData);
                }
            }
        }

    }
}
