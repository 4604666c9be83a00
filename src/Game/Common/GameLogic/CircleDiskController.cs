/*
 * Turns a gear object by a requested angle at a set degrees-per-second speed, spread over frames
 * by a coroutine, while holding a handle object at its starting rotation. Start records both
 * starting rotations; CheckRotateProcess reports a flag that stays set until the turn ends.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Game.Common.GameLogic
{
	public class CircleDiskController : MonoBehaviour
	{
		public bool CheckRotateProcess()
		{
			return this.rotateProcess;
		}

		public void RotateCircleDisk(float angle)
		{
			base.StartCoroutine(this.RotateProcess(angle));
		}

		private IEnumerator RotateProcess(float angle)
		{
			this.rotateProcess = true;
			for (;;)
			{
				float deltaRot = this.rotateSpeedPersecond * Time.deltaTime;
				// When the remaining angle is below one frame's step, only the remainder is
				// applied and the flag clears, so 90 degrees at 60 per second ends after about 1.5
				// seconds.
				if (angle < deltaRot)
				{
					deltaRot = angle;
					angle = 0f;
					this.rotateProcess = false;
				}
				else
				{
					angle -= deltaRot;
				}
				// The total persists across calls, so each turn continues from where the last one
				// ended.
				this.rotateAngle += deltaRot;
				if (this.circleGear != null)
				{
					this.circleGear.transform.rotation = this.circleInitRotate * Quaternion.AngleAxis(this.rotateAngle, Vector3.right);
				}
				if (this.handleObject != null)
				{
					this.handleObject.transform.rotation = this.handlerInitRotate;
				}
				if (!this.rotateProcess)
				{
					break;
				}
				yield return null;
			}
			yield break;
		}

		private void Start()
		{
			if (this.circleGear != null)
			{
				this.circleInitRotate = this.circleGear.transform.rotation;
			}
			if (this.handleObject != null)
			{
				this.handlerInitRotate = this.handleObject.transform.rotation;
			}
		}

		public GameObject circleGear;

		public GameObject handleObject;

		private Quaternion circleInitRotate;

		private Quaternion handlerInitRotate;

		private float rotateAngle;

		private bool rotateProcess;

		public float rotateSpeedPersecond = 60f;
	}
}
