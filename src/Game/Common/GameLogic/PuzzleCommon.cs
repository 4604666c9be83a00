/*
 * Base puzzle component that records started and completed flags. StartPuzzle can also move the
 * PlayMakerFSM on the same object to initStateName, and CompletePuzzle broadcasts a completion
 * event through TEventManager carrying this object and a save point name.
 */
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class PuzzleCommon:MonoBehaviour
    {
        public string initStateName;

        private bool bStartedState = false;
        private bool bCompletedState = false;

        /// <summary>
        /// One event instance is filled and resent on every completion instead of being allocated
        /// each time.
        /// </summary>
        private PuzzleCompletedEvent completedEvent = new PuzzleCompletedEvent();

        public bool CheckStartedState()
        {
            return bStartedState;
        }

        public bool CheckCompleteState()
        {
            return bCompletedState;
        }

        public virtual void StartPuzzle()
        {
            bStartedState = true;

            // With an empty initStateName the puzzle is only marked started and no FSM is touched.
            if(initStateName.Length > 0)
            {
                PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
                if(fsm != null)
                {
                    fsm.SetState(initStateName);
                }
            }
        }

        public virtual void CompletePuzzle(string savePointName)
        {
            bCompletedState = true;

            completedEvent.completedPuzzle = gameObject;
            completedEvent.savePointName = savePointName;
            TEventManager.instance.SendEvent(completedEvent);
        }
    }
}
