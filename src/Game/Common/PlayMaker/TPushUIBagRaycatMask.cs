/*
 * PlayMaker action that builds a layer mask from the chosen layers, optionally inverted, hands it
 * to the UI bag manager's PushRaycastLayerMask, and finishes in the same frame.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using Assets.Scripts.Common;
	using HutongGames.PlayMaker;
	using UnityEngine;

	[ActionCategory("TOS/UI")]
	[HutongGames.PlayMaker.Tooltip("Push UIBag Manager Raycast Mask")]
	public class TPushUIBagRaycatMask : FsmStateAction
	{
		[HutongGames.PlayMaker.UIHint(UIHint.Layer)]
		[HutongGames.PlayMaker.Tooltip("Pick only from these layers.")]
		public FsmInt[] layerMask;

		[HutongGames.PlayMaker.Tooltip("Invert the mask, so you pick from all layers except those defined above.")]
		public FsmBool invertMask;

		public override void Reset()
		{
			layerMask = new FsmInt[0];
			invertMask = false;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			if(TUIManager.instance.uibagManager)
			{
				// With invertMask set, the mask covers every layer except the listed ones. An
				// empty list with no inversion yields an empty mask.
				TUIManager.instance.uibagManager.PushRaycastLayerMask(ActionHelpers.LayerArrayToLayerMask(layerMask, invertMask.Value));
			}
			Finish();
		}
	}
}
