// Stand-in for PlayMaker: FsmStateAction. The host sets Fsm and the action's fields, calls OnEnter, then OnUpdate each frame until Finished.
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public bool Finished { get; private set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual string ErrorCheck() { return null; }

        public void Finish()
        {
            Finished = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Fsm.Owner.StartCoroutine(routine);
        }
    }
}
