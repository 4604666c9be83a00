/*
 * PlayMaker action that passes isShow to showAttentionHintByToggle on the target's
 * InteractObjectEx component and finishes in the same frame. The hint's shown or hidden state is
 * therefore set once, on entering the state, and is not updated afterwards.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
	using Assets.Scripts.Game.Common.GameLogic;

	public class TShowHintByToggle : HutongGames.PlayMaker.FsmStateAction
	{
		[HutongGames.PlayMaker.RequiredField]
		[HutongGames.PlayMaker.Tooltip("交互对象")]
		public HutongGames.PlayMaker.FsmOwnerDefault InteractObjectExGameObject;
		public HutongGames.PlayMaker.FsmBool isShow;

		public override void Reset()
		{
			InteractObjectExGameObject = null;
			isShow = false;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			if (InteractObjectExGameObject != null)
			{
				GameObject _go = Fsm.GetOwnerDefaultTarget(InteractObjectExGameObject);
				InteractObjectEx _interactObject = _go.GetComponent<InteractObjectEx>();
				_interactObject.showAttentionHintByToggle(isShow.Value);
			}

			Finish();
		}
	}
}
