/*
 * Checks that the event bus singleton delivers a sent event only to the listeners registered for
 * that event's type. It also checks that a listener which is registered and then unregistered
 * hears nothing.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class EventBusTests
    {
        public EventBusTests()
        {
            // xUnit calls the constructor once per test, so every test starts from the host's
            // reset state.
            Host.Reset();
        }

        [Fact]
        public void TypedEventReachesOnlyItsListenersAndNotUnregisteredOnes()
        {
            var heard = new List<string>();
            GameObjEventHandler click = e => heard.Add("click:" + (e as InteractObjClickEvent).interactObject.name);
            GameObjEventHandler ground = e => heard.Add("ground");
            GameObjEventHandler removed = e => heard.Add("removed");
            var bus = TMonoSingleton<TEventManager>.instance;
            bus.RegisterEventListener(TGameObjEventType.EventType_InteractObjClick, click);
            bus.RegisterEventListener(TGameObjEventType.EventType_GroundClick, ground);
            bus.RegisterEventListener(TGameObjEventType.EventType_InteractObjClick, removed);
            bus.UnRegisterEventListener(TGameObjEventType.EventType_InteractObjClick, removed);

            bus.SendEvent(new InteractObjClickEvent { interactObject = new GameObject("Lamp") });

            // Ground listens to another type, and removed was taken off before the send, so only
            // click fires, and it fires once.
            Assert.Equal(new[] { "click:Lamp" }, heard);
        }
    }
}
