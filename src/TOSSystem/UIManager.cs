/*
 * Runs an on-screen item bar: new item buttons fly from a point in the world into a vertical
 * column inside a toolbar frame. The player then picks one by touch, mouse or joystick and carries
 * it onto a scene object whose UIItemTarget accepts it. Each frame Update runs the joystick
 * handler when isJoyStickModel is set, then the touch handler. Both keep the pick in
 * m_SelectItemGameObject and m_CurrentItemName, flag a carry with m_IsMoving, and raycast at the
 * item's screen point. On acceptance they put the target's PlayMaker FSM into ItemToTarget,
 * destroy the button and re-space the rest with ArrangeItems. The bar opens and closes by sliding
 * the frame's anchored Y between 0 and -750, and Awake must run first because every other method
 * relies on the objects it looks up by hierarchy path.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TOSGame;
using UnityEngine.Events;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;

namespace TOSSystem
{
    /// <summary>
    /// Single scene-wide instance through MonoSingleton; Awake calls base.Awake before looking
    /// anything up so the singleton is registered first.
    /// </summary>
    public class UIManager : MonoSingleton<UIManager>
    {
        /// <summary>
        /// Parameterless callback that MoveItemToTarget runs once its flight tween ends, after the
        /// button has been destroyed.
        /// </summary>
        private delegate void PlayMakerSendEvent();

        //itembutton预制件
        [SerializeField]
        public GameObject m_ItemButtonPrefab;
        /// <summary>
        /// Seconds used both for re-spacing tweens in ArrangeItems and for the bar's open and close
        /// slide.
        /// </summary>
        [SerializeField]
        private float m_ArrangeItemsDuraction = 0.2f;
        /// <summary>
        /// Seconds for a new button to fly into its slot and for a carried item to slide back to
        /// its slot; the joystick path also waits this long before closing the bar after returning
        /// an item.
        /// </summary>
        [SerializeField]
        private float m_AddItemDuraction = 1f;
        /// <summary>
        /// Seconds for the click-to-target flight in MoveItemToTarget.
        /// </summary>
        [SerializeField]
        private float m_RemoveItemDuraction = 1f;
        /// <summary>
        /// Raised only at the end of MoveItemToTarget, after the button is destroyed and the rest
        /// re-spaced; the drag-and-drop and joystick drops do not raise it.
        /// </summary>
        [HideInInspector]
        public UnityEvent OnRemoveItemComplete;

        /// <summary>
        /// When true, Update runs the joystick handler before the touch handler, and
        /// ReturnItemToBar keeps the item selected after it slides back so stick navigation keeps
        /// its place.
        /// </summary>
        [SerializeField]
        public bool isJoyStickModel = true;
        /// <summary>
        /// Canvas-local units per second for a carried item under the stick; for example 300 at 60
        /// frames per second moves it 5 units a frame.
        /// </summary>
        [SerializeField]
        public float joyStickSpeed = 300f;

        //显示的物体图标之间的距离
        private float m_Spacing = 20f;
        //屏幕一侧的item栏的宽度
        private float m_ToolbarFrameWidth;
        //屏幕一侧item栏的对象
        private GameObject m_ToolbarFrame;
        //开关打开工具栏的按钮对象
        private GameObject m_ToolbarSwitch;
        //返回按钮
        private GameObject m_Back;
        //用于控制返回按钮显示隐藏等内容，自动设置无需手动调整
        private PlayMakerFSM m_BackPlayMakerFSM;

        /// <summary>
        /// Canvas size in canvas units, read once in Awake; AnchoredPositionToScreenPoint divides
        /// by it to scale into pixels.
        /// </summary>
        private Vector2 m_CanvasSizeDelta;
        private Vector2 m_Offset = new Vector2(1284f, 50f);
        private Vector2 m_ItemButtonSizeDelt;

        /// <summary>
        /// Name of the selected button; because AddItemButton names each button after its item,
        /// this string is both the key for Transform.Find under the frame and the value passed to
        /// UIItemTarget.CheckTarget.
        /// </summary>
        private string m_CurrentItemName;
        /// <summary>
        /// The button being selected or carried; set by a touch that begins on a button or by
        /// SetToggleOnForIndex, cleared after a click action and, outside joystick mode, after a
        /// return.
        /// </summary>
        private GameObject m_SelectItemGameObject;
        /// <summary>
        /// Screen position where the current touch began; the Ended phase compares it with the
        /// release point to tell a drag from a tap.
        /// </summary>
        private Vector3 m_TouchBeginPos = Vector3.zero;

        /// <summary>
        /// Gesture the touch handler has classified so far: None after a touch begins on an item,
        /// Click after a short release, Drag after a long one.
        /// </summary>
        private OperationType m_currentOperationType;
        /// <summary>
        /// Which gestures are allowed: Click makes movement ignored, and Drag or None makes click
        /// releases do nothing.
        /// </summary>
        public OperationType operationType = OperationType.Both;
        public bool isLockAutoClose = false;

        /// <summary>
        /// Slot position recorded when an item is selected; ReturnItemToBar slides the item back
        /// here.
        /// </summary>
        private Vector2 m_ItemOriginAnchoredPosition;

        /// <summary>
        /// Whether the current touch began on an item button; movement and long releases are
        /// ignored for touches that did not.
        /// </summary>
        private bool m_IsFromItem;
        private Stack<Vector3> m_signCameraPositions;

        /// <summary>
        /// Camera used for UI rectangle tests: the main camera for an overlay canvas, otherwise the
        /// canvas's world camera. Code comparing it with Camera.main passes a null camera in the
        /// overlay case, as RectTransformUtility expects.
        /// </summary>
        private Camera m_UICamera;
        private Canvas m_Canvas;

        /// <summary>
        /// True while an item is carried, by joystick pick-up or touch drag; while set, the stick
        /// moves the item instead of changing the selection.
        /// </summary>
        private bool m_IsMoving;

        /// <summary>
        /// Position of the joystick selection among the frame's ItemToggle components, kept in
        /// 0..count-1 by UpdateToggleOnForIndexLock.
        /// </summary>
        private int m_joystickItemIndex;
        /// <summary>
        /// Held true by IndexLock for 0.4 s, so a held stick steps the selection at most once per
        /// 0.4 s.
        /// </summary>
        private bool m_SetToggleOnForIndexLock = false;

        /// <summary>
        /// Becomes true only when the open slide finishes and false only when the close slide
        /// finishes, so during a slide it still holds the old state.
        /// </summary>
        private bool m_IsOpened;

        //相关联的游戏对象，用于播放声音
        public GameObject SoundTarget;
        

        /// <summary>
        /// Bag_Mask object, shown from the start of opening until the close slide ends, and hidden
        /// in Awake.
        /// </summary>
        private GameObject m_BagMask;

        /// <summary>
        /// Names of targets currently allowed to take items; a UIItemTarget is considered only if
        /// its targetName is here and its CheckTarget also passes. Being a set, adding a name twice
        /// has no extra effect and one removal disables it.
        /// </summary>
        private HashSet<string> activeTargetNames = new HashSet<string>();
        /// <summary>
        /// Lets the named targets accept items from now on.
        /// </summary>
        public void AddActiveTargetName(string name)
        {
            activeTargetNames.Add(name);
        }

        /// <summary>
        /// Stops the named targets accepting items; removing an absent name does nothing.
        /// </summary>
        public void RemoveActiveTargetName(string name)
        {
            activeTargetNames.Remove(name);
        }

        /// <summary>
        /// Stick dead zone: GetAxisRaw reports input only when either axis exceeds 0.5 in
        /// magnitude.
        /// </summary>
        private float m_Threshold = 0.5f;
        /// <summary>
        /// Gates the button queries below; it does not affect GetAxisRaw or touch handling.
        /// </summary>
        public bool enableInput = true;


        /// <summary>
        /// Flight time of a new or returning item, for callers that need to wait for it.
        /// </summary>
        public float AddItemDuraction
        {
            get
            {
                return m_AddItemDuraction;
            }
        }

        /// <summary>
        /// Read-only view of m_IsOpened.
        /// </summary>
        public bool isOpened
        {
            get
            {
                return m_IsOpened;
            }
        }

        /// <summary>
        /// Slide time of the bar and of re-spacing, for callers that need to wait for it.
        /// </summary>
        public float ArrangeItemsDuraction
        {
            get
            {
                return m_ArrangeItemsDuraction;
            }
        }

        /// <summary>
        /// Write-only way to set the FSM the Back button drives; ShowBack and HideBack also set it.
        /// </summary>
        public PlayMakerFSM BackPlayMakerFSM
        {
            set
            {
                m_BackPlayMakerFSM = value;
            }
        }

        /// <summary>
        /// BackCallback does nothing while this is false; Awake sets it true.
        /// </summary>
        public bool activeBackButton
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves the canvas, toolbar frame, Bag switch, Back button and Bag_Mask by fixed paths
        /// under SystemManager/UIManager/CommonUICanvas, wires the Bag and Back buttons, and
        /// captures sizes used by later layout math.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            // Without an event manager at this point, ground clicks are never routed to
            // OnGroundClick.
            if (TMonoSingleton<TEventManager>.GetInstance() != null)
            {
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_GroundClick, new GameObjEventHandler(OnGroundClick));
            }

            m_BackPlayMakerFSM = null;
            m_ToolbarFrame = transform.Find("CommonUICanvas/Bag_Mask/Bag_Content").gameObject;
            m_ToolbarSwitch = GameObject.Find("SystemManager/UIManager/CommonUICanvas/Bag");
            m_Canvas = GameObject.Find("SystemManager/UIManager/CommonUICanvas").GetComponent<Canvas>();
            m_ToolbarSwitch.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(ToggleToolBar);
            m_Back = GameObject.Find("SystemManager/UIManager/CommonUICanvas").transform.Find("Back").gameObject;
            m_Back.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(BackCallback);
            m_BagMask = GameObject.Find("SystemManager/UIManager/CommonUICanvas/Bag_Mask");
            m_signCameraPositions = new Stack<Vector3>();

            if (m_Canvas == null)
            {
                Debug.LogError("Canvas is null");
            }
            // An overlay canvas has no render camera, so the main camera is stored instead; the
            // comparisons with Camera.main elsewhere then switch to a null camera.
            if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                m_UICamera = Camera.main;
            }
            else
            {
                m_UICamera = m_Canvas.worldCamera;
            }
            if (m_Back == null)
            {
                Debug.Log("backcamera is null");
            }


            var intitSize = m_ToolbarFrame.GetComponent<RectTransform>().sizeDelta;
            m_CanvasSizeDelta = m_Canvas.gameObject.GetComponent<RectTransform>().sizeDelta;

            // The frame's width doubles as the slot size: the slot pitch along Y is
            // m_ToolbarFrameWidth + m_Spacing, so a width of 100 gives slots at y = 0, 120, 240.
            m_ToolbarFrameWidth = intitSize.x;
            m_ItemButtonSizeDelt = m_ItemButtonPrefab.GetComponent<RectTransform>().sizeDelta;
            // The bag mask stays hidden until the bar is first opened.
            m_BagMask.SetActive(false);
            activeBackButton = true;
        }

        /// <summary>
        /// Acts only while isLockAutoClose is false; the cast throws InvalidCastException if the
        /// event is not a GroundClickEvent.
        /// </summary>
        private void OnGroundClick(TGameObjEvent eventData)
        {
            if(!isLockAutoClose)
            {
                GroundClickEvent man = (GroundClickEvent)eventData;
            }
            
        }

        /// <summary>
        /// In joystick mode both handlers run each frame, joystick first; otherwise only touch
        /// input is handled.
        /// </summary>
        void Update()
        {
            if (isJoyStickModel)
            {
                UpdateJoyStickItem();
                UpdateTouchItem();
            }
            else
            {
                UpdateTouchItem();
            }
        }

        /// <summary>
        /// Turns every toggle off, then turns on the one at index and records it as the selection
        /// along with its name and slot position. An index at or past the count leaves all toggles
        /// off and the previous selection fields unchanged.
        /// </summary>
        public void SetToggleOnForIndex(int index)
        {
            var toggles = m_ToolbarFrame.GetComponentsInChildren<ItemToggle>();
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].setOn(false);
            }
            // Toggles come in hierarchy order, which matches slot order because ArrangeItems puts
            // child i in slot i.
            if (toggles.Length > index)
            {
                toggles[index].setOn(true);
                m_SelectItemGameObject = toggles[index].gameObject;
                m_CurrentItemName = toggles[index].gameObject.name;
                m_ItemOriginAnchoredPosition = toggles[index].gameObject.GetComponent<RectTransform>().anchoredPosition;
            }
        }

        //切换高亮
        private void SwitchHighlight(bool isHighligth)
        {
            // Scales the selected item's first child Image to 1.5 or back to 1 over 0.1 s; a
            // selection must exist.
            if (isHighligth)
            {
                m_SelectItemGameObject.GetComponentInChildren<UnityEngine.UI.Image>().GetComponent<RectTransform>().DOScale(new Vector3(1.5f, 1.5f, 0f), 0.1f);
            }
            else
            {
                m_SelectItemGameObject.GetComponentInChildren<UnityEngine.UI.Image>().GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 0f), 0.1f);
            }
        }

        //根据事件名播放声音
        public void PlayUISound(string eventname)
        {
            // Posts a Wwise event on SoundTarget; with no SoundTarget set nothing plays.
            if (SoundTarget != null)
            {
                AkSoundEngine.PostEvent(eventname, SoundTarget);
            }
        }

        //根据鼠标点击屏幕的位置选择选中的对象（是否点击到背包栏的某个物体）
        private GameObject GetSelectedItem(Vector3 screenPoint)
        {
            //根据鼠标点击屏幕的位置选择选中的对象（是否点击到背包栏的某个物体）
            for (int i = 0; i < m_ToolbarFrame.transform.childCount; i++)
            {
                // Returns the first child, in hierarchy order, whose rectangle contains the point,
                // or null when none does.
                Transform child = m_ToolbarFrame.transform.GetChild(i);
                if (m_UICamera != Camera.main)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(child.gameObject.GetComponent<RectTransform>(), screenPoint, m_UICamera))
                    {
                        return child.gameObject;
                    }
                }
                else
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(child.gameObject.GetComponent<RectTransform>(), screenPoint, null))
                    {
                        return child.gameObject;
                    }
                }

            }
            return null;
        }

        //检查屏幕的某个位置是否能和目标交互
        private bool IsTargetActive(Vector3 position)
        {
            //从鼠标点击的屏幕位置创建一条射线
            Ray ray = Camera.main.ScreenPointToRay(position);
            // Casts from the main camera through the point and checks only the first collider hit.
            // The result is true when that collider has an InteractObjProxy whose interactObject
            // carries a UIItemTarget that is listed in activeTargetNames and accepts
            // m_CurrentItemName. A nearer collider without a proxy therefore hides any target
            // behind it.
            RaycastHit hitInfo;
            //进行射线碰撞检测
            if (Physics.Raycast(ray, out hitInfo))
            {
                GameObject gameObject = hitInfo.collider.gameObject;
                InteractObjProxy interactObjProxy = hitInfo.collider.gameObject.GetComponent<InteractObjProxy>();
                //如果碰撞到了目标对象，并且背包栏被选中
                if (interactObjProxy != null)
                {
                    UIItemTarget uIItemTarget = interactObjProxy.interactObject.GetComponent<UIItemTarget>();
                    if (uIItemTarget != null && activeTargetNames.Contains(uIItemTarget.targetName) && uIItemTarget.CheckTarget(m_CurrentItemName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as IsTargetActive, but the target must also have a PlayMaker FSM. On success
        /// it returns that FSM, the target and the collider's own object, which MoveItemToTarget
        /// flies to. On failure all three outputs are null.
        /// </summary>
        private bool TrySendItemTargetActive(Vector3 position, out PlayMakerFSM fsm, out UIItemTarget target, out GameObject targetArtGameObject)
        {
            //从鼠标点击的屏幕位置创建一条射线
            Ray ray = Camera.main.ScreenPointToRay(position);
            RaycastHit hitInfo;
            //进行射线碰撞检测
            if (Physics.Raycast(ray, out hitInfo))
            {
                targetArtGameObject = hitInfo.collider.gameObject;
                InteractObjProxy interactObjProxy = hitInfo.collider.gameObject.GetComponent<InteractObjProxy>();
                //如果碰撞到了目标对象，并且背包栏被选中
                if (interactObjProxy != null)
                {
                    target = interactObjProxy.interactObject.GetComponent<UIItemTarget>();

                    if (target!=null)
                    {
                        var playmakerFSM = target.playMakerFSM;
                        if (playmakerFSM != null && activeTargetNames.Contains(target.targetName) && target.CheckTarget(m_CurrentItemName))
                        {
                            fsm = playmakerFSM;
                            return true;
                        }
                    }
                }
            }
            target = null;
            fsm = null;
            targetArtGameObject = null;
            return false;
        }

        /// <summary>
        /// Locks stick navigation for 0.4 s; callers check the flag first, so only one lock runs at
        /// a time.
        /// </summary>
        IEnumerator IndexLock()
        {
            if (!m_SetToggleOnForIndexLock)
            {
                m_SetToggleOnForIndexLock = true;
                yield return new WaitForSeconds(0.4f);
                m_SetToggleOnForIndexLock = false;
            }
            yield return null;
        }

        /// <summary>
        /// Positive input steps to the next slot, negative to the previous, clamped to the toggle
        /// range, with a ±0.1 dead band. The caller passes the raw stick vertical, since it negates
        /// the already negated value: a raw +1 ends up as +1 here and moves to the next index, one
        /// slot higher in Y.
        /// </summary>
        private void UpdateToggleOnForIndexLock(float horizontal)
        {
            //向右
            if (horizontal > 0.1f)
            {
                var toggles = m_ToolbarFrame.GetComponentsInChildren<ItemToggle>();
                if (toggles.Length > (m_joystickItemIndex + 1))
                {
                    m_joystickItemIndex = m_joystickItemIndex + 1;

                    SetToggleOnForIndex(m_joystickItemIndex);
                }

            }
            //向左
            else if (horizontal < -0.1f)
            {
                var toggles = m_ToolbarFrame.GetComponentsInChildren<ItemToggle>();
                if ((m_joystickItemIndex - 1) > -1)
                {
                    m_joystickItemIndex = m_joystickItemIndex -1;

                    SetToggleOnForIndex(m_joystickItemIndex);
                }
            }
        }
        /// <summary>
        /// Toggles the bar after the delay; used so the bar closes only once a returned item has
        /// slid back.
        /// </summary>
        private IEnumerator DelayToggleToolBar(float delay)
        {
            yield return new WaitForSeconds(delay);
            Debug.Log("DelayToggleToolBar");
            ToggleToolBar();
        }
        /// <summary>
        /// Reports both axes when either passes m_Threshold, with vertical negated, and zeros
        /// otherwise. For example (0.3, 0.6) comes back as (0.3, -0.6), and (0.4, 0.4) gives false.
        /// </summary>
        public bool GetAxisRaw(out float horizontal, out float vertical)
        {
            float h = Input.GetAxisRaw("Horizontal");
            float v = Input.GetAxisRaw("Vertical");
            if (Mathf.Abs(h) > m_Threshold || Mathf.Abs(v) > m_Threshold)
            {
                horizontal = h;
                vertical = v * -1f;
                return true;
            }
            else
            {
                horizontal = 0f;
                vertical = 0f;
                return false;
            }
        }

        /// <summary>
        /// True only on the frame the Interact button goes down, and only while enableInput is set.
        /// </summary>
        public bool GetInteractDown()
        {
            if (enableInput && Input.GetButtonDown("Interact"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only on the frame the Interact button is released; this release is what the
        /// joystick handler uses to pick up and drop.
        /// </summary>
        public bool GetInteract()
        {
            if (enableInput && Input.GetButtonUp("Interact"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True on the frame Return is released; the joystick handler uses it to cancel a carry.
        /// </summary>
        public bool GetReturn()
        {
            if (enableInput && Input.GetButtonUp("Return"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True on the frame Backpack is released; the joystick handler uses it to open or close
        /// the bar.
        /// </summary>
        public bool GetBackpack()
        {
            if (enableInput && Input.GetButtonUp("Backpack"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True on the frame Escape is released, while input is enabled.
        /// </summary>
        public bool GetEscape()
        {
            if (enableInput && Input.GetKeyUp(KeyCode.Escape))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True on the frame Start goes down, while input is enabled.
        /// </summary>
        public bool GetStart()
        {
            if (enableInput && Input.GetButtonDown("Start"))
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Joystick flow: Backpack opens or closes the bar and Return cancels a carry. A held stick
        /// either moves the carried item or steps the selection. With the stick at rest, an
        /// Interact release picks up the selected item when not carrying and drops it when
        /// carrying.
        /// </summary>
        private void UpdateJoyStickItem()
        {
            bool getInteract = false;
            if(GetInteract())
            {
                getInteract = true;
            }
            if(GetBackpack())
            {
                // Any Y below 0 means the frame is not at its open position, so the bar opens and
                // the first slot is selected.
                if(m_ToolbarFrame.GetComponent<RectTransform>().anchoredPosition.y<0)
                {
                    ToggleToolBar();
                    SetToggleOnForIndex(0);

                }
                else if(m_IsMoving)
                {
                    ReturnItemToBar();
                    // Waiting the return slide's duration lets the item reach its slot before the
                    // bar closes.
                    StartCoroutine(DelayToggleToolBar(m_AddItemDuraction));
                    m_IsMoving = false;
                }
                else
                {
                    ToggleToolBar();
                }
            }
            else if(GetReturn())
            {
                m_IsMoving = false;
                ReturnItemToBar();
            }

            float h, v;
            //摇杆控制背包栏内容物移动
            if (GetAxisRaw(out h, out v))
            {
                if (m_SelectItemGameObject != null)
                {
                    if (m_IsMoving)
                    {
                        var itemRect = m_SelectItemGameObject.GetComponent<RectTransform>();

                        Vector2 sotr = new Vector2(h, v);
                        // Normalising keeps diagonal speed equal to straight speed, for example
                        // (1, -1) becomes about (0.707, -0.707).
                        sotr.Normalize();

                        //每帧移动的距离
                        Vector2 offert = sotr * Time.deltaTime * joyStickSpeed;
                        var interactObjProxy = m_SelectItemGameObject.GetComponent(typeof(RectTransform)) as RectTransform;
                        interactObjProxy.localPosition += new Vector3(offert.x, offert.y, 0f);

                        // Only clears the highlight here; it is turned back on in the
                        // stick-at-rest branch once the item rests over an accepting target.
                        Vector2 screenPoint = AnchoredPositionToScreenPoint(m_SelectItemGameObject.GetComponent<RectTransform>());
                        if (!IsTargetActive(screenPoint))
                        {
                            m_SelectItemGameObject.GetComponent<ItemToggle>().isHighlight = false;
                            SwitchHighlight(false);
                        }
                    }
                    else
                    {

                        // Not carrying: step the selection, at most once per lock period.
                        if(!m_SetToggleOnForIndexLock)
                        {
                            StartCoroutine(IndexLock());
                            UpdateToggleOnForIndexLock(v * -1f);

                        }
                    }

                }

                // While the stick is held, Interact releases in the same frame are ignored.
                return;
            }
            else
            {
                // Pick-up needs the bar fully open; m_IsMoving is set even if nothing is selected.
                if (getInteract&&!m_IsMoving&& m_IsOpened)
                {
                    m_IsMoving = true;
                    if (m_SelectItemGameObject != null)
                    {
                        var itemRect = m_SelectItemGameObject.GetComponent<RectTransform>();
                        var ancposition = itemRect.anchoredPosition;

                        // Lifts the item by (-20, 20) over 0.1 s as a cue; its slot position was
                        // already recorded by SetToggleOnForIndex, so a return still goes back to
                        // the slot.
                        Vector2 vec = ancposition + new Vector2(-20f, 20f);
                        m_SelectItemGameObject.GetComponent<RectTransform>().DOAnchorPos(vec, 0.1f);
                    }

                    return;

                }
                else if (m_IsMoving)
                {
                    //判断鼠标点击的位置(ie.Vector3 = pos)是否有可互动的target
                    if (m_SelectItemGameObject != null && !m_SelectItemGameObject.GetComponent<ItemToggle>().isHighlight)
                    {
                        var position = AnchoredPositionToScreenPoint(m_SelectItemGameObject.GetComponent<RectTransform>());
                        if (IsTargetActive(position))
                        {
                            m_SelectItemGameObject.GetComponent<ItemToggle>().isHighlight = true;
                            SwitchHighlight(true);
                        }
                    }
                    //判断按下空格是否是执行移动操作
                    if (getInteract&&m_IsMoving)
                    {
                        //放下物品
                        if (m_SelectItemGameObject != null)
                        {
                            //判断鼠标点击的位置(ie.Vector3 = pos)是否有可互动的target
                            var ancposition = m_SelectItemGameObject.GetComponent<RectTransform>().anchoredPosition;
                            PlayMakerFSM playerMakerFsm;
                            UIItemTarget uIItemTarget;
                            GameObject targetArtGo;

                            var position = AnchoredPositionToScreenPoint(m_SelectItemGameObject.GetComponent<RectTransform>());
                            // A drop succeeds only when TrySendItemTargetActive accepts the point
                            // under the item; otherwise the item slides back.
                            if (TrySendItemTargetActive(position, out playerMakerFsm, out uIItemTarget, out targetArtGo))
                            {
                                playerMakerFsm.SetState(TOSFsmEvent.ItemToTarget);
                                Debug.Log(m_CurrentItemName);
                                var child = m_ToolbarFrame.transform.Find(m_CurrentItemName);
                                var rect = child.gameObject.GetComponent<RectTransform>();
                                // DestroyImmediate removes the child at once, so ArrangeItems and
                                // SetToggleOnForIndex below see only the remaining items; a
                                // deferred Destroy would leave it counted this frame.
                                GameObject.DestroyImmediate(rect.gameObject);
                                ArrangeItems();
                                m_IsMoving = true;
                                m_joystickItemIndex = 0;
                                // After a drop the selection restarts at the first slot.
                                SetToggleOnForIndex(m_joystickItemIndex);
                            }
                            else
                            {
                                ReturnItemToBar();
                            }
                            m_IsMoving = false;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Converts an item's anchored position to pixels by adding a fixed offset and half the
        /// item's height, then scaling canvas units to screen size. With a 1920x1080 canvas and
        /// screen, anchored (-1200, 200) and height 100: x = 84 / 1920 × 1920 = 84, y = (100 + 200
        /// + 50) / 1080 × 1080 = 350.
        /// </summary>
        public Vector2 AnchoredPositionToScreenPoint(RectTransform arectTransform)
        {
            var offset = new Vector2(1284f, 100f);
            float w = ((offset.x + arectTransform.anchoredPosition.x) / m_CanvasSizeDelta.x) * Screen.width;
            float h = ((offset.y + arectTransform.anchoredPosition.y + arectTransform.sizeDelta.y * 0.5f) / m_CanvasSizeDelta.y) * Screen.height;
            return new Vector2(w,h);
        }


        /// <summary>
        /// Touch flow, using only the first touch: Began records where it started and whether it
        /// hit an item. Moved drags the item, Stationary highlights it over an accepting target,
        /// and Ended decides between a drag-drop and a tap.
        /// </summary>
        private void UpdateTouchItem()
        {
            Touch[] touches = CrossPlatformInput.GetTouches();
            if (touches.Length > 0)
            {
                Touch touch = touches[0];
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        m_TouchBeginPos = touch.position;
                        //选中物体，播放选中动画之类的
                        if (GetSelectedItem(touch.position) != null)
                        {
                            // A touch off any item keeps the previous selection but marks the
                            // touch as not from an item, which the tap-on-target flow depends on.
                            m_SelectItemGameObject = GetSelectedItem(touch.position);
                            var childPos = m_UICamera.WorldToScreenPoint(m_SelectItemGameObject.GetComponent<RectTransform>().position);
                            m_currentOperationType = OperationType.None;
                            m_IsFromItem = true;
                        }
                        else
                        {
                            m_IsFromItem = false;
                        }
                        if (m_SelectItemGameObject != null)
                        {
                            m_ItemOriginAnchoredPosition = m_SelectItemGameObject.GetComponent<RectTransform>().anchoredPosition;
                        }
                        break;


                    //拖动物体,并且刷新中间显示的物体三维展示
                    case TouchPhase.Moved://拖动物体
                        // Click-only mode never drags.
                        if (operationType == OperationType.Click) break;
                        if (!m_IsFromItem) break;

                        // canDrag is false while a new item is still flying in, so it cannot be
                        // grabbed until it lands.
                        if (m_SelectItemGameObject!=null && m_SelectItemGameObject.GetComponent<ItemToggle>().canDrag)
                        {
                            if (!m_IsMoving)
                            {
                                // The pick-up sound plays once, on the first movement of a drag.
                                m_IsMoving = true;
                                PlayUISound("ui_Button_off");
                            }

                            Vector2 worldPoint;
                            ScreenPointToLocalPointInRectangle(
                                m_ToolbarFrame.GetComponent<RectTransform>(),
                                touch.position,
                                m_UICamera,
                                out worldPoint);
                            // The item is placed half a frame width below the finger in
                            // frame-local units, for example 50 units below it when the width is
                            // 100.
                            worldPoint += new Vector2(0, m_ToolbarFrameWidth * -0.5f);

                            m_SelectItemGameObject.GetComponent<RectTransform>().localPosition = worldPoint;
                            if (!IsTargetActive(touch.position))
                            {
                                m_SelectItemGameObject.GetComponent<ItemToggle>().isHighlight = false;
                                SwitchHighlight(false);
                            }
                        }
                        break;

                    // The highlight turns on only while the finger rests; any movement off an
                    // accepting target clears it.
                    case TouchPhase.Stationary:
                        {
                            //鼠标点击的物品高亮切换是否有反应目标
                            if (m_SelectItemGameObject != null && !m_SelectItemGameObject.GetComponent<ItemToggle>().isHighlight && IsTargetActive(touch.position))
                            {
                                m_SelectItemGameObject.GetComponent<ItemToggle>().isHighlight = true;
                                SwitchHighlight(true);
                            }
                            break;
                        }

                    //按住抬起相当于放下item或点击item
                    case TouchPhase.Ended:
                        {
                            if (m_SelectItemGameObject != null)
                            {
                                //通过移动距离的大小判断是点击向拖动操作

                                if (Vector3.Distance(m_TouchBeginPos, touch.position) > 1f)
                                {
                                    if (!m_IsFromItem) break;
                                    m_currentOperationType = OperationType.Drag;
                                    Debug.Log("type is drage");
                                }
                                else
                                {
                                    // A short release first sets Click and stops. The click action
                                    // runs on a later short release while the type is still Click.
                                    // A touch that begins on an item resets the type to None, so
                                    // the sequence that reaches it is: tap an item, then tap a
                                    // target in the scene.
                                    if (m_currentOperationType == OperationType.Click)
                                    {
                                    }
                                    else
                                    {
                                        m_currentOperationType = OperationType.Click;
                                        break;
                                    }
                                    m_TouchBeginPos = Vector3.zero;
                                }

                                //判断是拖动物体
                                if (m_currentOperationType == OperationType.Drag)
                                {
                                    m_currentOperationType = OperationType.None;
                                    m_IsMoving = false;

                                    PlayMakerFSM playerMakerFsm;
                                    UIItemTarget uIItemTarget;
                                    GameObject targetArtGo;
                                    // The raycast uses the finger's release point, not the item's
                                    // position.
                                    if (TrySendItemTargetActive(touch.position, out playerMakerFsm, out uIItemTarget, out targetArtGo))
                                    {
                                        playerMakerFsm.SetState(TOSFsmEvent.ItemToTarget);
                                        Debug.Log(m_CurrentItemName);
                                        var child = m_ToolbarFrame.transform.Find(m_CurrentItemName);
                                        var rect = child.gameObject.GetComponent<RectTransform>();
                                        GameObject.DestroyImmediate(rect.gameObject);
                                        ArrangeItems();
                                    }
                                    else
                                    {
                                        ReturnItemToBar();
                                    }
                                }
                                //判断是点击物体
                                else if (m_currentOperationType == OperationType.Click)
                                {
                                    // Click actions are skipped when only dragging or nothing is
                                    // allowed.
                                    if (operationType != OperationType.Both && operationType != OperationType.Click)
                                    {
                                        break;
                                    }

                                    PlayMakerFSM playerMakerFsm;
                                    UIItemTarget uIItemTarget;
                                    GameObject targetArtGo;

                                    //鼠标点击物品，已经检查到目标（射线的方式检测到鼠标抬起位置是否有目标值）
                                    if (TrySendItemTargetActive(touch.position, out playerMakerFsm, out uIItemTarget, out targetArtGo))
                                    {
                                        //移动物品到目标处
                                        MoveItemToTarget(targetArtGo,
                                        () =>
                                        {
                                            playerMakerFsm.SetState(TOSFsmEvent.ItemToTarget);
                                        }
                                        );
                                    }
                                    else
                                    {
                                        // With no accepting target under the tap, every toggle is
                                        // turned off; the selection is cleared either way.
                                        m_SelectItemGameObject.GetComponent<ItemToggle>().SetAllTogglesOff();
                                    }
                                    m_SelectItemGameObject = null;
                                    m_currentOperationType = OperationType.None;
                                }
                            }

                            break;
                        }
                }
            }
        }

        //将剩余的item平均分布到背包栏中
        private void ArrangeItems()
        {
            // Puts child i at y = i × (m_Spacing + m_ToolbarFrameWidth), leaving x alone and
            // skipping children already within 0.01. For example, after the middle of three items
            // is removed, the former third item, still at 240, slides to 120.
            for (int i = 0; i < m_ToolbarFrame.transform.childCount; i++)
            {
                float position = (m_Spacing + m_ToolbarFrameWidth) * i;
                Transform child = m_ToolbarFrame.transform.GetChild(i);
                if (Mathf.Abs(position - child.GetComponent<RectTransform>().anchoredPosition.y) < 0.01f)
                {
                    continue;
                }

                child.GetComponent<RectTransform>().DOAnchorPosY(position, m_ArrangeItemsDuraction);
            }
        }
        //碰撞到有从背包栏中取出物品的情况，将渲染图像移动到相应的位置
        private void MoveItemToTarget(GameObject targObject, PlayMakerSendEvent playMakerSendEvent)
        {
            // With no current item name it returns without running the callback. Otherwise the
            // button named m_CurrentItemName flies to the target's screen position, not
            // necessarily m_SelectItemGameObject.
            if (m_CurrentItemName == null)
            {
                return;
            }
            var child = m_ToolbarFrame.transform.Find(m_CurrentItemName);
            var rect = child.gameObject.GetComponent<RectTransform>();
            var worldPoint2 = Camera.main.WorldToScreenPoint(targObject.transform.position);
            Vector2 worldPoint;
            ScreenPointToLocalPointInRectangle(
                m_ToolbarFrame.GetComponent<RectTransform>(),
                worldPoint2,
                m_UICamera,
                out worldPoint);
            // Same (-w/2, +w/2) frame-local offset that AddItemButton uses for a new item's
            // starting point.
            worldPoint += new Vector2(m_ToolbarFrameWidth * -0.5f, m_ToolbarFrameWidth * 0.5f);

            rect.gameObject.GetComponent<RectTransform>().DOLocalMove(worldPoint, m_RemoveItemDuraction).OnComplete(() =>
            {
                // The button is destroyed before the callback and before re-spacing, so the
                // remaining slots close up and listeners see the item gone.
                GameObject.DestroyImmediate(rect.gameObject);
                playMakerSendEvent();
                ArrangeItems();
                if (OnRemoveItemComplete != null)
                {
                    OnRemoveItemComplete.Invoke();
                }
            });
        }

        private void ScreenPointToLocalPointInRectangle(
            RectTransform rect,
            Vector2 screenPoint,
            Camera cam,
            out Vector2 localPoint)
        {
            // An overlay canvas needs a null camera for RectTransformUtility.
            if (m_Canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    rect,
                    screenPoint,
                    cam,
                    out localPoint);
            }
            else
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    rect,
                    screenPoint,
                    null,
                    out localPoint);
            }
        }

        /// <summary>
        /// Ignored while m_IsOpened is true; the slide starts after 0.5 s.
        /// </summary>
        public void OpenToolBar()
        {
            if (!m_IsOpened)
            {
                StartCoroutine(DelayOpen(0.5f));
            }
        }

        /// <summary>
        /// Switches input to UI mode, shows the bag mask and plays the switch's "open" Spine
        /// animation at once, and turns on the parent Mask and Image so the frame is clipped while
        /// it slides.
        /// </summary>
        private IEnumerator DelayOpen(float delay)
        {
            TInputManager.GetInstance().uiOperateMode = true;
            m_BagMask.SetActive(true);
            //播放打开动画
            m_ToolbarSwitch.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "open", false);
            m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Mask>().enabled = true;
            m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Image>().enabled = true;
            yield return new WaitForSeconds(delay);
            // Once the frame reaches Y 0 the bar counts as open and clipping is turned off, so
            // items outside the parent rectangle, such as a dragged one, stay visible.
            m_ToolbarFrame.GetComponent<RectTransform>().DOAnchorPosY(0f, m_ArrangeItemsDuraction).OnComplete(() =>
            {
                m_IsOpened = true;
                m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Mask>().enabled = false;
                m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Image>().enabled = false;
            });
        }

        /// <summary>
        /// Mirror of opening: restores normal input at once, clips the frame, slides it to -750,
        /// and only at the end marks it closed and hides the bag mask.
        /// </summary>
        public void CloseToolBar()
        {
            if (m_IsOpened)
            {
                TInputManager.GetInstance().uiOperateMode = false;
                var openCurePos = -750f;

                m_ToolbarSwitch.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "close", false);
                m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Mask>().enabled = true;
                m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Image>().enabled = true;
                m_ToolbarFrame.GetComponent<RectTransform>().DOAnchorPosY(openCurePos, m_ArrangeItemsDuraction).OnComplete(() =>
                {
                    m_IsOpened = false;
                    m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Mask>().enabled = false;
                    m_ToolbarFrame.transform.parent.GetComponent<UnityEngine.UI.Image>().enabled = false;
                    m_BagMask.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Makes the Back button visible and routes its presses to the given FSM.
        /// </summary>
        public void ShowBack(PlayMakerFSM backPlayMakerFSM)
        {
            m_BackPlayMakerFSM = backPlayMakerFSM;
            m_Back.SetActive(true);
        }

        /// <summary>
        /// Hides the Back button and drops its FSM, so a press would only play the cancel sound.
        /// </summary>
        public void HideBack()
        {
            m_BackPlayMakerFSM = null;

            m_Back.SetActive(false);
        }

        /// <summary>
        /// Saves the UI camera's current world position on the stack.
        /// </summary>
        public void PushSignCameraPosition()
        {
            m_signCameraPositions.Push(m_UICamera.transform.position);
        }

        //创建物品按钮信息
        //itemname：物体名称，创建之后会自动命名为该名称，进行物品的判定
        //itemTexture：未被选择的按钮背景图片
        //itemTextureSelected：选中之后的按钮颜色
        //positionOfWorld：物体的初始位置
        public void AddItemButton(string itemName, Texture itemTexture, Texture itemSelectTexture, Vector3 positionOfWorld)
        {
            //先判断是否已经包含了该物品，再创建
            if (!string.IsNullOrEmpty(itemName) && m_ToolbarFrame.transform.Find(itemName) != null)
            {
                // Names must be unique under the frame because buttons are looked up by name; a
                // duplicate is rejected with an error and nothing is created, while a null or
                // empty name skips the check.
                Debug.LogError(itemName + "已经存在");
                return;
            }

            PlayUISound("ui_Button_on");
            // Both textures must be Texture2D; the as-casts give null otherwise.
            Texture2D texture2D = (itemTexture as Texture2D);
            Texture2D selectTexture2D = (itemSelectTexture as Texture2D);
            //根据背景图和选中的背景图生成Sprite对象
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            Sprite selectSprite = Sprite.Create(selectTexture2D, new Rect(0, 0, selectTexture2D.width, selectTexture2D.height), new Vector2(0.5f, 0.5f));
            //根据物体的世界坐标将物体放入背包中的指定(x,y)的工具栏
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(positionOfWorld);
            Vector2 worldPoint;//放置物体的具体位置
            ScreenPointToLocalPointInRectangle(
                m_ToolbarFrame.GetComponent<RectTransform>(),
                screenPoint,
                m_UICamera,
                out worldPoint);
            // The button starts at the world position projected into the frame, shifted by (-w/2,
            // +w/2), and then flies to its slot.
            worldPoint += new Vector2(m_ToolbarFrameWidth * -0.5f, m_ToolbarFrameWidth * 0.5f);

            //设置在背包栏中的Y坐标
            float toolbarY = (m_Spacing + m_ToolbarFrameWidth) * m_ToolbarFrame.transform.childCount;

            //设定每个段物体的anchor位置
            float toolbarX = 0;
            // The slot is computed before the new child is attached, so it takes the next free
            // slot: with two items, width 100 and spacing 20, y = 240.
            Vector2 toolbarItemPos = new Vector2(toolbarX, toolbarY);

            //为背包栏生成一个gameobject的物品按钮
            GameObject gameObject;
            gameObject = GameObject.Instantiate(m_ItemButtonPrefab);
            gameObject.GetComponent<RectTransform>().parent = m_ToolbarFrame.GetComponent<RectTransform>();
            gameObject.GetComponent<RectTransform>().localPosition = new Vector3(worldPoint.x, worldPoint.y, 0f);
            gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            // The item name becomes the object name, which is what Find, the duplicate check and
            // CheckTarget all rely on.
            gameObject.name = itemName;//命名为根据传入的函数命名的物品名称，以此判断是否为重复创建
            UnityEngine.UI.Image image = gameObject.transform.Find("Image").gameObject.GetComponent<UnityEngine.UI.Image>();
            image.sprite = sprite;
            var itemStorage = gameObject.AddComponent(typeof(ItemToggle)) as ItemToggle;
            itemStorage.uiCamera = m_UICamera;
            // A press first turns all toggles off and records this item; ItemToggle.Update then
            // turns this one on.
            itemStorage.onPointDown.AddListener(() =>
            {
                itemStorage.SetAllTogglesOff();
                m_CurrentItemName = itemName;
            });
            // Shows the selected sprite while on and the normal sprite while off.
            itemStorage.onValueChanged.AddListener(delegate(bool onValueChanged)
            {
                if (onValueChanged == true)
                {
                    image.sprite = selectSprite;
                }
                else
                {
                    image.sprite = sprite;
                }
            });
            // Dragging stays disabled until the fly-in tween completes.
            itemStorage.canDrag = false;
            //设定好位置后进行动画播放的显示
            itemStorage.GetComponent<RectTransform>().DOAnchorPos(toolbarItemPos, m_AddItemDuraction).OnComplete(() =>
            {
                itemStorage.canDrag = true;
            });

        }

        //将物体返回进背包栏内
        public void ReturnItemToBar(UnityEvent OnReturnItemToBarComplete = null)
        {
            // Does nothing, and never invokes the callback, when nothing is selected. Otherwise it
            // resets the icon scale, slides the item to its recorded slot, and then invokes the
            // callback. Outside joystick mode it also deselects the item.
            if (m_SelectItemGameObject != null)
            {
                m_SelectItemGameObject.GetComponentInChildren<UnityEngine.UI.Image>().GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 0f), 0.1f);
                m_SelectItemGameObject.GetComponent<RectTransform>().DOAnchorPos(m_ItemOriginAnchoredPosition, m_AddItemDuraction).OnComplete(() =>
                {
                    if (OnReturnItemToBarComplete != null)
                    {
                        OnReturnItemToBarComplete.Invoke();
                    }
                    if (!isJoyStickModel)
                    {
                        m_SelectItemGameObject.GetComponent<ItemToggle>().SetAllTogglesOff();
                        m_SelectItemGameObject = null;
                    }
                });
            }

        }

        /// <summary>
        /// Only acts while activeBackButton is set: it restarts the registered FSM at "TOS START",
        /// plays the cancel sound, and clears the selection if the current gesture is a drag.
        /// </summary>
        public void BackCallback()
        {
            if (activeBackButton)
            {
                if (m_BackPlayMakerFSM != null)
                {
                    m_BackPlayMakerFSM.SetState("TOS START");
                }
                PlayUISound("ui_Cancel");
                if (m_currentOperationType == OperationType.Drag)
                {
                    m_SelectItemGameObject.GetComponent<ItemToggle>().SetAllTogglesOff();
                    m_SelectItemGameObject = null;
                }
            }
        }

        /// <summary>
        /// Decides by m_IsOpened, so during a slide a second call repeats the same direction.
        /// </summary>
        public void ToggleToolBar()
        {
            if (!m_IsOpened)
            {
                PlayUISound("ui_Openbag");
                OpenToolBar();
            }
            else
            {
                PlayUISound("ui_Closebag");
                CloseToolBar();
            }
        }

        /// <summary>
        /// Serves both as the allowed-gesture setting (operationType) and as the running
        /// classification of a touch (m_currentOperationType).
        /// </summary>
        public enum OperationType
        {
            Both,//点击和拖动均可执行
            Click,//点击执行
            Drag,//拖动执行
            None//不执行操作
        }

        /// <summary>
        /// Selection state for one item button. Each instance checks the first touch itself and,
        /// when a touch begins inside its rectangle, raises onPointDown and turns itself on.
        /// </summary>
        public class ItemToggle : MonoBehaviour
        {
            /// <summary>
            /// Private on state; onValueChanged fires only when it actually changes.
            /// </summary>
            private bool isOn;
            /// <summary>
            /// Set by UIManager with SwitchHighlight, so the scale tween is not restarted every
            /// frame.
            /// </summary>
            public bool isHighlight;
            /// <summary>
            /// While false, touch drags ignore this button.
            /// </summary>
            public bool canDrag = true;
            /// <summary>
            /// Assigned by AddItemButton, so it matches UIManager's UI camera.
            /// </summary>
            public Camera uiCamera;
            public UnityEvent onPointDown = new UnityEvent();
            public OnValueChangedEvent onValueChanged = new OnValueChangedEvent();

            void Update()
            {
                Touch[] touches = CrossPlatformInput.GetTouches();
                if (touches.Length > 0)
                {
                    Touch touch = touches[0];
                    if (touch.phase == TouchPhase.Began)
                    {
                        bool condition;
                        // For an overlay canvas the rectangle test needs a null camera.
                        if (uiCamera != Camera.main)
                        {
                            condition = RectTransformUtility.RectangleContainsScreenPoint(gameObject.GetComponent<RectTransform>(), touch.position, uiCamera);
                        }
                        else
                        {
                            condition = RectTransformUtility.RectangleContainsScreenPoint(gameObject.GetComponent<RectTransform>(), touch.position, null);
                        }
                        if (condition)
                        {
                            // The listener added in AddItemButton turns every toggle off first, so
                            // setOn(true) afterwards leaves only this one on.
                            if (onPointDown != null)
                            {
                                onPointDown.Invoke();
                                setOn(true);
                            }

                        }
                    }
                }
            }

            /// <summary>
            /// Fires onValueChanged only on a real change, so turning off a toggle that is already
            /// off does not swap its sprite.
            /// </summary>
            public void setOn(bool b)
            {
                if (b != isOn)
                {
                    isOn = b;
                    onValueChanged.Invoke(b);
                }
            }

            public void SetAllTogglesOff()
            {
                // Covers every ItemToggle under the same parent, this one included.
                ItemToggle[] toggles = gameObject.transform.parent.GetComponentsInChildren<ItemToggle>();

                for (int i = 0; i < toggles.Length; i++)
                    toggles[i].setOn(false);
            }

            /// <summary>
            /// Non-generic subclass of UnityEvent&lt;bool&gt;, the form Unity needs to serialize a
            /// one-argument event.
            /// </summary>
            public class OnValueChangedEvent : UnityEvent<bool>
            {
            }
        }
    }
}
