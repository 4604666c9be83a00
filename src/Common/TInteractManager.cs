/*
 * Routes player input events from the shared event manager to interaction and bag actions:
 * joystick axes, interact, reserve, return and backpack buttons, mouse right clicks and touches.
 * It keeps two levels of interaction state. One is a first-stage object in
 * CurrentFirstInterGameObject, with its hint type in CurrentActiveInteractType; the other is an
 * optional second-stage manager, and most actions branch on whether that manager is set.
 * m_InteractLock is raised while the bag opens and cleared by the OpenBag callback; the button and
 * mouse handlers drop input while it is raised. init must run before any handler can fire, and
 * destroy only drops the cached player controller.
 */
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Common
{
	/// <summary>
	/// Interact manager.
	/// </summary>
	public class TInteractManager : TMonoSingleton<TInteractManager>
	{
		public TInteractManager()
		{
		}

		/// <summary>
		/// When non-null, selection, interact, reserve, return and hint display go through this
		/// manager instead of the first-stage object; it is assigned from outside this class.
		/// </summary>
		public TSecondInteractObjectManager currentSecondInteractObjectManager { get; set; }

		/// <summary>
		/// Cache for the lookup below; it stays null until an object tagged "Player" is found.
		/// </summary>
		private PlayerMoveCommonController m_PlayerMoveCommonController;

		/// <summary>
		/// Looks up the object tagged "Player" lazily and caches its controller. While nothing is
		/// found it returns null, so every access searches again until a player exists.
		/// </summary>
		private PlayerMoveCommonController playerMoveCommonController
		{
			get
			{
				if (m_PlayerMoveCommonController == null)
				{
					var player = GameObject.FindWithTag("Player");
					if(player != null)
						m_PlayerMoveCommonController = player.GetComponent<PlayerMoveCommonController>();
				}
				return m_PlayerMoveCommonController;
			}
		}

		/// <summary>
		/// Set by FirstInteractAction to the hint type of the object last acted on, even when no
		/// interaction starts. It is reset to None on exit or when the interact state is disabled.
		/// ExitInteract uses it to decide whether to close the bag.
		/// </summary>
		public InteractHintType CurrentActiveInteractType { get; set; }
		/// <summary>
		/// Holds the first-stage object currently in interaction; null means none. Several joystick
		/// and return handlers test it, for example to decide whether a UI axis move closes the
		/// bag.
		/// </summary>
		public GameObject CurrentFirstInterGameObject { get; set; }

		private bool m_InteractLock;
		/// <summary>
		/// True from the moment OpenBagAndToggleOn starts opening the bag until the OpenBag
		/// completion callback runs; all button and mouse handlers return early while it is set.
		/// </summary>
		public bool InteractLock
		{
			get
			{
				return m_InteractLock;
			}
			set
			{
				m_InteractLock = value;
			}
		}
		/// <summary>
		/// Subscribes each handler to its event type; nothing in this class reacts to input until
		/// this has been called.
		/// </summary>
		public void init()
		{
			Debug.Log("TInteractManager init");
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractState, OnInteractStateChange);


			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_DelayJoystickAxis, UIDelayJoystickAxisAction);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_JoystickAxis, OnUIJoystickAxis);

			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_DelayJoystickAxis, DelayJoystickAxisAction);

			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_BackpackButtonDown, OnBackpackButtonDown);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_ReserveButtonDown, OnReserveButtonDown);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_ReturnButtonDown, OnReturnButtonDown);

			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_KeyboardJoystickAxis, OnUIKeyboardJoystickAxis);

			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, OnUIInteractButton);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_BackpackButton, OnUIBackpackButton);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_ReturnButton, OnUIReturnButton);

			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UI_MouseRightButtonClick, OnUIMouseRightButtonClick);
			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_MouseRightButtonClick, OnMouseRightButtonClick);

			TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_TouchEvent, OnTouch);
		}

		/// <summary>
		/// Clearing the cache makes the next property access search for the player again, for
		/// example after the scene's player is replaced.
		/// </summary>
		public void destroy()
		{
			m_PlayerMoveCommonController = null;
		}

		#region JoystickEvent
		/// <summary>
		/// Delays the joystick axis action.
		/// </summary>
		/// <param name="param">Parameter.</param>
		private void DelayJoystickAxisAction(TGameObjEvent param)
		{
			// Moves the second-stage selection only when every gate holds: the manager is active
			// and not frozen, the player is in interact state, and some item is selected
			// (currentSelectIndex of -1 means none, so nothing moves).
			var moveEvent = param as DelayJoystickAxisEvent;
			if (moveEvent != null)
			{
				if (currentSecondInteractObjectManager != null && 
				    currentSecondInteractObjectManager.isActive && 
				    !currentSecondInteractObjectManager.isFreeze && 
				    playerMoveCommonController != null && 
				    playerMoveCommonController.isInteractState &&
				    currentSecondInteractObjectManager.currentSelectIndex != -1)
				{
					currentSecondInteractObjectManager.PickInteractObject(moveEvent.horizontal, moveEvent.vertical);
				}
			}
		}

		/// <summary>
		/// Closes the bag on a keyboard axis only when the bag is open, no item is moving, the
		/// toggle item index equals int.MaxValue and no first-stage object is active; canOperateBag
		/// must also be true.
		/// </summary>
		private void OnUIKeyboardJoystickAxis(TGameObjEvent param)
		{
			var onUIJoystickAxis = param as UIKeyboardJoystickAxisEvent;
			if (onUIJoystickAxis == null)
				return;

			var uiBagManager = TUIManager.instance.uibagManager;
			
			if (uiBagManager.BagState == TBagOpenState.Open &&
			    !uiBagManager.IsItemMoving &&
			    uiBagManager.uiToggleItemManager.itemIndex == int.MaxValue &&
				CurrentFirstInterGameObject == null
			   )
			{
				Debug.Log("UIDelayJoystickAxisAction");
				if(uiBagManager.canOperateBag)
					uiBagManager.CloseBagAction();
			}
		}
		private void OnUIJoystickAxis(TGameObjEvent param)
		{
			if (TUIManager.instance.menuManager.menuEnabled)
				return;

			var uIJoystickAxisEvent = param as UIJoystickAxisEvent;
			if (uIJoystickAxisEvent == null)
				return;
		}

		/// <summary>
		/// Decides in a fixed order, stopping at the first match. Menu or bag lock ends it. An
		/// open, idle bag with no first-stage object is closed. If the bag joystick is not moving,
		/// the vertical axis picks a bag item. Otherwise it picks a second-stage bag target or,
		/// failing that, a first-stage bag side.
		/// </summary>
		private void UIDelayJoystickAxisAction(TGameObjEvent param)
		{
			if (TUIManager.instance.menuManager.menuEnabled)
				return;
			
			var uIDelayJoystickAxisEvent = param as UIDelayJoystickAxisEvent;
			if (uIDelayJoystickAxisEvent == null)
				return;
			
			if (TUIManager.instance.menuManager.menuEnabled)
			{
				Debug.Log("菜单禁用，不能操作");
				return;
			}
			
			if (!TUIManager.instance.uibagManager.canOperateBag)
			{
				Debug.Log("背包锁定，不能操作");
				return;
			}
			
			var uiBagManager = TUIManager.instance.uibagManager;
			
			if (uiBagManager.BagState == TBagOpenState.Open &&
			    !uiBagManager.IsItemMoving &&
			    uiBagManager.uiToggleItemManager.itemIndex == int.MaxValue &&
				CurrentFirstInterGameObject == null
			   )
			{
				Debug.Log("UIDelayJoystickAxisAction");
				if(uiBagManager.canOperateBag)
					uiBagManager.CloseBagAction();

				return;
			}
			
			if (!uiBagManager.isJoystickMoving)
			{
				uiBagManager.SelectItemByJoystick(uIDelayJoystickAxisEvent.vertical);
				return;
			}
			
			//bag interact
			if (currentSecondInteractObjectManager != null)
			{
				// PickBagInteractObject reports through isLeft which side was picked; the
				// selection update receives the opposite flag.
				bool isLeft;
				if (TUIManager.instance.uibagManager.isJoystickMoving && 
				    currentSecondInteractObjectManager.isActive && 
				    currentSecondInteractObjectManager.isBagInteractState && 
				    TUIManager.instance.uibagManager.BagState == TBagOpenState.Open && 
				    playerMoveCommonController != null && playerMoveCommonController.isInteractState &&
				    currentSecondInteractObjectManager.PickBagInteractObject(uIDelayJoystickAxisEvent.horizontal, uIDelayJoystickAxisEvent.vertical, out isLeft))
				{
					uiBagManager.UpdateCurrentSelectedInteractObject(currentSecondInteractObjectManager.GetSelectedInteractObject(), !isLeft);
				}
				// With a second-stage manager present, this return keeps the first-stage branch
				// below from ever running, whether or not the pick succeeded.
				return;
			}
			
			if (CurrentFirstInterGameObject != null && CurrentFirstInterGameObject != null)
			{
				// Assumes the first-stage object carries an InteractHintController; only Bag hints
				// react to the axis.
				var interactHintController = CurrentFirstInterGameObject.GetComponent<InteractHintController>();
				if (interactHintController.hintType == InteractHintType.Bag)
				{
					// The sign of horizontal picks the flag. For example, horizontal -0.6 passes
					// false, while 0 or 0.4 passes true.
					if (uIDelayJoystickAxisEvent.horizontal < 0)
					{
						uiBagManager.UpdateCurrentSelectedInteractObject(playerMoveCommonController.currentInteractObject, false);
					}
					else
					{
						uiBagManager.UpdateCurrentSelectedInteractObject(playerMoveCommonController.currentInteractObject, true);
					}
				}
				return;
			}
		}
		#endregion


		#region interact

		/// <summary>
		/// Confirms the current second-stage selection on the interact button, only for unfrozen
		/// objects that are neither X-button objects nor Bag hints. It shows the hint effect before
		/// sending the trigger.
		/// </summary>
		private void SecondInteractAction()
		{
			if (currentSecondInteractObjectManager == null)
				return;
			
			var selectInteractObject = currentSecondInteractObjectManager.GetSelectedInteractObject();
			if (selectInteractObject != null)
			{
				var interactHintController = selectInteractObject.GetComponent<InteractHintController>();
				if (interactHintController != null && !interactHintController.isJoystickX && interactHintController.hintType != InteractHintType.Bag && !interactHintController.isFreeze)
				{
					interactHintController.ShowEffect();
					SendStartInteractTrigger(selectInteractObject);
				}
			}
		}

		/// <summary>
		/// Counterpart for the reserve button: it only handles isJoystickX objects (non-Bag,
		/// unfrozen) and sends the trigger without showing an effect.
		/// </summary>
		private void SecondReserveAction()
		{
			if (currentSecondInteractObjectManager == null)
				return;
			
			var selectInteractObject = currentSecondInteractObjectManager.GetSelectedInteractObject();
			if (selectInteractObject != null)
			{
				var interactHintController = selectInteractObject.GetComponent<InteractHintController>();
				if (interactHintController != null && interactHintController.hintType != InteractHintType.Bag && interactHintController.isJoystickX && !interactHintController.isFreeze)
				{
					SendStartInteractTrigger(selectInteractObject);
				}
			}
		}

		/// <summary>
		/// Opens the bag only when it is closed, no item is moving and no open is already in
		/// progress.
		/// </summary>
		private void OpenBagAndToggleOn()
		{
			if (TUIManager.instance.uibagManager.BagState == TBagOpenState.Close && !TUIManager.instance.uibagManager.IsItemMoving && !m_InteractLock)
			{
				// The lock is raised before OpenBag so that presses during the opening are dropped
				// by the handlers; only the completion callback lowers it.
				m_InteractLock = true;
				TUIManager.instance.uibagManager.SetToggleOn();
				TUIManager.instance.uibagManager.OpenBag(() => {
					m_InteractLock = false;
				});
				// Runs right after OpenBag returns rather than waiting for the callback, so hints
				// switch to bag mode as the bag begins opening.
				ShowBagInteractObject();
			}
		}

		private System.Collections.IEnumerator SendStartInteractTriggerCoroutine(GameObject selectedInteractObject)
		{
			yield return null;
		}

		/// <summary>
		/// Forwards to the second-stage manager, which sends the trigger; it does nothing when
		/// either the object or the manager is null.
		/// </summary>
		private void SendStartInteractTrigger(GameObject selectedInteractObject)
		{
			if(selectedInteractObject != null && currentSecondInteractObjectManager != null)
				currentSecondInteractObjectManager.SendStartInteractTrigger(selectedInteractObject);

		}

		/// <summary>
		/// Only logs the first-stage object and the new state; no state is changed here.
		/// </summary>
		public void InteractStateChanged(bool interactState)
		{
			if (CurrentFirstInterGameObject != null)
				Debug.Log("CurrentFirstInterGameObject.name:" + CurrentFirstInterGameObject.name+":"+interactState);
		}
		#endregion
		#region Event Handler

		/// <summary>
		/// Ignored unless the active input controller is a joystick or keyboard.
		/// </summary>
		private void OnInteractStateChange(TGameObjEvent eventData)
		{
			if (!TInputManager.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick) &&
				!TInputManager.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
				return;

			// The direct cast throws InvalidCastException if a different event type arrives on
			// this channel.
			var stateEvent = (InteractStateEvent)eventData;
			var interactState = stateEvent.enableInteractState;
			// Only disabling clears the first-stage state; enabling leaves it for
			// FirstInteractAction to fill.
			if (!interactState)
			{
				CurrentFirstInterGameObject = null;
				CurrentActiveInteractType = InteractHintType.None;
			}
		}

		/// <summary>
		/// Board,books,etc.
		/// </summary>
		public void FirstInteractAction(GameObject interactGameObject, int triggerType)
		{
			// triggerType selects which objects start. Non-Bag hints start on 0 or 1, and Bag
			// hints only on 2, which also opens the bag. For example, a Bag hint with triggerType
			// 1 shows the effect and sets the type to Bag, but starts nothing and leaves
			// CurrentFirstInterGameObject as it was.
			Debug.Log("FirstInteractAction");
			var interactHintController = interactGameObject.GetComponent<InteractHintController>();
			if (interactHintController == null || interactHintController.isFreeze)
				return;
			
			// Effect and active type are applied before triggerType is checked, so they change
			// even when no interaction starts.
			interactHintController.ShowEffect();
			CurrentActiveInteractType = interactHintController.hintType;
			if (interactHintController.hintType != InteractHintType.Bag)
			{
				if (triggerType == 0 || triggerType == 1)
				{
					// Assumes an InteractObjectEx sits beside the hint controller.
					var interactObject = interactGameObject.GetComponent<InteractObjectEx>();
					interactObject.StartInteract();
					CurrentFirstInterGameObject = interactGameObject;
				}
			}
			else if (interactHintController.hintType == InteractHintType.Bag && triggerType == 2)
			{
				var interactObject = interactGameObject.GetComponent<InteractObjectEx>();
				interactObject.StartInteract();
				CurrentFirstInterGameObject = interactGameObject;

				// The bag opens only if the first-stage object's hint controller is present and
				// not frozen.
				if (CurrentFirstInterGameObject != null)
				{
					var controller = CurrentFirstInterGameObject.GetComponent<InteractHintController>();
					if (controller != null && !controller.isFreeze)
					{
						OpenBagAndToggleOn();
					}
				}
			}
		}

		/// <summary>
		/// Touches reach the bag manager with no menu or lock check.
		/// </summary>
		private void OnTouch(TGameObjEvent param)
		{
			var touchEvent = param as TouchEvent;
			if (touchEvent != null)
			{
				TUIManager.instance.uibagManager.TouchAction(touchEvent);
			}
		}

		/// <summary>
		/// The UI button handlers share one gate order: open menu, then interact lock, then the
		/// button-down flag, so releases are ignored.
		/// </summary>
		private void OnUIInteractButton(TGameObjEvent param)
		{
			if (TUIManager.instance.menuManager.menuEnabled)
				return;
			
			if(m_InteractLock)
				return;
			
			var uIInteractButtonEvent = param as UIInteractButtonEvent;
			if (uIInteractButtonEvent != null && uIInteractButtonEvent.isButtonDown)
			{
				UIInteractAction();
			}
		}

		private void OnUIReturnButton(TGameObjEvent objEvent)
		{
			if (TUIManager.instance.menuManager.menuEnabled)
				return;
			
			if(m_InteractLock)
				return;
			
			var uIReturnButtonEvent = objEvent as UIReturnButtonEvent;
			if (uIReturnButtonEvent != null && uIReturnButtonEvent.isButtonDown)
			{
				UIReturnAction();
			}
		}

		private void OnUIBackpackButton(TGameObjEvent objEvent)
		{
			if (TUIManager.instance.menuManager.menuEnabled)
				return;
			
			if(m_InteractLock)
				return;
			
			var uIBackpackButtonEvent = objEvent as UIBackpackButtonEvent;
			if (uIBackpackButtonEvent != null && uIBackpackButtonEvent.isButtonDown)
			{
				UIBackpackAction();
			}
		}

		/// <summary>
		/// The gameplay button handlers check only the interact lock, not the menu.
		/// </summary>
		private void OnInteractButtonDown(TGameObjEvent objEvent)
		{
			if(m_InteractLock)
				return;
			
			var event2 = objEvent as InteractButtonDownEvent;
			if (event2 != null)
			{
				InteractAction();
			}
		}

		private void OnReserveButtonDown(TGameObjEvent objEvent)
		{
			if(m_InteractLock)
				return;
			
			var event2 = objEvent as ReserveButtonEvent;
			if (event2 != null)
			{
				ReserveAction();
			}
		}

		private void OnReturnButtonDown(TGameObjEvent objEvent)
		{
			if(m_InteractLock)
				return;
			
			var event2 = objEvent as ReturnButtonDownEvent;
			if (event2 != null)
			{
				ReturnAction();
			}
		}

		private void OnBackpackButtonDown(TGameObjEvent objEvent)
		{
			if(m_InteractLock)
				return;
			
			var event2 = objEvent as BackpackButtonEvent;
			if (event2 != null)
			{
				BackpackAction();
			}
		}

		/// <summary>
		/// A right click acts as return: the UI variant goes to UIReturnAction and the world
		/// variant to ReturnAction.
		/// </summary>
		private void OnUIMouseRightButtonClick(TGameObjEvent objEvent)
		{
			if(m_InteractLock)
				return;
			
			var mouseRightButtonClickEvent = objEvent as UIMouseRightButtonClickEvent;
			if (mouseRightButtonClickEvent != null)
			{
				UIReturnAction();
			}
		}

		private void OnMouseRightButtonClick(TGameObjEvent objEvent)
		{
			if(m_InteractLock)
				return;
			
			var mouseRightButtonClickEvent = objEvent as MouseRightButtonClickEvent;
			if (mouseRightButtonClickEvent != null)
			{
				ReturnAction();
			}
		}
		#endregion

		/// <summary>
		/// Exits the current interaction when the player is in interact state, the back button is
		/// active, an interact object exists and the bag joystick is idle; it dereferences the
		/// player controller without a null check.
		/// </summary>
		private void ExitInteract()
		{
			if (playerMoveCommonController.isInteractState && playerMoveCommonController.isInteractState &&
			    TUIManager.GetInstance().uibackManager.activeBackButton &&
			    playerMoveCommonController.currentInteractObject != null &&
			    !TUIManager.instance.uibagManager.isJoystickMoving)
			{
				var interactObject = playerMoveCommonController.currentInteractObject.GetComponent<InteractObjectEx>();
				// The type is read before the reset below so that the Bag branch still sees Bag
				// after CurrentActiveInteractType becomes None.
				var activeInteractType = CurrentActiveInteractType;
				if (interactObject != null)
				{
					TUIManager.GetInstance().uibackManager.BackCallback();
					CurrentFirstInterGameObject = null;
					CurrentActiveInteractType = InteractHintType.None;
				}
				
				// Leaving a bag interaction hides hints and closes the bag; any other exit shakes
				// the bag button with false.
				if (activeInteractType == InteractHintType.Bag)
				{
					HideHints();
					TUIManager.instance.uibagManager.CloseBagAction();
				}
				else
				{
					//第一点击不满足条件,震动背包按钮
					TUIManager.instance.uibagManager.ShakeBag(false);
				}
			}
		}

		/// <summary>
		/// With a second-stage manager it hides every object, then shows only the bag targets.
		/// Otherwise it turns on the first-stage object's TUICommonHintController, but only when
		/// the active type is Bag.
		/// </summary>
		public void ShowBagInteractObject()
		{
			if (currentSecondInteractObjectManager != null)
			{
				currentSecondInteractObjectManager.Hide();
				currentSecondInteractObjectManager.ShowBagInteractObject();
			}
			else
			if(CurrentFirstInterGameObject != null && CurrentActiveInteractType == InteractHintType.Bag)
			{
				var hintController = CurrentFirstInterGameObject.GetComponent<TUICommonHintController>();
				if(hintController != null)
					hintController.showHint = true;
			}
		}
		
		public void ShowInteractObject()
		{
			if (currentSecondInteractObjectManager != null)
				currentSecondInteractObjectManager.Show();
		}

		/// <summary>
		/// Mirror of ShowBagInteractObject: hides all second-stage objects, or switches off the
		/// first-stage Bag hint.
		/// </summary>
		public void HideHints()
		{
			if (currentSecondInteractObjectManager != null)
				currentSecondInteractObjectManager.Hide();
			else
			if(CurrentFirstInterGameObject != null && CurrentActiveInteractType == InteractHintType.Bag)
			{
				var hintController = CurrentFirstInterGameObject.GetComponent<TUICommonHintController>();
				if(hintController != null)
					hintController.showHint = false;
			}
		}

		/// <summary>
		/// Returns the second-stage selection if a manager exists. Otherwise it returns the
		/// player's current interact object, but only when a first-stage object is set; in all
		/// other cases it returns null.
		/// </summary>
		public GameObject GetSelectedInteractObject()
		{
			GameObject obj = null;
			if (currentSecondInteractObjectManager == null)
			{
				if (CurrentFirstInterGameObject != null)
				{
					obj = playerMoveCommonController.currentInteractObject;
				}
			}
			else
			{
				obj = currentSecondInteractObjectManager.GetSelectedInteractObject();
			}
			return obj;
		}
		
		/// <summary>
		/// First stage: exits only when the player's current object has a Bag hint and the same
		/// back-button and joystick conditions as ExitInteract hold. Second stage: leaves bag
		/// interact state and shows all objects again.
		/// </summary>
		public void ExitInteractForBag()
		{
			if (currentSecondInteractObjectManager == null)
			{
				if (playerMoveCommonController != null && playerMoveCommonController.currentInteractObject != null && playerMoveCommonController.isInteractState)
				{
					var interactHintController = playerMoveCommonController.currentInteractObject.GetComponent<InteractHintController>();
					if (playerMoveCommonController.isInteractState && TUIManager.GetInstance().uibackManager.activeBackButton &&
					    playerMoveCommonController.currentInteractObject != null &&
					    !TUIManager.instance.uibagManager.isJoystickMoving &&
					    interactHintController != null && interactHintController.hintType == InteractHintType.Bag)
					{
						var interactObject = playerMoveCommonController.currentInteractObject.GetComponent<InteractObjectEx>();
						if (interactObject != null)
						{
							TUIManager.GetInstance().uibackManager.BackCallback();
							CurrentFirstInterGameObject = null;
							CurrentActiveInteractType = InteractHintType.None;
						}
					}
				}
			}
			else
			{
				currentSecondInteractObjectManager.isBagInteractState = false;
				currentSecondInteractObjectManager.Show();
			}
		}
		#region UIEvent

		/// <summary>
		/// The UI backpack button can only close an open bag that has no item moving; it never
		/// opens one.
		/// </summary>
		public void UIBackpackAction()
		{
			if (!TUIManager.instance.uibagManager.canOperateBag)
			{
				Debug.Log("背包锁定，不能操作");
				return;
			}

			if (TUIManager.instance.uibagManager.BagState == TBagOpenState.Open && !TUIManager.instance.uibagManager.IsItemMoving)
			{
				TUIManager.instance.uibagManager.CloseBagAction();
			}
		}

		public void UIInteractAction()
		{
			if (!TUIManager.instance.uibagManager.canOperateBag)
			{
				Debug.Log("背包锁定，不能操作");
				return;
			}

			if (TUIManager.instance.uibagManager.IsItemMoving)
				return;

			// Delegates to the bag manager's own SecondInteractAction, not to the private method
			// of the same name in this class.
			TUIManager.instance.uibagManager.SecondInteractAction();
		}

		public void UIReturnAction()
		{
			if (!TUIManager.instance.uibagManager.canOperateBag)
			{
				Debug.Log("背包锁定，不能操作");
				return;
			}

			// While an item is dragged with the mouse, return is refused so the bag is not left
			// mid-move.
			if (TUIManager.instance.uibagManager.uiToggleItemManager.mouseMoving)
			{
				Debug.Log("Item 移动中，不能退出背包");
				return;
			}

			//一阶段二阶段逻辑分开
			if (currentSecondInteractObjectManager == null)
			{
				if(!TUIManager.instance.uibackManager.isActive)
					TUIManager.instance.uibagManager.CloseBagAction();	
				else
				if (TUIManager.instance.uibagManager.BagState == TBagOpenState.Open)
					TUIManager.instance.uibagManager.SecondReturnAction();
				
			}
			else
			{
				if(TUIManager.instance.uibagManager.BagState == TBagOpenState.Open)
					TUIManager.instance.uibagManager.SecondReturnAction();
			}
		}
		#endregion

		/// <summary>
		/// Does nothing unless the back UI is active; it then exits only when the current manager
		/// or first-stage object is not frozen.
		/// </summary>
		public void ReturnAction()
		{
			if(!TUIManager.instance.uibackManager.isActive)
				return;
			
			if (currentSecondInteractObjectManager != null)
			{
				if (currentSecondInteractObjectManager.isActive && !currentSecondInteractObjectManager.isFreeze)
				{
					ExitInteract();
				}
			}
			else
			if (CurrentFirstInterGameObject != null)
			{
				var controller = CurrentFirstInterGameObject.GetComponent<InteractHintController>();
				if (controller != null && !controller.isFreeze)
				{
					ExitInteract();
				}
			}
		}

        /// <summary>
        /// Skipped entirely in UI operate mode. The player controller acts first, then an active,
        /// unfrozen second-stage manager confirms its selection.
        /// </summary>
        public void InteractAction()
        {
            if (TInputManager.instance.uiOperateMode)
                return;

            if (playerMoveCommonController != null)
			{
				playerMoveCommonController.InteractAction();
			}
			
			if (currentSecondInteractObjectManager != null)
			{
				if (currentSecondInteractObjectManager.isActive && !currentSecondInteractObjectManager.isFreeze)
				{
					SecondInteractAction();
				}
			}
		}

		/// <summary>
		/// Same order as InteractAction but with no UI operate mode check; the second stage only
		/// handles X-button objects.
		/// </summary>
		public void ReserveAction()
		{
			if (playerMoveCommonController != null)
			{
				playerMoveCommonController.ReserveAction();
			}
			
			if (currentSecondInteractObjectManager != null)
			{
				if (currentSecondInteractObjectManager.isActive && !currentSecondInteractObjectManager.isFreeze)
				{
					SecondReserveAction();
				}
			}
		}

		/// <summary>
		/// Returns early if the bag manager is missing or locked. An inactive or frozen
		/// second-stage manager also returns before the bag opens. A frozen Bag selection has its
		/// trigger sent before opening, and Exchange hints only log.
		/// </summary>
		public void BackpackAction()
		{
			if (TUIManager.instance.uibagManager == null || !TUIManager.instance.uibagManager.canOperateBag)
			{
				return;
			}
			
			if (playerMoveCommonController != null)
			{
				playerMoveCommonController.BackpackAction();
			}
			
			if (currentSecondInteractObjectManager != null)
			{
				if (!currentSecondInteractObjectManager.isActive || currentSecondInteractObjectManager.isFreeze)
					return;
				
				var selectInteractObject = currentSecondInteractObjectManager.GetSelectedInteractObject();
				if (selectInteractObject != null)
				{
					var interactHintController = selectInteractObject.GetComponent<InteractHintController>();
					if (interactHintController != null)
					{
						if (interactHintController.hintType == InteractHintType.Bag ||
						    interactHintController.hintType == InteractHintType.Exchange)
						{
							Debug.Log("OnBackpackAction");
							if (interactHintController.hintType == InteractHintType.Bag && interactHintController.isFreeze)
							{
								SendStartInteractTrigger(selectInteractObject);
							}
						}
					}
				}
				// Opening still does nothing if the bag is not closed, an item is moving or the
				// interact lock is already set.
				OpenBagAndToggleOn();
			}
			else
			{
				OpenBagAndToggleOn();
			}
		}
	}
}
