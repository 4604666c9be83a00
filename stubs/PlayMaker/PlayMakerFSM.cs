// Stand-in for PlayMaker: the PlayMakerFSM component. Keeps its Fsm (name, active state, named variables); SetState and SendEvent record what they are told.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] private Fsm fsm = new Fsm();

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
                fsm = new Fsm();
            fsm.Owner = this;
            return fsm;
        }
    }

    public string FsmName { get { return Fsm.Name; } set { Fsm.Name = value; } }
    public FsmVariables FsmVariables { get { return Fsm.Variables; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }
    public bool Active { get { return enabled && gameObject.activeInHierarchy; } }

    // Host-side records: every state switched to and every event sent, in order.
    public List<string> EnteredStates { get { return Fsm.EnteredStates; } }
    public List<string> SentEvents { get { return Fsm.SentEvents; } }

    public void SetState(string stateName)
    {
        Fsm.SetState(stateName);
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }
}
