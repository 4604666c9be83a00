/*
 * PlayMaker action that runs a damped shake on the target's RotateController and keeps the state
 * active until the controller stops shaking. OnEnter passes the four tuning values to
 * StartShakeEffect and stores the controller. OnUpdate polls CheckShakeState each frame; once it
 * returns false, the action finishes and sends exitEvent if one is set. A target without a
 * RotateController finishes immediately with the same event.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Assets.Scripts.Game.Common.GameLogic;

    [HutongGames.PlayMaker.ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Shake Effect")]
    public class TShakeEffect : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmOwnerDefault gameObject;

        public HutongGames.PlayMaker.FsmFloat initShakeRange  = 1;
        public HutongGames.PlayMaker.FsmFloat shakeCycle      = 0.5f;
        public HutongGames.PlayMaker.FsmFloat shakeDampTime   = 1;
		/// <summary>
		/// The inspector limits dampDeadRatio to the range 0 to 1, and the value is passed
		/// unchanged to StartShakeEffect as the fourth argument.
		/// </summary>
		[UnityEngine.RangeAttribute(0,1)]
		public HutongGames.PlayMaker.FsmFloat dampDeadRatio      = 0.01f;
        public HutongGames.PlayMaker.FsmEvent exitEvent;

        private RotateController rotCtrl;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject _go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (_go != null)
            {
                rotCtrl = _go.GetComponent<RotateController>();
                if (rotCtrl == null)
                {
                    // Exit
                    Finish();
                    if (exitEvent != null)
                        Fsm.Event(exitEvent);
                }
                else
                {
                    // Set init shake range
                    rotCtrl.StartShakeEffect(initShakeRange.Value, shakeCycle.Value, shakeDampTime.Value, dampDeadRatio.Value);
                }
            }
        }

        public override void OnUpdate()
        {
			if (rotCtrl != null && !rotCtrl.CheckShakeState())
            {
                Finish();
                if (exitEvent != null)
                    Fsm.Event(exitEvent);
            }
        }
    }
}
