/*
 * Default IK hooks: start does nothing and stop only releases gamePlayer.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
	public class IKTriggerController : TeleportDestPosController {

		public virtual void StartIKProcess() {
		}
		
		public virtual void StopIKProcess() {
			gamePlayer = null;
		}
	}
}
