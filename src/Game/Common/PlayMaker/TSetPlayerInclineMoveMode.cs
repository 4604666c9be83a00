/*
 * PlayMaker action that forwards the incline move mode flag and angle to listeners by sending a
 * SetInclineMoveModeEvent through the event manager, then finishes in the same frame. When no
 * event manager exists, it finishes without sending.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
	using Assets.Scripts.Common;

	[HutongGames.PlayMaker.ActionCategory("TOS")]
	[HutongGames.PlayMaker.Tooltip("Set Game Player Incline Move Mode")]
	public class TSetPlayerInclineMoveMode : HutongGames.PlayMaker.FsmStateAction
	{
        public HutongGames.PlayMaker.FsmBool inclineMoveMode;
        public HutongGames.PlayMaker.FsmFloat inclineAngle;

        /// <summary>
        /// One event object is reused for every send, and its fields are overwritten with the
        /// current values each time.
        /// </summary>
        private SetInclineMoveModeEvent eventData = new SetInclineMoveModeEvent();

		public override void Reset()
		{
            inclineMoveMode = false;
            inclineAngle    = 0;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
		    if(TMonoSingleton<TEventManager>.GetInstance() != null)
            {
                eventData.enableInclineMoveMode    = inclineMoveMode.Value;
                eventData.inclineAngle             = inclineAngle.Value;
                TMonoSingleton<TEventManager>.GetInstance().SendEvent(eventData);
            }

			Finish();
		}
	}
}
