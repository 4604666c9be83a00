/*
 * Each frame after the base update, checks whether the dragged item's position lies inside any of
 * a set of oriented boxes; on a hit it ends the drag and switches the PlayMaker FSM fetched in
 * Awake to a configured state.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Book.GameLogic
{
	public class BookLightStage : DragItemControllerManager
	{
		public BoxCollider[] hitAreas = new BoxCollider[0];
		public string succeedStateName = "Succeed";
		
		private PlayMakerFSM playMaker;

		/// <summary>
		/// Projects the offset onto the box's own axes and compares it with half the world-scaled
		/// size, so rotation counts; points exactly on a face count as inside.
		/// </summary>
		private bool CheckHitArea(BoxCollider hitArea, Vector3 point)
		{
			Vector3 pos = hitArea.transform.TransformPoint(hitArea.center);
			Vector3 offset = point - pos;
			Vector3 halfSize = Vector3.Scale(hitArea.size, hitArea.transform.lossyScale) * 0.5f;

			float dist = Vector3.Dot(offset, hitArea.transform.right);
			if(Mathf.Abs(dist) > halfSize.x)
				return false;
			dist = Vector3.Dot(offset, hitArea.transform.up);
			if(Mathf.Abs(dist) > halfSize.y)
				return false;
			dist = Vector3.Dot(offset, hitArea.transform.forward);
			if(Mathf.Abs(dist) > halfSize.z)
				return false;
			return true;
		}
		private bool CheckHitAreas(Vector3 point)
		{
			if(hitAreas.Length == 0) return false;
			for(int i=0;i<hitAreas.Length;++i)
			{
				if(CheckHitArea(hitAreas[i], point)) return true;
			}
			return false;
		}

		protected void Awake()
		{
			playMaker = GetComponent<PlayMakerFSM>();
		}

		protected override void Update()
		{
			base.Update();
			if(enableControllers && dragMode && dragItemCtrl != null)
			{
				if(CheckHitAreas(dragItemCtrl.transform.position))
				{
					dragItemCtrl.OnExitDragMode();
					// Clearing dragMode keeps this from firing again on the next frame.
					dragMode = false;
					if(playMaker)
						playMaker.SetState(succeedStateName);
				}
			}
		}
	}
}
