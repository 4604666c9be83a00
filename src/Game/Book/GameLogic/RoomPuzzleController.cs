/*
 * A stage for choosing and pressing a row of button controllers, plus a bag button, by mouse or by
 * joystick. EnterStage enables the buttons and pushes a drop-zone raycast mask onto the bag
 * manager. ExitStage pops that mask and disables the buttons, so each enter pairs with one exit.
 * Keyboard-mode Update raycasts from the mouse to highlight or click a button. Joystick mode steps
 * the selection sideways. The interact events click the current selection.
 */
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using UnityEngine;

namespace Assets.Scripts.Game.Book.GameLogic
{
	public class RoomPuzzleController : StageCommon
	{
		public ButtonController[] buttonControllers = new ButtonController[0];
		public float shiftDelayTime = 0.5f;
		public string uiItemTargetLayerName = "DropZone";
		public string controllerLayerName = "Controller";

		/// <summary>
		/// Button count plus one; the extra slot is the bag.
		/// </summary>
		private int controllerCount;
		private int curSelectController;
		/// <summary>
		/// Holds only the controller layer, or -1 (all layers) when that layer name is not found.
		/// </summary>
		private int raycastLayerMask;
		private float frameTimer;
		/// <summary>
		/// False while a joystick step waits out the shift delay.
		/// </summary>
		private bool enableInput = true;

		public override void EnterStage()
		{
			EnableButtonControllers(true);
			if(null != TUIManager.instance && null != TUIManager.instance.uibagManager)
			{
				TUIManager.instance.uibagManager.PushRaycastLayerMask(1 << LayerMask.NameToLayer(uiItemTargetLayerName));
			}
			base.EnterStage();
		}
		public override void ExitStage()
		{
			if(null != TUIManager.instance && null != TUIManager.instance.uibagManager)
			{
				TUIManager.instance.uibagManager.PopRaycastLayerMask();
			}
			EnableButtonControllers(false);
			base.ExitStage();
		}

		public void EnableButtonControllers(bool enable)
		{
			for(int i=0;i<buttonControllers.Length;++i)
			{
				buttonControllers[i].enableButton = enable;
			}
		}

		void Start()
		{
			if(null != TEventManager.GetInstance())
			{
				TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
				TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_RelayInteractButtonDown, OnInteractButtonDown);
			}
			controllerCount = buttonControllers.Length + 1;
			curSelectController = buttonControllers.Length; // inactive BAG button
			int controllerLayer = LayerMask.NameToLayer(controllerLayerName);
			if(controllerLayer != -1)
			{
				raycastLayerMask = 1 << controllerLayer;
			}
			else
			{
				raycastLayerMask = -1;
			}
		}
		void OnDestroy()
		{
			if(null != TEventManager.GetInstance())
			{
				TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
				TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_RelayInteractButtonDown, OnInteractButtonDown);
			}
		}

		private int FindControllerIndex(GameObject gameObj)
		{
			for(int i = 0; i < buttonControllers.Length; i++)
			{
				// Matched by instance ID. Any object that is not one of the buttons gives -1.
				if(buttonControllers[i].gameObject.GetInstanceID() == gameObj.GetInstanceID())
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Unhighlights the old selection and highlights the new one, but only for real button
		/// indexes. Selecting the bag or -1 therefore just clears the highlight.
		/// </summary>
		private void OnHighlightControllerChanged(int select)
		{
			if(curSelectController != select)
			{
				if(curSelectController >= 0 && curSelectController < buttonControllers.Length)
				{
					buttonControllers[curSelectController].OnHighlighted(false);
				}

				curSelectController = select;

				// set new select
				if(curSelectController >= 0 && curSelectController < buttonControllers.Length)
				{
					buttonControllers[curSelectController].OnHighlighted(true);
				}
			}
		}

		protected void JoystickChangeSelectProcess()
		{
			// Stepping is skipped while the bag is active and its own joystick handling is moving.
			if(!TUIManager.instance.uibagManager.isInactiveBag && TUIManager.instance.uibagManager.isJoystickMoving)
				return;
			float valueX, valueY;
			TInputManager.GetInstance().GetAxisValue(out valueX, out valueY, true);
			// A step happens only past the shift threshold, and only once until the stick is
			// released or the delay runs out.
			if(Mathf.Abs(valueX) > TInputManager.GetInstance().buttonShiftValue)
			{
				if(enableInput)
				{
					int newSelect;
					// Wraps around. With 3 buttons the count is 4, so right from 3 (the bag) goes
					// to 0, and left from 0 goes to 3.
					if(valueX > 0)
					{
						newSelect = curSelectController + 1;
						if(newSelect >= controllerCount)
						{
							newSelect = 0;
						}
					}
					else
					{
						newSelect = curSelectController - 1;
						if(newSelect < 0)
						{
							newSelect = controllerCount - 1;
						}
					}
					// make sure before UI element OnHighlighted
					if(newSelect == buttonControllers.Length)
					{
						// The bag index activates the bag; any button index deactivates it.
						TUIManager.instance.uibagManager.isInactiveBag = false;
					}
					else
					{
						TUIManager.instance.uibagManager.isInactiveBag = true;
					}

					// for keyboard changed highlight invoke
					OnHighlightControllerChanged(newSelect);
					
					enableInput = false;
				}
			}
			else
			{
				enableInput = true;
				frameTimer = 0f;
			}
			// Time accumulates while input is blocked, so a held stick steps again about every
			// shiftDelayTime.
			if(!enableInput)
			{
				frameTimer += Time.deltaTime;
				if(frameTimer >= shiftDelayTime)
				{
					enableInput = true;
					frameTimer = 0f;
				}
			}
		}

		void Update()
		{
			if(!CheckStageState())
				return;
			if(TInputManager.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
			{
				Touch[] touches = TCrossPlatformInput.instance.GetTouches();
				Ray ray;
				RaycastHit hitResult;
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if(Physics.Raycast(ray, out hitResult, TInputManager.instance.maxRaycastDistance, raycastLayerMask))
				{
					int controllerIndex = FindControllerIndex(hitResult.collider.gameObject);
					// Hovering only moves the highlight, which is cleared when a non-button is
					// hit. A touch that has just begun clicks the hit button instead.
					if(null == touches || touches[0].phase != TouchPhase.Began)
					{
						OnHighlightControllerChanged(controllerIndex);
					}
					else
					{
						if(controllerIndex != -1)
						{
							buttonControllers[controllerIndex].OnClicked();
						}
					}
				}
			}
			else if(TInputManager.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
			{
				JoystickChangeSelectProcess();
			}
		}

		void OnInteractButtonDown(TGameObjEvent eventData)
		{
			if(!CheckStageState())
				return;
			// The bag index and -1 click nothing.
			if(curSelectController >= 0 && curSelectController < buttonControllers.Length && buttonControllers[curSelectController])
			{
				buttonControllers[curSelectController].OnClicked();
			}
		}
	}
}
