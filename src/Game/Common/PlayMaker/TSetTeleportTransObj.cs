/*
 * PlayMaker action that links a teleport gate to a partner gate, then finishes in the same frame.
 * When the gate has a TeleportShadowTransGate that is not currently in a shadow transfer, its
 * teleportTransObj is set to the TeleportShadowTransGate found on bindTeleportObj.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
    using Assets.Scripts.Game.Common.GameLogic;

	[HutongGames.PlayMaker.ActionCategory("TOS")]
    [HutongGames.PlayMaker.Tooltip("Enable Shadow Transfer Gate")]
    public class TSetTeleportTransObj : HutongGames.PlayMaker.FsmStateAction
	{
		public HutongGames.PlayMaker.FsmGameObject teleportTransGate;
        public HutongGames.PlayMaker.FsmGameObject bindTeleportObj;

		public override void Reset()
		{
			teleportTransGate = null;
            bindTeleportObj      = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
            GameObject _teleportTransGate = teleportTransGate.Value;
            if(_teleportTransGate != null)
            {
                TeleportShadowTransGate _teleportTransGateScript = _teleportTransGate.GetComponent<TeleportShadowTransGate>();
                if(_teleportTransGateScript != null && !_teleportTransGateScript.inShadowTransState)
                {
                    // If the bound object has no TeleportShadowTransGate, GetComponent returns
                    // null and the existing link is cleared rather than left unchanged.
                    if(bindTeleportObj != null && bindTeleportObj.Value != null)
                        _teleportTransGateScript.teleportTransObj = bindTeleportObj.Value.GetComponent<TeleportShadowTransGate>();
                }
            }
            Finish();
		}
	}
}
