/*
 * Turns one eye toward the player while the player moves within noticeRange along z, limits the
 * turn to a cone set by maxHorzRotAngle and maxVertRotAngle, and turns it back to rest otherwise.
 * Update picks a target each frame, UpdateRotation steps toward it at rotAngleSpeed, and start and
 * stop sounds play when the turning flag changes. PuzzleEyeBallsController fills in the tuning
 * fields, while pass, fail and countdown flags are set from outside and read by
 * PuzzleEyeController.
 */
using System;
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Sound;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
	public class PuzzleEyeBall : MonoBehaviour
	{
		public bool checkProcessEnded { get; set; }

		public bool enableCountDown { get; set; }

		public bool activeEyeBall
		{
			get
			{
				return this._activeEyeBall;
			}
			set
			{
				// Turning the eye off snaps it back to its rest rotation at once.
				if (this._activeEyeBall != value)
				{
					this._activeEyeBall = value;
					if (!this._activeEyeBall)
					{
						this.eyeTrans.localRotation = this.initLocalRotation;
					}
				}
			}
		}

		public bool CheckPass()
		{
			return this.passState;
		}

		public bool CheckFailProcess()
		{
			return this.failProcess;
		}

		/// <summary>
		/// Passing halts any turn in progress, and Update then stops choosing new targets.
		/// </summary>
		public void SetPassState()
		{
			this.passState = true;
			this.rotateState = false;
			this.checkProcessEnded = true;
		}

		public void SetFailState()
		{
			this.passState = false;
			this.checkProcessEnded = true;
		}

		private void Start()
		{
			// The eye looks along its local -X axis; the rest Y and Z axes serve as the horizontal
			// and vertical turn references.
			this.initLocalRotation = this.eyeTrans.localRotation;
			this.initLocalEyeDir = this.initLocalRotation * -Vector3.right;
			this.initLocalAxisY = this.initLocalRotation * Vector3.up;
			this.initLocalAxisZ = this.initLocalRotation * Vector3.forward;
			if (this.eyeTrans)
			{
				this.initEyePos = this.eyeTrans.position;
			}
			else
			{
				this.initEyePos = base.transform.position;
			}
			this.enableCountDown = false;
			this.eyeAnimator = this.eyeTrans.GetComponent<Animator>();
			this.checkProcessEnded = false;
		}

		/// <summary>
		/// Returns a rotation in the parent's frame from the rest look direction toward lookAtDir,
		/// capped by an elliptical limit. turnDir is the way the eye would swing, and its share
		/// along the rest Y and Z axes scales the two maxima; with 30 and 10 degrees a purely
		/// horizontal swing caps at 30 and a diagonal one at about 22.4.
		/// </summary>
		private Quaternion CalcDestRotation(Vector3 lookAtDir)
		{
			Vector3 from = Quaternion.Inverse(this.eyeTrans.parent.rotation) * lookAtDir;
			Quaternion rotation = Quaternion.FromToRotation(this.initLocalEyeDir, from);
			float angle;
			Vector3 axis;
			rotation.ToAngleAxis(out angle, out axis);
			Vector3 turnDir = Vector3.Cross(axis, this.initLocalEyeDir);
			turnDir.Normalize();
			float horzAngle = this.maxHorzRotAngle * Vector3.Dot(this.initLocalAxisY, turnDir);
			float vertAngle = this.maxVertRotAngle * Vector3.Dot(this.initLocalAxisZ, turnDir);
			float maxAngle = Mathf.Sqrt(horzAngle * horzAngle + vertAngle * vertAngle);
			if (angle > maxAngle)
			{
				angle = maxAngle;
				rotation = Quaternion.AngleAxis(angle, axis);
			}
			else if (angle < -maxAngle)
			{
				angle = -maxAngle;
				rotation = Quaternion.AngleAxis(angle, axis);
			}
			return rotation;
		}

		private void AdjustAxisAngle(ref float angle, ref Vector3 axis)
		{
			if (angle < 0f)
			{
				if (angle < -180f)
				{
					angle += 360f;
				}
				else
				{
					axis = -axis;
					angle = -angle;
				}
			}
			else if (angle > 180f)
			{
				axis = -axis;
				angle = 360f - angle;
			}
		}

		/// <summary>
		/// Each frame turns by at most rotAngleSpeed times deltaTime, 1.5 degrees at 90 per second
		/// and 60 frames per second, then snaps to the target once it is within that step, ending
		/// the turn and handing back to the animator when resumeAnimation is set.
		/// </summary>
		private void UpdateRotation()
		{
			if (this.rotateState)
			{
				Vector3 from = this.destLocalRotation * this.initLocalEyeDir;
				Vector3 to = this.eyeTrans.localRotation * -Vector3.right;
				float angle;
				Vector3 axis;
				Quaternion rotation = Quaternion.FromToRotation(to, from);
				rotation.ToAngleAxis(out angle, out axis);
				float maxStep = this.rotAngleSpeed * Time.deltaTime;
				if (angle > maxStep)
				{
					angle = maxStep;
					this.eyeTrans.localRotation = Quaternion.AngleAxis(angle, axis) * this.eyeTrans.localRotation;
				}
				else if (angle < -maxStep)
				{
					angle = -maxStep;
					this.eyeTrans.localRotation = Quaternion.AngleAxis(angle, axis) * this.eyeTrans.localRotation;
				}
				else
				{
					this.eyeTrans.localRotation = rotation * this.eyeTrans.localRotation;
					this.rotateState = false;
					this.playSound = false;
					if (this.resumeAnimation)
					{
						this.eyeAnimator.enabled = true;
					}
				}
			}
		}

		private void Update()
		{
			if (!this.activeEyeBall)
			{
				return;
			}
			// Captured before UpdateRotation so that a turn finishing this frame, which clears
			// playSound, still plays the stop sound.
			bool prevPlaySound = this.playSound;
			this.UpdateRotation();
			if (!this.passState)
			{
				if (this.playerMoveCtrl.CheckMovingState())
				{
					Vector3 toPlayer = this.playerMoveCtrl.transform.position - this.initEyePos;
					if (Mathf.Abs(toPlayer.z) < this.noticeRange)
					{
						this.destLocalRotation = this.CalcDestRotation(toPlayer.normalized);
						// The animator is switched off so it does not overwrite the tracking
						// rotation.
						this.eyeAnimator.enabled = false;
						this.rotateState = true;
						this.playSound = true;
						this.resumeAnimation = false;
					}
					else
					{
						// An identity target turns the eye back to its rest look direction.
						this.destLocalRotation = Quaternion.identity;
						this.rotateState = true;
						this.playSound = false;
						this.resumeAnimation = true;
					}
				}
				else
				{
					this.destLocalRotation = Quaternion.identity;
					this.rotateState = true;
					this.playSound = false;
					this.resumeAnimation = true;
				}
			}
			if (this.playSound != prevPlaySound)
			{
				if (this.playSound)
				{
					if (!string.IsNullOrEmpty(this.startRotateSoundKey))
					{
						TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(this.startRotateSoundKey);
					}
				}
				else if (!string.IsNullOrEmpty(this.stopRotateSoundKey))
				{
					TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(this.stopRotateSoundKey);
				}
			}
		}

		public Transform eyeTrans;

		[HideInInspector]
		public PlayerMoveController playerMoveCtrl;

		[HideInInspector]
		public float noticeRange;

		[HideInInspector]
		public float maxHorzRotAngle;

		[HideInInspector]
		public float maxVertRotAngle;

		[HideInInspector]
		public float rotAngleSpeed;

		public string startRotateSoundKey;

		public string stopRotateSoundKey;

		private Animator eyeAnimator;

		private bool resumeAnimation;

		private Quaternion destLocalRotation = default(Quaternion);

		private Quaternion initLocalRotation = default(Quaternion);

		private Vector3 initLocalAxisY = default(Vector3);

		private Vector3 initLocalAxisZ = default(Vector3);

		private Vector3 initLocalEyeDir = default(Vector3);

		private Vector3 initEyePos = default(Vector3);

		private bool rotateState;

		private bool passState;

		private bool failProcess;

		private bool _activeEyeBall;

		private bool playSound;
	}
}
