/*
 * Coordinates seven eyeballs: Awake finds the player by path and copies the shared tuning into
 * each eyeball, and Update watches whether the player is moving. A change in movement is accepted
 * only after it holds for five frames in a row; then the state machine is sent StartMoving or
 * StopMoving and the eyeballs' countdown flag is switched off or on. Other callers switch the
 * eyeballs on or off and set single pass or fail results.
 */
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Sound;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
	public class PuzzleEyeBallsController : MonoBehaviour
	{
		private void Awake()
		{
			this.playMaker = base.GetComponent<PlayMakerFSM>();
			GameObject gameObject = GameObject.Find(this.playerObjPath);
			// If the player is not found, no eyeball receives tuning values or a player reference.
			if (gameObject)
			{
				this.playerMoveCtrl = gameObject.GetComponent<PlayerMoveController>();
				for (int i = 0; i < 7; i++)
				{
					if (this.eyeBalls[i])
					{
						this.eyeBalls[i].playerMoveCtrl = this.playerMoveCtrl;
						this.eyeBalls[i].noticeRange = this.noticeRange;
						this.eyeBalls[i].maxHorzRotAngle = this.maxHorizontalRotAngle;
						this.eyeBalls[i].maxVertRotAngle = this.maxVerticalRotAngle;
						this.eyeBalls[i].rotAngleSpeed = this.rotAngleSpeed;
					}
				}
			}
		}

		private void Update()
		{
			if (!this.activeEyeballs)
			{
				return;
			}
			if (this.playerMoveCtrl)
			{
				// A teleport resets the count, so movement during it never toggles the state.
				if (this.playerMoveCtrl.triggerTeleportProcess)
				{
					this.checkMovingCount = 0;
					return;
				}
				if (this.playerMoving != this.playerMoveCtrl.CheckMovingState())
				{
					this.checkMovingCount++;
				}
				else
				{
					this.checkMovingCount = 0;
				}
				// Five differing frames in a row are needed; any frame that agrees with the
				// recorded state resets the count to 0.
				if (this.checkMovingCount >= 5)
				{
					this.checkMovingCount = 0;
					this.playerMoving = !this.playerMoving;
					if (this.playerMoving)
					{
						this.playMaker.SetState(this.startMovingState);
						this.EnableCountDown(false);
					}
					else
					{
						this.playMaker.SetState(this.stopMovingState);
						// The countdown runs only while the player stands still.
						this.EnableCountDown(true);
					}
				}
			}
		}

		private void EnableCountDown(bool enable)
		{
			for (int i = 0; i < 7; i++)
			{
				if (this.eyeBalls[i])
				{
					this.eyeBalls[i].enableCountDown = enable;
				}
			}
		}

		public void ActiveEyeBalls(bool active)
		{
			this.activeEyeballs = active;
			for (int i = 0; i < 7; i++)
			{
				if (this.eyeBalls[i])
				{
					this.eyeBalls[i].activeEyeBall = active;
				}
			}
		}

		public void SetPassState(int eyeIndex)
		{
			// Out-of-range indices are ignored.
			if (eyeIndex >= 0 && eyeIndex < 7)
			{
				this.eyeBalls[eyeIndex].SetPassState();
			}
		}

		public void SetFailState(int eyeIndex)
		{
			if (eyeIndex >= 0 && eyeIndex < 7)
			{
				this.eyeBalls[eyeIndex].SetFailState();
			}
		}

		private const int eyeBallCount = 7;

		public PuzzleEyeBall[] eyeBalls = new PuzzleEyeBall[7];

		public string playerObjPath = "Character/Player";

		public float noticeRange = 3f;

		public float maxHorizontalRotAngle = 30f;

		public float maxVerticalRotAngle = 10f;

		public float rotAngleSpeed = 90f;

		public string startMovingState = "StartMoving";

		public string stopMovingState = "StopMoving";

		private PlayMakerFSM playMaker;

		private PlayerMoveController playerMoveCtrl;

		private bool playerMoving;

		private int checkMovingCount;

		private bool activeEyeballs;
	}
}
