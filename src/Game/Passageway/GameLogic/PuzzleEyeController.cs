/*
 * Runs the countdown for one eyeball's trigger zone. Entering the zone while that eyeball has not
 * passed marks the player and records a teleport point; in Update, once the eyeball's countdown
 * flag is on, the startCountDown state plays, and after delayTime seconds with the flag still on
 * the switchSelect state fires. Leaving the zone clears the flags so the sequence can run again.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
	public class PuzzleEyeController : TriggerController
	{
		protected override void OnEnterTrigger()
		{
			if (triggerPlayer && !this.eyeBall.CheckPass())
			{
				triggerPlayer.enterTriggerController = true;
				Vector3 position = base.transform.position;
				// The teleport point keeps the trigger's z but takes the player's x and y.
				position.y = triggerPlayer.transform.position.y;
				position.x = triggerPlayer.transform.position.x;
				triggerPlayer.teleportTriggerPosition = position;
				triggerPlayer.teleportTriggerDirection = base.transform.right;
				this.activeEyeProcess = true;
				base.OnEnterTrigger();
			}
		}

		protected override void OnExitTrigger()
		{
			if (triggerPlayer)
			{
				triggerPlayer.enterTriggerController = false;
				this.activeEyeProcess = false;
				// Resetting this lets the next entry run the countdown again.
				this.eyeBall.checkProcessEnded = false;
				base.OnExitTrigger();
			}
		}

		protected override void Awake()
		{
			this.recipDelayTime = 1f / this.delayTime;
			base.Awake();
		}

		protected override void Update()
		{
			if (this.triggerPlayer != null)
			{
				// Once the eyeball's check has ended, the player is released every frame and
				// base.Update is skipped.
				if (this.eyeBall.checkProcessEnded)
				{
					this.triggerPlayer.enterTriggerController = false;
					return;
				}
				else if (this.activeEyeProcess)
				{
					if (!this.countDownProcess)
					{
						if (this.eyeBall.enableCountDown)
						{
							if (this.playMaker && this.startCountDown.Length > 0)
							{
								this.triggerPlayer.StartEyesTriggerAnim();
								this.playMaker.SetState(this.startCountDown);
							}
							this.countDownProcess = true;
						}
					}
					else
					{
						this.timeCounter += Time.deltaTime;
						// If the player moves again the count restarts from zero; with the default
						// delayTime of 3 the player must stay still for about 3 seconds.
						if (!this.eyeBall.enableCountDown)
						{
							this.countDownProcess = false;
							this.timeCounter = 0f;
						}
						else if (this.timeCounter >= this.delayTime)
						{
							if (this.playMaker && this.switchSelect.Length > 0)
							{
								this.playMaker.SetState(this.switchSelect);
							}
							this.activeEyeProcess = false;
							this.countDownProcess = false;
							this.timeCounter = 0f;
						}
					}
				}
			}
			base.Update();
		}

		public PuzzleEyeBall eyeBall;

		public PlayMakerFSM playMaker;

		public float delayTime = 3f;

		public float ratioSpeed = 1f;

		public string switchSelect;

		public string startCountDown;

		private float adjPosSpeedPerSec = 1.2f;

		private bool teleportProcess;

		private bool countDownProcess;

		private bool activeEyeProcess;

		private float timeCounter;

		private float recipDelayTime;
	}
}
