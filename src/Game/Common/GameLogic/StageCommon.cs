/*
 * Tracks whether this object is inside a stage and mirrors entry and exit into a PlayMaker state
 * machine found on the same object in Awake. Each transition sets its named state only when the
 * machine exists and the name is non-empty. The in-stage flag changes either way.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class StageCommon : MonoBehaviour
    {
        public string enterStateName;
        public string exitStateName;

        protected PlayMakerFSM playMaker;
        private bool bInStageState = false;

        #region Behaviour Functions
        protected virtual void Awake()
        {
            playMaker = GetComponent<PlayMakerFSM>();
        }
        #endregion

        #region Stage Function
        public virtual void EnterStage()
        {
            if (playMaker && !string.IsNullOrEmpty(enterStateName))
                playMaker.SetState(enterStateName);
            bInStageState = true;
        }

        public virtual void ExitStage()
        {
            // The flag is cleared before the exit state is set, the reverse of the order
            // EnterStage uses.
            bInStageState = false;
            if (playMaker && !string.IsNullOrEmpty(exitStateName))
                playMaker.SetState(exitStateName);
        }

        public bool CheckStageState()
        {
            return bInStageState;
        }
        #endregion
    }
}
