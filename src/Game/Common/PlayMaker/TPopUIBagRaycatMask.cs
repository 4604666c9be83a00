/*
 * PlayMaker action that calls PopRaycastLayerMask on the UI manager's bag manager, the counterpart
 * of the push action, and finishes in the same frame. Without a bag manager it only finishes.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
    using Assets.Scripts.Common;
	using HutongGames.PlayMaker;
	using UnityEngine;

	[ActionCategory("TOS/UI")]
	[HutongGames.PlayMaker.Tooltip("Pop UIBag Manager Raycast Mask")]
	public class TPopUIBagRaycatMask : FsmStateAction
	{

		public override void Reset()
		{
		}

        // Code that runs on entering the state.
        public override void OnEnter()
        {
            if(TUIManager.instance.uibagManager)
            {
                TUIManager.instance.uibagManager.PopRaycastLayerMask();
            }
            Finish();
        }
    
    }
}
