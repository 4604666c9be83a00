/*
 * PlayMaker action that sets which shadow path a shadow transfer gate uses, then finishes in the
 * same frame. The path is assigned only when the gate has a ShadowTransGate that is not
 * mid-transfer and the path object carries ShadowPathWayPoints; otherwise the gate keeps its
 * current path.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
    using Assets.Scripts.Game.Common.GameLogic;

	[HutongGames.PlayMaker.ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Set shadow path for shadow transfer gate")]
    public class TSetShadowPathForTransGate : HutongGames.PlayMaker.FsmStateAction
	{
		public HutongGames.PlayMaker.FsmGameObject shadowTransGate;
        public HutongGames.PlayMaker.FsmGameObject shadowPath;

		public override void Reset()
		{
			shadowTransGate = null;
            shadowPath      = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
            GameObject _shadowTransGate = shadowTransGate.Value;
            if(_shadowTransGate != null)
            {
                ShadowTransGate _shadowTransGateScript = _shadowTransGate.GetComponent<ShadowTransGate>();
                // While inShadowTransState is true the path is left alone, so a transfer in
                // progress keeps the path it started on.
                if(_shadowTransGateScript != null && !_shadowTransGateScript.inShadowTransState)
                {
                    if(shadowPath != null && shadowPath.Value != null && shadowPath.Value.GetComponent<ShadowPathWayPoints>())
                        _shadowTransGateScript.activeShadowPath = shadowPath.Value;
                }
            }
            Finish();
		}
	}
}
