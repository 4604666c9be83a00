/*
 * PlayMaker action that sets the showButton flag of a UIButtonController on the given object and
 * finishes in the same frame. A missing object or component leaves everything unchanged.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
	using Assets.Scripts.Common;

	[HutongGames.PlayMaker.ActionCategory("TOS")]
	[HutongGames.PlayMaker.Tooltip("Show or hide UI Button Controller")]
	public class TShowUIButton : HutongGames.PlayMaker.FsmStateAction
	{
        [HutongGames.PlayMaker.RequiredField]
		public HutongGames.PlayMaker.FsmGameObject uiButtonController;

        /// <summary>
        /// Both the field initializer and Reset default this to true, so a freshly added action
        /// shows the button.
        /// </summary>
        public HutongGames.PlayMaker.FsmBool showButton = true;

		public override void Reset()
		{
			uiButtonController  = null;
		    showButton          = true;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
		    if (uiButtonController.Value)
            {
                UIButtonController _buttonController = uiButtonController.Value.GetComponent<UIButtonController>();
                if(_buttonController != null)
                    _buttonController.showButton = showButton.Value;
            }

			Finish();
		}
	}
}
