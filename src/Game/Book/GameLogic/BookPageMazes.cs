/*
 * A tab manager for maze pages that switches between player movement and tab switching. Changing
 * tabs exits and hides the old page, then shows and enters the new one. The reserve-button handler
 * toggles the mode. The return-button handler and a switch to keyboard input force movement back
 * on. Each mode change can set an FSM state and broadcasts EnableMoveControllerEvent carrying the
 * movement flag.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Game.Book.GameLogic
{
	public class BookPageMazes : TabControllerManager
	{
		private PlayMakerFSM playMakerFSM;
		public BookPageMaze[] bookPages = new BookPageMaze[0];
		public string enableTabShiftState = "EnableTabShift";
		public string disableTabShiftState = "DisableTabShift";

		private bool _enableMovement = true;
		/// <summary>
		/// One event object is reused for every broadcast. Only enableMoveCtrl is rewritten before
		/// each send.
		/// </summary>
		private EnableMoveControllerEvent moveCtrlEvent = new EnableMoveControllerEvent();

		public bool enableMovement
		{
			get
			{
				return _enableMovement;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			playMakerFSM = GetComponent<PlayMakerFSM>();
		}
		protected override void Start()
		{
			base.Start();
			// With no direction configured, page switching uses vertical input.
			if(TabControllerManager.SetDirection.Default == controllerChangeDirSet)
			{
				itemChangeDir = JoystickItemChangeDir.Vertical;
			}
			if(null != TEventManager.instance)
			{
				TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_ReserveButtonDown, OnXButtonDown);
				TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_ReturnButtonDown, OnBButtonDown);
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if(null != TEventManager.instance)
			{
				TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_ReturnButtonDown, OnBButtonDown);
				TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_ReserveButtonDown, OnXButtonDown);
			}
		}
		protected override void OnTabChanged(int orgTab, int newTab)
		{
			// Out-of-range indexes such as -1 are skipped, so a change can enter a page without
			// exiting one.
			if( orgTab >= 0 && orgTab < bookPages.Length )
			{
				bookPages[orgTab].ExitStage();
				bookPages[orgTab].gameObject.SetActive(false);
			}
			if(TInputManager.InputType.Keyboard == inputType)
			{
				OnHighlightControllerChanged(newTab);
			}
			if( newTab >= 0 && newTab < bookPages.Length )
			{
				// The new page is shown before EnterStage runs, and the old page is hidden only
				// after its ExitStage.
				bookPages[newTab].gameObject.SetActive(true);
				bookPages[newTab].EnterStage();
			}
		}
		void OnBButtonDown(TGameObjEvent eventData)
		{
			// This is ignored unless tab paging, the controllers and input processing are all
			// enabled.
			if(!enableTabPageController) return;
			if(!enableControllers || !enableInputProcess) return;
			// Leaves tab-switch mode: movement on, controllers off, hint shown.
			_enableMovement = true;
			enableControllers = false;
			showHint = true;
			if(playMakerFSM && !string.IsNullOrEmpty(disableTabShiftState))
			{
				playMakerFSM.SetState(disableTabShiftState);
			}
			if(null != TEventManager.instance)
			{
				moveCtrlEvent.enableMoveCtrl = _enableMovement;
				TEventManager.instance.SendEvent(moveCtrlEvent);
			}
		}
		void OnXButtonDown(TGameObjEvent eventData)
		{
			ShiftTabManagerActivity();
		}

		protected override void UpdateInputCtrlSetting ()
		{
			base.UpdateInputCtrlSetting ();
			if(TInputManager.InputType.Keyboard == inputType)
			{
				// Keyboard input always returns to movement mode. The event is sent only when the
				// flag actually changes.
				if(!_enableMovement)
				{
					_enableMovement = true;
					if(null != TEventManager.instance)
					{
						moveCtrlEvent.enableMoveCtrl = _enableMovement;
						TEventManager.instance.SendEvent(moveCtrlEvent);
					}
				}
			}
		}

		private void ShiftTabManagerActivity()
		{
			if(!enableTabPageController || !enableInputProcess)
				return;
			// Controllers are always the opposite of movement, and the hint follows movement. For
			// example, starting from movement true: movement becomes false, controllers true, hint
			// false.
			_enableMovement = !_enableMovement;
			enableControllers = !_enableMovement;
			showHint = !enableControllers;
			if(playMakerFSM)
			{
				if(enableControllers)
				{
					if(!string.IsNullOrEmpty(enableTabShiftState))
						playMakerFSM.SetState(enableTabShiftState);
				}
				else
				{
					if(!string.IsNullOrEmpty(disableTabShiftState))
						playMakerFSM.SetState(disableTabShiftState);
					
				}
			}
			if(null != TEventManager.instance)
			{
				moveCtrlEvent.enableMoveCtrl = _enableMovement;
				TEventManager.instance.SendEvent(moveCtrlEvent);
			}
		}
	}
}
