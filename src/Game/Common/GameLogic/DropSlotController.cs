/*
 * Starts each drop slot with no bound item and not marked as the original slot, and tags it with
 * the DropSlot controller type.
 */
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic {
	public class DropSlotController : BaseController {
		public DragDropItemController bindItemController { get; set; }
		public bool isOriginalBindSlot {get; set; }		

		protected override void Awake() {
			base.Awake ();
			isOriginalBindSlot = false;
			bindItemController = null;
			_controllerType = ControllerType.DropSlot;
		}
		
	}
}
