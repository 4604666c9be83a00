/*
 * Turns raw Unity input into events sent through TEventManager, and keeps track of which one input
 * scheme (mouse, joystick, touch or keyboard) is active. Each Update first updates a real-time
 * frame delta and polls for joystick connection changes. It then waits out a start-up block of
 * frames, stops if input is switched off or the window lacks focus, and otherwise hands off to
 * StickHandle in joystick mode or to the keyboard, mouse and touch handlers in the other modes.
 * uiOperateMode decides whether handlers send the UI event set or the game event set. The
 * serialized origin* values are applied through the property setters in Start and, one frame end
 * later, in FirstUpdate.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Scripts.Game.Common.GameLogic;


namespace Assets.Scripts.Common
{
	public class TInputManager : TPrefabSingleton<TInputManager>
	{
		/// <summary>
		/// The numeric value is used as a bit index into m_InputCtrlFlag, so Mouse is bit 0 (1),
		/// Joystick bit 1 (2), Touch bit 2 (4) and Keyboard bit 3 (8).
		/// </summary>
		public enum InputType
		{
			None = -1,
			Mouse = 0,
			Joystick = 1,
			Touch = 2,
			Keyboard = 3,
		}

		/// <summary>
		/// Holds exactly one scheme bit, because every Enable*Controller method overwrites it
		/// rather than OR-ing. It starts as the Mouse bit, so Mouse is the active scheme before
		/// FirstUpdate runs.
		/// </summary>
		int m_InputCtrlFlag = 1 << (int)InputType.Mouse;

		bool m_EnableInputController = true;     //输入控制开关，如果关闭，则不响应输入事件

		/// <summary>
		/// Joystick返回的值是一帧后才恢复的为0，长按时将每隔一定时间，发一次轴向事件，达到无级变速
		/// </summary>
		public float m_JoystickAxisDelay = 0.25f;
		/// <summary>
		/// Real seconds since the last delayed axis event. It keeps growing while the stick is
		/// idle, so the first push after a pause sends a delayed event at once.
		/// </summary>
		float m_LastTotalJosystickAxisDelay = 0f;

		/// <summary>
		/// 键盘按钮连续响应时间
		/// </summary>
		float m_KeyDelay = 0.1f;
		/// <summary>
		/// Real-time accumulators for button throttling in StickHandle. The down timer is shared by
		/// every button, so a second press within m_KeyDelay of any throttled press is dropped.
		/// </summary>
		float m_LastTotalKeyDownDelay = 0f;
		float m_LastTotalKeyUpDelay = 0f;

		public InputType inputType
		{
			get { return m_inputType; }
			// Only the four concrete schemes switch the controller. Any other value logs an error
			// and leaves m_inputType and the flag unchanged.
			set
			{
				switch (value)
				{
					case InputType.Mouse:
						m_inputType = value;
						EnableMouseController();
						break;
					case InputType.Joystick:
						m_inputType = value;
						EnableJoystickController();
						break;
					case InputType.Touch:
						m_inputType = value;
						EnableTouchController();
						break;
					case InputType.Keyboard:
						m_inputType = value;
						EnableKeyboardController();
						break;
					default:
						Debug.LogError("inputType 不正确");
						break;
				}

				// Runs for every value, including one rejected above, so the serialized origin
				// value always mirrors the last request.
				originInputType = value;
			}
		}
        /// <summary>
        /// Measured from realtimeSinceStartup, so it ignores Time.timeScale. StickHandle uses it so
        /// throttling keeps working while the game is paused or slowed.
        /// </summary>
        private float deltaRealTime = 0; // 真实的 帧间 时间
		private float lastFrameRealtime = 0; // 帧开始时的 真实时间
		private float disableFrameCount = 0;

		public bool uiOperateMode
		{
			get
			{
				return m_UiOperateMode;
			}
			// Setting the same value is a no-op, so listeners only ever hear real mode changes.
			set
			{
				if (m_UiOperateMode == value)
				{
					return;
				}

				originUIOperateMode = value;
				m_UiOperateMode = value;

				m_UiOperateModeChangedEvent.value = value;
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UiOperateModeChangedEvent);
			}
		}

		public bool enableInputController
		{
			get
			{
				return m_EnableInputController;
			}
			// The changed-event is sent before m_EnableInputController is assigned, so a listener
			// that reads enableInputController during the send still sees the old value.
			set
			{
				if (m_EnableInputController == value)
				{
					return;
				}

				originEnableInputController = value;

				m_EnableInputControllerChangedEvent.value = value;
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EnableInputControllerChangedEvent);

				
				m_EnableInputController = value;
				
			}
		}

		/// <summary>
		/// 屏蔽游戏输入维度定义，默认为0到1，轴向返回分量填充枚举值
		/// </summary>
		[Range(0, 1)]
		public float joyStickDeadZone = 0.1f;

		[Range(0, 1)]
		public float buttonShiftValue = 0.5f;

		/// <summary>
		/// 射线距离限制,这里要显式修改TPicker的pickDistance
		/// </summary>
		public float maxRaycastDistance = 30.0f;

        /// <summary>
        /// 切回游戏时屏蔽的帧数
        /// </summary>
        public int disableInputFrames = 10;
        /// <summary>
        /// When true, Update counts frames and handles no input, and GetAxisValue returns false.
        /// Awake and OnEnable set it again, so the block restarts each time the component is
        /// enabled.
        /// </summary>
        private bool disableInputPeriod = true;

		bool m_UiOperateMode;

		/// <summary>
		/// -1 has every bit set, meaning all layers; Awake then clears the two layers that must not
		/// receive clicks.
		/// </summary>
		int _raycastLayerMask = -1 ;

		public int raycastLayerMask
		{
			get {
				return _raycastLayerMask;
			}
		}

		void Awake()
		{
			// 过滤比如collider等不可操作的层，以屏蔽由有被遮挡的3D模型时，屏蔽对所有模型的触摸问题
			_raycastLayerMask &= ~((1 << LayerMask.NameToLayer("Ignore Raycast")) | (1 << LayerMask.NameToLayer("CharCollider")));

			disableFrameCount = 0;
			disableInputPeriod = true;

		}

		// Use this for initialization
		void Start()
		{
			// Going through the setters rather than the fields means the change events fire for
			// whatever the serialized origin values differ from the defaults.
			lastFrameRealtime = Time.realtimeSinceStartup;
            deltaRealTime = 0;
			enableInputController = originEnableInputController;
			uiOperateMode = originUIOperateMode;
			StartCoroutine(FirstUpdate());
		}

		private bool _checkInitialized = false;
		public bool checkInitialized { get { return _checkInitialized; } }

		/// <summary>
		/// The scheme is applied only at the end of the first frame, after other objects' Start
		/// methods have run. checkInitialized tells callers when that has happened.
		/// </summary>
		private IEnumerator FirstUpdate()
		{
			yield return new WaitForEndOfFrame();
			inputType = originInputType;
			_checkInitialized = true;
		}

		IEnumerator DelayEnableInputFocus(int delayFrmCnt)
		{
			// Counts down only while focus is kept. If focus is lost in the meantime the loop ends
			// early and the check below leaves input off. For example, DelayEnableInputFocus(5)
			// turns input back on after five frames of uninterrupted focus.
			while (hasFocus && delayFrmCnt > 0)
			{
				delayFrmCnt--;
				yield return null;
			}
			if (hasFocus)
			{
				inputFocusState = true;
			}
		}

		private bool inputFocusState = true;
		private bool hasFocus = true;
		/// <summary>
		/// Losing focus cuts input at once. Regaining it re-enables input only after a short frame
		/// delay, so the click or key that brought the window back is not handled as game input.
		/// </summary>
		void OnApplicationFocus(bool bFocus)
		{
			if (!bFocus)
			{
				hasFocus = false;
				inputFocusState = false;
			}
			else
			{
				hasFocus = true;
				StartCoroutine(DelayEnableInputFocus(5));
			}
		}

		/// <summary>
		/// Resets the timing base so the first delta after re-enabling does not include the time
		/// spent disabled, and restarts the start-up block.
		/// </summary>
		void OnEnable()
		{
			lastFrameRealtime = Time.realtimeSinceStartup;
			deltaRealTime = 0;
			disableFrameCount = 0;
			disableInputPeriod = true;
		}

		private float checkJoystickConnectedTimer = 0;
		private bool _checkJoystickConnected = false;

		public bool checkJoystickConnected { get { return _checkJoystickConnected; } }

		/// <summary>
		/// Slots for disconnected devices can report empty names, so a controller counts as
		/// connected only if at least one name is non-empty.
		/// </summary>
		public bool detectJoystickConnected()
		{
			string[] pJoystickNames = Input.GetJoystickNames();
			for (int i = 0; i < pJoystickNames.Length; i++)
			{
				if (!string.IsNullOrEmpty(pJoystickNames[i]))
				{
					return true;
				}
			}
			return false;
		}

		public float checkJoystickConnectedInterval = 1f;

		// Update is called once per frame
		void Update()
		{
            // This delta feeds StickHandle's throttling timers.
            deltaRealTime = Time.realtimeSinceStartup - lastFrameRealtime;
			lastFrameRealtime = Time.realtimeSinceStartup;

			// Polling runs even during the start-up block and while input is off, so connection
			// state stays current. An event is sent only when the result changes; with the 1 s
			// default the check runs about once per second.
			checkJoystickConnectedTimer += Time.unscaledDeltaTime;

			if(checkJoystickConnectedTimer >= checkJoystickConnectedInterval)
			{
				bool bJoystickConnect = detectJoystickConnected();
				if (bJoystickConnect != _checkJoystickConnected)
				{
					_checkJoystickConnected = bJoystickConnect;
                    m_EvJoystickConnected.joystickConnected = bJoystickConnect;
					TMonoSingleton<TEventManager>.instance.SendEvent(m_EvJoystickConnected);
                }

				checkJoystickConnectedTimer = 0;
			}

			
            // With disableInputFrames = 10, Updates 1 to 9 return while counting, Update 10 clears
            // the flag and still returns, and input is first handled on Update 11.
            if (disableInputPeriod)
            {
                disableFrameCount++;
				if ( disableFrameCount >= disableInputFrames )
				{
					disableInputPeriod = false;
				}
				return;
            }
			// Both the master switch and window focus gate every handler below.
			if (false == m_EnableInputController || false == inputFocusState)
			{
				//输入失效或者游戏窗口失去焦点
				return;
			}
			else
			{

				// Joystick mode goes only to StickHandle. Keyboard, mouse and touch modes all run
				// the three handlers below, and each handler filters for its own needs.
				if (CheckInputControllerType(InputType.Joystick))
				{
					StickHandle();
				}
				else if (CheckInputControllerType(InputType.Keyboard) || CheckInputControllerType(InputType.Mouse) || CheckInputControllerType(InputType.Touch))
				{
					// The order matters for the shared event state: KeyboardHandle may fill the UI
					// keyboard axis event before MouseHandle raycasts. TouchHandle runs in all
					// three modes.
					KeyboardHandle();
					MouseHandle();
					TouchHandle();
				}
				
			}
		}

		/// <summary>
		/// If the flag already holds the Mouse bit this returns before changing the cursor. The
		/// initial Mouse state therefore sends no event and does not touch Cursor.visible.
		/// </summary>
		void EnableMouseController()
		{
			int new_flag = 1 << (int)InputType.Mouse;

			if (m_InputCtrlFlag == new_flag)
			{
				return;
			}

			m_InputCtrlFlag = new_flag;

            m_EvInputControllerChanged.inputCtrlFlag = new_flag;
			TMonoSingleton<TEventManager>.instance.SendEvent(m_EvInputControllerChanged);

			Cursor.visible = true;
		}

		void EnableTouchController()
		{
			int new_flag = 1 << (int)InputType.Touch;

			if (m_InputCtrlFlag == new_flag)
			{
				return;
			}

			m_InputCtrlFlag = new_flag;

            m_EvInputControllerChanged.inputCtrlFlag = new_flag;
			TMonoSingleton<TEventManager>.instance.SendEvent(m_EvInputControllerChanged);
        }

		/// <summary>
		/// Unlike the other Enable methods, the cursor is hidden even when joystick mode was
		/// already active; only the event is skipped when nothing changed.
		/// </summary>
		void EnableJoystickController()
		{
			if (m_InputCtrlFlag != 1 << (int)InputType.Joystick)
			{
                m_InputCtrlFlag = 1 << (int)InputType.Joystick;

                m_EvInputControllerChanged.inputCtrlFlag = m_InputCtrlFlag;
                TMonoSingleton<TEventManager>.instance.SendEvent(m_EvInputControllerChanged);
            }

			Cursor.visible = false;   //editor 中此项不起作用，也不意味着玩家在看游戏的过程当中  连接了游戏手柄就可以关闭掉鼠标的指针  ，Cusror的默认是开的

        }

		void EnableKeyboardController()
		{
			int new_flag = 1 << (int)InputType.Keyboard;

			if (m_InputCtrlFlag == new_flag)
			{
				return;
			}

			m_InputCtrlFlag = new_flag;

            m_EvInputControllerChanged.inputCtrlFlag = new_flag;
			TMonoSingleton<TEventManager>.instance.SendEvent(m_EvInputControllerChanged);
            
			Cursor.visible = true;
        }

		/// <summary>
		/// 尝试获取第一个touch
		/// </summary>
		/// <returns></returns>
		public bool TryGetFirstTouch(out Touch atouch)
		{
			// Touches are delegated only in Mouse and Touch modes. In other modes a default Touch
			// is returned with false.
			if (CheckInputControllerType(InputType.Mouse) ||
				CheckInputControllerType(InputType.Touch))
			{
				bool bRet = TMonoSingleton<TCrossPlatformInput>.instance.TryGetFirstTouch(out atouch);
				return bRet;
			}
			else
			{
				atouch = new Touch();
				return false;
			}
		}

		/// <summary>
		/// 转换为单位的水平垂直轴向矢量
		/// </summary>
		/// <param name="h"></param>
		/// <param name="v"></param>
		/// <returns></returns>
		public bool GetAxisValue(out float h, out float v, bool checkPauseState = true)
		{
			// Both outputs are zeroed before any early return. Callers that pass event fields as
			// out arguments therefore leave those fields at 0 when no input is reported.
			h = v = 0;
            if (!gameObject.activeSelf)
            {
                return false;
            }
			if (disableInputPeriod)
			{
				return false;
			}

			if (false == enableInputController || false == inputFocusState)
			{
				//输入失效或者游戏窗口失去焦点
				return false;
			}
			// Callers pass false to keep reading the axes while the app is paused, as UI
			// navigation in StickHandle does.
			if (checkPauseState)
			{
				if (AppPauseUtil.CheckPauseState())
				{
					return false;
				}
			}

			if (CheckInputControllerType(InputType.Joystick))
			{
				h = Input.GetAxis("JHorizontal");
				// The dead zone applies to each axis separately. For example, h = 0.05 becomes 0
				// when joyStickDeadZone is 0.1, while v = 0.4 is kept.
				if (Mathf.Abs(h) < joyStickDeadZone)
				{
					h = 0;
				}

				// The vertical axis is negated, so callers receive the opposite sign of the raw
				// "JVertical" input.
				v = Input.GetAxis("JVertical") * -1;
				if (Mathf.Abs(v) < joyStickDeadZone)
				{
					v = 0;
				}
                // Returns true only if at least one axis survived the dead zone. For example,
                // (0.05, 0.05) becomes (0, 0) and reports false.
                if(Mathf.Abs(v) < 0.001f && Mathf.Abs(h) < 0.001f)
                {
                    return false;
                }
				return true;
			}
			else if (CheckInputControllerType(InputType.Keyboard))
			{
				h = Input.GetAxis("Horizontal");
				if (Mathf.Abs(h) < joyStickDeadZone)
				{
					h = 0;
				}

				v = Input.GetAxis("Vertical") * -1;
				if (Mathf.Abs(v) < joyStickDeadZone)
				{
					v = 0;
				}

				if(Mathf.Abs(v) < 0.001f && Mathf.Abs(h) < 0.001f)
				{
					return false;
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Tests the type's bit against the single stored bit. For example, with the Joystick flag
		/// (2), asking for Joystick gives 2 &amp; 2 = 2, true, and asking for Mouse gives 2 &amp; 1
		/// = 0, false.
		/// </summary>
		public bool CheckInputControllerType(InputType type)
		{
			return (m_InputCtrlFlag & (1 << (int)type)) != 0 ;
		}

		/// <summary>
		/// 处理键盘与鼠标右键的输入事件
		/// </summary>
		void KeyboardHandle()
		{
			// In UI mode the else-if chain sends at most one event per frame, in priority order:
			// right click, then Escape down, then Escape up, then keyboard axis. Axis movement is
			// therefore skipped on a frame with a right click or an Escape change.
			if (uiOperateMode)
			{
				//UI控制
				if (Input.GetMouseButtonDown(1))
				{
					m_UIEvMouseRightButtonClick.mousePosition = Input.mousePosition;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIEvMouseRightButtonClick);
				}

				else
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					m_UIEscapeButtonEvent.isButtonDown = true;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIEscapeButtonEvent);
				}
				else
				if (Input.GetKeyUp(KeyCode.Escape))
				{
					m_UIEscapeButtonEvent.isButtonDown = false;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIEscapeButtonEvent);
				}
				else
				if (GetAxisValue(out m_UIKeyboardJoystickAxisEvent.horizontal, out m_UIKeyboardJoystickAxisEvent.vertical))
				{
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIKeyboardJoystickAxisEvent);
				}
			}
			else
			{
				//游戏控制
				if (Input.GetMouseButtonDown(1))
				{
					// In game mode only right click and Escape down are turned into events here.
					m_EvMouseRightButtonClick.mousePosition = Input.mousePosition;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvMouseRightButtonClick);
				}
				else
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EscapeButtonDownEvent);
				}
            }
        }

		/// <summary>
		/// 鼠标模式：左键点击射线检测，发送点击地面、交互物体、影子门、影子墙与光标事件
		/// </summary>
		void MouseHandle()
		{
			// Clicks that land on an EventSystem UI element are ignored, so UI buttons do not also
			// trigger world clicks. Only a left-button press in Mouse mode gets past this check.
			if (!CheckInputControllerType(InputType.Mouse) || !Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
			{
				return;
			}
			RaycastHit hit;
			// The ray starts at Camera.main and is limited by maxRaycastDistance and
			// raycastLayerMask. A miss sends nothing.
			if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, maxRaycastDistance, raycastLayerMask))
			{
				return;
			}
			GameObject hitObj = hit.collider.gameObject;
			m_EvMouseLeftButtonClick.hitGameObject = hitObj;
			TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvMouseLeftButtonClick);
			// The generic left-click event goes out in both modes. Only game mode goes on to
			// classify what was hit.
			if (uiOperateMode)
			{
				return;
			}
			// Classification stops at the first match: InteractObject tag, then ShadowTransGate
			// tag, then ButtonController tag, then a ShadowWallClickBoard component. Anything else
			// counts as ground, with the hit point as the position.
			if (hitObj.CompareTag("InteractObject"))
			{
				m_EvInteractObjClick.interactObject = hitObj;
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvInteractObjClick);
			}
			else if (hitObj.CompareTag("ShadowTransGate"))
			{
				m_EvShadowTransGateClick.shadowTransGate = hitObj;
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvShadowTransGateClick);
			}
			else if (hitObj.CompareTag("ButtonController"))
			{
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvButtonClick);
			}
			else if (hitObj.GetComponent<ShadowWallClickBoard>() != null)
			{
				m_EvShadowWallClick.shadowWallObject = hitObj;
				m_EvShadowWallClick.sourcePosition = hit.point;
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvShadowWallClick);
			}
			else
			{
				// The event objects are single reused instances whose fields are overwritten
				// before each send.
				m_EvGroundClick.sourcePosition = hit.point;
				TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvGroundClick);
			}
		}

        void TouchHandle()
        {
            // The touch list is copied into the event only when at least one touch exists, so no
            // event is sent on touch-free frames.
            if (TMonoSingleton<TCrossPlatformInput>.instance.touchCount > 0)
            {
                m_TouchEvent.touches = TMonoSingleton<TCrossPlatformInput>.instance.GetTouches();
                TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_TouchEvent);
            }
        }

        void StickHandle()
		{
			// All three timers advance by real time before any check. A timer that is not reset
			// keeps growing, so it is already past its threshold when the next press arrives.
			m_LastTotalJosystickAxisDelay += deltaRealTime;
			m_LastTotalKeyUpDelay += deltaRealTime;
			m_LastTotalKeyDownDelay += deltaRealTime;


			if (uiOperateMode)
			{
				//UI控制

				if (GetAxisValue(out m_UIJoystickAxisEvent.horizontal, out m_UIJoystickAxisEvent.vertical, false))
				{
					// The axis event is sent every frame while the stick is held. The delayed copy
					// is sent at most once per m_JoystickAxisDelay. For example, at 60 fps with a
					// 0.25 s delay it follows about every 15 to 16 frames, which gives repeated
					// steps for a long press.
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIJoystickAxisEvent);

					//长按支持
					if (m_LastTotalJosystickAxisDelay > m_JoystickAxisDelay)
					{
						m_LastTotalJosystickAxisDelay = 0;
						m_UIDelayJoystickAxisEvent.horizontal = m_UIJoystickAxisEvent.horizontal;
						m_UIDelayJoystickAxisEvent.vertical = m_UIJoystickAxisEvent.vertical;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIDelayJoystickAxisEvent);
					}
				}

				// The else-if chain handles one button per frame. Every throttled press resets the
				// shared down timer, so, for example, Backpack pressed 0.05 s after Interact is
				// dropped when m_KeyDelay is 0.1.
				if (Input.GetButtonDown("Interact"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						m_UIInteractButtonEvent.isButtonDown = true;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIInteractButtonEvent);
					}
				}
				else if (Input.GetButtonUp("Interact"))
				{
					// Only the Interact release is throttled, and it uses its own up timer. The
					// other releases below are sent without a time check.
					if (m_LastTotalKeyUpDelay > m_KeyDelay)
					{
						m_LastTotalKeyUpDelay = 0;
						m_UIInteractButtonEvent.isButtonDown = false;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIInteractButtonEvent);
					}
				}
				else if (Input.GetButtonDown("Return"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						m_UIReturnButtonEvent.isButtonDown = true;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIReturnButtonEvent);
					}
				}
				else if (Input.GetButtonUp("Return"))
				{
					m_UIReturnButtonEvent.isButtonDown = false;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIReturnButtonEvent);
				}
				else if (Input.GetButtonDown("Backpack"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						m_UIBackpackButtonEvent.isButtonDown = true;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIBackpackButtonEvent);
					}
				}
				else if (Input.GetButtonUp("Backpack"))
				{
					m_UIBackpackButtonEvent.isButtonDown = false;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIBackpackButtonEvent);
				}
				else if (Input.GetButtonDown("Reserve"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						m_UIReserveButtonEvent.isButtonDown = true;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIReserveButtonEvent);
					}
				}
				else if (Input.GetButtonUp("Reserve"))
				{
					m_UIReserveButtonEvent.isButtonDown = false;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIReserveButtonEvent);
				}
				else if (Input.GetButtonDown("Start"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						m_UIStartButtonEvent.isButtonDown = true;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIStartButtonEvent);
					}
				}
				else if (Input.GetButtonUp("Start"))
				{
					m_UIStartButtonEvent.isButtonDown = false;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIStartButtonEvent);
				}
				else
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						m_UIEscapeButtonEvent.isButtonDown = true;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIEscapeButtonEvent);
					}
				}
				else
				if (Input.GetKeyUp(KeyCode.Escape))
				{
					m_UIEscapeButtonEvent.isButtonDown = false;
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_UIEscapeButtonEvent);
				}
			}
			else
			{
				// Game mode reads the axes with the pause check on, so nothing moves while paused.
				// It sends press events only, with no release events.
				if (GetAxisValue(out m_JoystickAxisEvent.horizontal, out m_JoystickAxisEvent.vertical))
				{
					TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_JoystickAxisEvent);

					//长按支持
					if (m_LastTotalJosystickAxisDelay > m_JoystickAxisDelay)
					{
						m_LastTotalJosystickAxisDelay = 0;
						m_DelayJoystickAxisEvent.horizontal = m_JoystickAxisEvent.horizontal;
						m_DelayJoystickAxisEvent.vertical = m_JoystickAxisEvent.vertical;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_DelayJoystickAxisEvent);
					}
				}

				if (Input.GetButtonDown("Interact"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvInteractButtonDown);
					}
				}
				else if (Input.GetButtonDown("Backpack"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_BackpackButtonEvent);
					}
				}
				else if (Input.GetButtonDown("Reserve"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_ReserveButtonEvent);
					}
				}
				else if (Input.GetButtonDown("Return"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						
						m_LastTotalKeyDownDelay = 0;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EvReturnButtonDown);
					}
				}
				else
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_EscapeButtonDownEvent);
					}
				}
				else if (Input.GetButtonDown("Start"))
				{
					if (m_LastTotalKeyDownDelay > m_KeyDelay)
					{
						m_LastTotalKeyDownDelay = 0;
						TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_StartButtonDownEvent);
					}
				}
			}

		}

        /// <summary>
        /// Serialized starting values applied in Start and FirstUpdate. The setters also overwrite
        /// them, so they hold the last requested state.
        /// </summary>
        public bool originEnableInputController = true;
		public InputType originInputType;
		public bool originUIOperateMode;
		InputType m_inputType;

		//检测鼠标事件事件，用于相应这些事件产生的逻辑
		InteractObjClickEvent m_EvInteractObjClick = new InteractObjClickEvent();


		/// <summary>
		/// One instance per event kind is created once and mutated before each send, which avoids
		/// per-frame allocation.
		/// </summary>
		ShadowTransGateClickEvent m_EvShadowTransGateClick = new ShadowTransGateClickEvent();

		//检测点击事件
		ShadowWallClickEvent m_EvShadowWallClick = new ShadowWallClickEvent();

		ButtonControllerClickEvent m_EvButtonClick = new ButtonControllerClickEvent();

		GroundClickEvent m_EvGroundClick = new GroundClickEvent();
		MouseLeftButtonClickEvent m_EvMouseLeftButtonClick = new MouseLeftButtonClickEvent();
		MouseRightButtonClickEvent m_EvMouseRightButtonClick = new MouseRightButtonClickEvent();

		//控制器机会或者失去时发送的事件
		InputControllerChangedEvent m_EvInputControllerChanged = new InputControllerChangedEvent();

		//模式改变时发送的事件
		UiOperateModeChangedEvent m_UiOperateModeChangedEvent = new UiOperateModeChangedEvent();
		EnableInputControllerChangedEvent m_EnableInputControllerChangedEvent = new EnableInputControllerChangedEvent();

		JoystickConnectedEvent m_EvJoystickConnected = new JoystickConnectedEvent();

		//检测键盘摇杆交互
		InteractButtonDownEvent m_EvInteractButtonDown = new InteractButtonDownEvent();


		//注册返回按钮，针对优麒麟
		ReturnButtonDownEvent m_EvReturnButtonDown = new ReturnButtonDownEvent();

		EscapeButtonDownEvent m_EscapeButtonDownEvent = new EscapeButtonDownEvent();
		StartButtonDownEvent m_StartButtonDownEvent = new StartButtonDownEvent();
		BackpackButtonEvent m_BackpackButtonEvent = new BackpackButtonEvent();
		ReserveButtonEvent m_ReserveButtonEvent = new ReserveButtonEvent();

		JoystickAxisEvent m_JoystickAxisEvent = new JoystickAxisEvent();

		//长按支持
		DelayJoystickAxisEvent m_DelayJoystickAxisEvent = new DelayJoystickAxisEvent();

		//UI专用事件

		UIInteractButtonEvent m_UIInteractButtonEvent = new UIInteractButtonEvent();
		UIReturnButtonEvent m_UIReturnButtonEvent = new UIReturnButtonEvent();
		UIBackpackButtonEvent m_UIBackpackButtonEvent = new UIBackpackButtonEvent();
		UIReserveButtonEvent m_UIReserveButtonEvent = new UIReserveButtonEvent();
		UIStartButtonEvent m_UIStartButtonEvent = new UIStartButtonEvent();
		UIEscapeButtonEvent m_UIEscapeButtonEvent = new UIEscapeButtonEvent();

		UIJoystickAxisEvent m_UIJoystickAxisEvent = new UIJoystickAxisEvent();

		UIDelayJoystickAxisEvent m_UIDelayJoystickAxisEvent = new UIDelayJoystickAxisEvent();

		UIMouseRightButtonClickEvent m_UIEvMouseRightButtonClick = new UIMouseRightButtonClickEvent();

		//输入事件
		TouchEvent m_TouchEvent = new TouchEvent();

		//键盘触发的摇杆事件
		UIKeyboardJoystickAxisEvent m_UIKeyboardJoystickAxisEvent = new UIKeyboardJoystickAxisEvent();

	}
}
