// Stand-in for PlayMaker: Fsm, the state machine behind a PlayMakerFSM. No graph: it keeps the active state name, the variables and a record of states and events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        [SerializeField] private string name = "FSM";
        [SerializeField] private string activeStateName = "";
        [SerializeField] private FsmVariables variables = new FsmVariables();

        [NonSerialized] private List<string> enteredStates;
        [NonSerialized] private List<string> sentEvents;

        // Host-side records: every state switched to and every event sent, in order.
        public List<string> EnteredStates { get { return enteredStates ?? (enteredStates = new List<string>()); } }
        public List<string> SentEvents { get { return sentEvents ?? (sentEvents = new List<string>()); } }

        public string Name { get { return name; } set { name = value; } }
        public string ActiveStateName { get { return activeStateName; } }
        public FsmVariables Variables { get { return variables ?? (variables = new FsmVariables()); } set { variables = value; } }
        public MonoBehaviour Owner { get; set; }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }

        public void SetState(string stateName)
        {
            activeStateName = stateName;
            EnteredStates.Add(stateName);
        }

        public void Event(string eventName)
        {
            SentEvents.Add(eventName);
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
                Event(fsmEvent.Name);
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null)
                return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }
    }
}
