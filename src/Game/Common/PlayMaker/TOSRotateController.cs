/*
 * PlayMaker action that starts a rotation on the target's RotateController and keeps the state
 * running until the controller reports that it is no longer rotating. OnEnter starts the rotation
 * and stores the controller. OnUpdate polls CheckRotateState each frame; once it returns false,
 * the action finishes and sends exitEvent if one is set. A target without a RotateController ends
 * the action at once with the same event.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Assets.Scripts.Game.Common.GameLogic;

    [HutongGames.PlayMaker.ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Rotate Controller")]
    public class TOSRotateController : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmOwnerDefault gameObject;

        /// <summary>
        /// The default is 90, and the value is passed unchanged to StartRotateBase.
        /// </summary>
        public HutongGames.PlayMaker.FsmFloat rotateAngle = 90;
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
                    rotCtrl.StartRotateBase(rotateAngle.Value);
                }
            }
        }

        public override void OnUpdate()
        {
			if (rotCtrl != null && !rotCtrl.CheckRotateState())
            {
                Finish();
                if (exitEvent != null)
                    Fsm.Event(exitEvent);
            }
        }
    }
}
