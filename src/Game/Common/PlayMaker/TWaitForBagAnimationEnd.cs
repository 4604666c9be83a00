/*
 * PlayMaker action that logs the bag manager's BagState on entry and then holds the state until
 * BagState is 0 or 1. It checks once in OnEnter and again each frame in OnUpdate, so a bag already
 * in either state finishes without waiting a frame.
 */
using HutongGames.PlayMaker;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
    [Tooltip("Waiting for bag animation completed")]
    public class TWaitForBagAnimationEnd : FsmStateAction
    {
        public override void OnEnter()
		{
            UnityEngine.Debug.Log("TUIManager.instance.uibagManager.BagState:" + TMonoSingleton<TUIManager>.instance.uibagManager.BagState);

            if (TMonoSingleton<TUIManager>.instance.uibagManager.BagState == 0 || TMonoSingleton<TUIManager>.instance.uibagManager.BagState == 1)
            {
                Finish();
            } 
		}

		public override void OnUpdate()
		{
            if (TMonoSingleton<TUIManager>.instance.uibagManager.BagState == 0 || TMonoSingleton<TUIManager>.instance.uibagManager.BagState == 1)
            {
                Finish();
            }
        }
	}
}
