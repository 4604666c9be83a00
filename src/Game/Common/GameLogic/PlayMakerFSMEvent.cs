/*
 * An interaction event that, when sent, switches the assigned PlayMaker state machine to the
 * configured state.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    using UnityEngine;

    public class PlayMakerFSMEvent : InteractEvent
    {
        public PlayMakerFSM playMakerFSMObject;

        public string stateName;

        public override InteractEventType GetEventType()
        {
            return InteractEventType.PlayMakerFSM;
        }

        /// <summary>
        /// Nothing is set up in advance, because both fields are read only when the event is sent.
        /// </summary>
        protected override void CustomInit()
        {
        }

        protected override void SendCustomEvent()
        {
            // The event does nothing when no machine is assigned or the state name is empty.
            if (this.playMakerFSMObject != null && this.stateName.Length > 0)
            {
                this.playMakerFSMObject.SetState(this.stateName);
            }
        }
    }
}
