/*
 * Manages a set of ButtonControllers plus one extra selectable slot outside controllerList; that
 * slot sits at index controllerList.Length and is tied to the UI bag manager. Start registers for
 * both InteractButtonDown and RelayInteractButtonDown, turns selection off on every button and
 * selects the extra slot. Joystick input cycles through controllerList.Length + 1 slots. It skips
 * buttons whose enableSelected is false and enters the extra slot only while the bag's BagState is
 * nonzero. Choosing a slot sets uibagManager.isInactiveBag so the bag knows whether it holds
 * focus. When a button loses selection, InvalidCurrentSelect moves to the next selectable button
 * or to the extra slot.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    public class ButtonManagerWithExternal : ControllerManager {
        /// <summary>
        /// Number of slots including the extra one; set in Start.
        /// </summary>
        private int controllerCount;
        /// <summary>
        /// 时间帧数统计，用于手柄按钮切换的延时
        /// </summary>
        private float frameTimer;

        /// <summary>
        /// 手柄切换按钮响应的时间(s)
        /// </summary>
        public float shiftDelayTime = 0.5f;

        /// <summary>
        /// 是否下一帧可以响应控制器按键
        /// </summary>
        private bool enableInput = true;

        protected override void Start() {
            base.Start();
            if (TMonoSingleton<TEventManager>.GetInstance()) {                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);

                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_RelayInteractButtonDown, OnInteractButtonDown);
            }
            // Example: 3 buttons give controllerCount 4, with the extra slot at index 3, which
            // starts selected.
            controllerCount = controllerList.Length + 1;
            curSelController = controllerList.Length;
            for (int i = 0; i < controllerList.Length; ++i) {
                // controllerManager is assigned before enableSelected is cleared, so each button
                // that was selectable calls back into InvalidCurrentSelect during this loop.
                controllerList[i].controllerManager = this;
                controllerList[i].enableSelected = false;
            }
            UpdateInputCtrlSetting();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_RelayInteractButtonDown, OnInteractButtonDown);
            }
        }

        protected void JoystickChangeSelectProcess()
        {
            //背包遥杆滑动过程中禁止按钮切换
            if (!TMonoSingleton<TUIManager>.instance.uibagManager.isInactiveBag && TMonoSingleton<TUIManager>.instance.uibagManager.isJoystickMoving)
            {
                // This return comes before any axis is read, so the repeat timer is frozen as
                // well.
                return;
            }
            float curJoystickX, curJoystickY;
            float changeValue;
            TInputManager.GetInstance().GetAxisValue(out curJoystickX, out curJoystickY, true);
            // Only the axis matching itemChangeDir is read; the other axis is ignored.
            if (itemChangeDir == JoystickItemChangeDir.Horizontal)
            {
                changeValue = curJoystickX;
            }
            else
            {
                changeValue = curJoystickY;
            }

            if (Mathf.Abs(changeValue) > TInputManager.GetInstance().buttonShiftValue)
            {
                if (enableInput)
                {
                    int controllerIndex;
                    int i;
                    // Forward search: it starts after the current slot (or at 0 when nothing is
                    // selected), tries up to controllerCount slots and wraps to 0. A button slot
                    // is accepted when enableSelected is true, and the extra slot when BagState is
                    // not 0. If no slot qualifies, i reaches controllerCount and the index becomes
                    // -1. Example: 3 buttons, current 1, button 2 unselectable and BagState 0: the
                    // search tries 2, 3 and then 0, and stops at 0 if that button is selectable.
                    if (changeValue > 0)
                    {
                        if (curSelController == -1)
                        {
                            controllerIndex = 0;
                        }
                        else
                        {
                            controllerIndex = curSelController + 1;
                        }

                        for (i = 0; i < controllerCount; ++i )
                        {
                            if (controllerIndex >= controllerCount)
                            {
                                controllerIndex = 0;
                            }

                            if(controllerIndex>=controllerList.Length)
                            {
                                if (TMonoSingleton<TUIManager>.instance.uibagManager.BagState != 0)
                                {
                                    break;
                                }
                            }
                            else if (controllerList[controllerIndex].enableSelected)
                            {
                                break;
                            }
                            controllerIndex++;
                        }
                        if (i == controllerCount)
                        {
                            controllerIndex = -1;
                        }
                    }
                    else
                    {
                        // Backward search, mirroring the forward one: it wraps from -1 to the
                        // extra slot at controllerCount - 1. With nothing selected it starts at
                        // slot 0, which is checked first.
                        if (curSelController == -1)
                        {
                            controllerIndex = 0;
                        }
                        else
                        {
                            controllerIndex = curSelController - 1;
                        }
                        
                        for (i = 0; i < controllerCount; ++i)
                        {
                            if (controllerIndex < 0)
                            {
                                controllerIndex = controllerCount - 1;
                            }

                            if (controllerIndex >= controllerList.Length)
                            {
                                if (TMonoSingleton<TUIManager>.instance.uibagManager.BagState != 0)
                                {
                                    break;
                                }
                            }
                            else if (controllerList[controllerIndex].enableSelected)
                            {
                                break;
                            }
                            controllerIndex--;
                        }
                        if (i == controllerCount)
                        {
                            controllerIndex = -1;
                        }
                    }
                    // Landing on the extra slot clears isInactiveBag, and landing on any button
                    // sets it. A result of -1 leaves the flag unchanged.
                    if (controllerIndex != -1)
                    {
                        if (controllerIndex == controllerList.Length)
                        {
                            TMonoSingleton<TUIManager>.instance.uibagManager.isInactiveBag = false;
                        }
                        else
                        {
                            TMonoSingleton<TUIManager>.instance.uibagManager.isInactiveBag = true;
                        }
                        
                    }
                    // The result is passed on even when it is -1, and input is blocked in either
                    // case.
                    OnHighlightControllerChanged(controllerIndex);
                    enableInput = false;
                }
            }
            else
            {
                // 防止在背包中滑动完后直接退出背包，导致选中TP按钮，所以需要重新选中第一个背包格子
                if (curSelController == controllerList.Length && TMonoSingleton<TUIManager>.instance.uibagManager.BagState == 0)
                {
                    // Reached when the stick is at rest while the extra slot is selected but
                    // BagState is 0. It selects the first selectable button, or -1 when there is
                    // none.
                    int selectIndex = -1;
                    for (int i = 0; i < controllerList.Length; ++i)
                    {
                        if (controllerList[i].enableSelected)
                        {
                            selectIndex = i;
                            break;
                        }
                    }
                    OnHighlightControllerChanged(selectIndex);
                }
                enableInput = true;
                frameTimer = 0.0f;
            }
            

            //如果手柄位置没有变化，则累积帧计时器;
            if (!enableInput)
            {
                // Same repeat timing as in BaseControllerManager: a held stick steps again after
                // shiftDelayTime seconds.
                frameTimer += Time.deltaTime;
                if (frameTimer >= shiftDelayTime)
                {
                    enableInput = true;
                    frameTimer = 0;
                }
            }
        }
        protected override void Update()
        {
            // Same keyboard and touch handling as ButtonControllerManager; the joystick path uses
            // this class's slot search.
            if (!enableControllers) return;
            //检测输入设备的类型是否为键盘模式
            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                Touch[] touches = TMonoSingleton<TCrossPlatformInput>.instance.GetTouches();
                // 检测摄像机中是否有button，与触摸点是否对应
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                int lastSelectIndex = curSelController;
                if (Physics.Raycast(ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, raycastLayerMask))
                {
                    int controllerIndex = FindControllerIndex(hit.collider.gameObject);
                    if (touches == null || touches[0].phase != TouchPhase.Began)
                    {
                        OnHighlightControllerChanged(controllerIndex);
                    }
                    else
                    {
                        if (controllerIndex != -1)
                        {
                            ButtonController controller = controllerList[controllerIndex] as ButtonController;
                            controller.OnClicked();
                        }
                    }
                }
            }
            else if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                JoystickChangeSelectProcess();
            }
        }

        public override void InvalidCurrentSelect()
        {
            // After the base handling, the search runs forward from curSelController as left by
            // that call, without wrapping. It takes the first selectable button and falls back to
            // the extra slot once the end of the list is reached. Example: with 3 buttons, current
            // 1 and button 1 now unselectable, it moves to 2 if that button is selectable, and
            // otherwise to 3, the extra slot.
            base.InvalidCurrentSelect();
            int controllerIndex = curSelController;

            while (controllerIndex < controllerList.Length)
            {
                if (controllerList[controllerIndex].enableSelected)
                {
                    break;
                }
                controllerIndex++;
            }
            // Clamps an index already past the list back to the extra slot.
            if (controllerIndex > controllerList.Length)
            {
                controllerIndex = controllerList.Length;
            }

            // Keeps isInactiveBag consistent with the new slot, just as the joystick search does.
            if (controllerIndex == controllerList.Length)
            {
                TMonoSingleton<TUIManager>.instance.uibagManager.isInactiveBag = false;
            }
            else
            {
                TMonoSingleton<TUIManager>.instance.uibagManager.isInactiveBag = true;
            }
            OnHighlightControllerChanged(controllerIndex);
        }

        private void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if (!enableControllers) return;
            // The extra slot and null entries are never clicked here.
            if (curSelController >= 0 && curSelController < controllerList.Length && controllerList[curSelController])
            {
                ButtonController button = controllerList[curSelController] as ButtonController;
                button.OnClicked();
            }
        }
    }
}
