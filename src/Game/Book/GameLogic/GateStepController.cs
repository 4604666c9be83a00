/*
 * A gate-step trigger that allows tab paging on the linked BookPageMazes only while the player is
 * inside. The enter and exit callbacks record the player flag and mark a pending change. Update
 * applies the change to enableTabPageController once the manager is enabled and in movement mode.
 * Otherwise the change stays pending until then.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Book.GameLogic
{
	public class GateStepController : TriggerController
	{
		public BookPageMazes tabManager;

		/// <summary>
		/// Cleared only after the change has been applied, so a change made while movement is off
		/// is applied later.
		/// </summary>
		private bool stateChange = false;
		private bool _isPlayerEntered = false;

		/// <summary>
		/// Read by GateStepControllers to find the gate holding the player.
		/// </summary>
		public bool isPlayerEntered
		{
			get
			{
				return _isPlayerEntered;
			}
		}


		protected override void Awake()
		{
			base.Awake();
		}

		protected override void OnEnterTrigger()
		{
			stateChange = true;
			_isPlayerEntered = true;
			base.OnEnterTrigger();
		}
		protected override void OnExitTrigger()
		{
			stateChange = true;
			_isPlayerEntered = false;
			base.OnExitTrigger();
		}

		private IEnumerator DelayEnableTabManager()
		{
			if(triggerPlayer != null && tabManager != null && tabManager.enableTabManager)
			{
				Animator anim = triggerPlayer.GetComponent<Animator>();
				while(true)
				{
					if(!inTrigger)
						break;
					if(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
					{
						tabManager.enableTabPageController = true;
						break;
					}
					yield return null;
				}
			}
		}

		protected override void Update()
		{
			base.Update();
			if(stateChange)
			{
				if(tabManager != null && tabManager.enableTabManager && tabManager.enableMovement)
				{
					if(inTrigger)
					{
						tabManager.enableTabPageController = true;
					}
					else
					{
						tabManager.enableTabPageController = false;
					}
					stateChange = false;
				}
			}
		}
	}
}
