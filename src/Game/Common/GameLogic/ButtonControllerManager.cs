/*
 * Routes pointer and joystick input to ButtonControllers. In keyboard mode, each Update raycasts
 * from the mouse position: a hit moves the highlight to the hit controller, unless a touch is just
 * beginning, in which case that controller is clicked. In joystick mode the selection moves
 * through JoystickChangeSelectProcess, and the InteractButtonDown event clicks the currently
 * selected controller. The listener registered in Start is removed in OnDestroy.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    /// <summary>
    /// 按键的管理类,监听触摸/鼠标，键盘/手柄的输入事件，修改管理的ButtonController状态
    /// </summary>
    public class ButtonControllerManager : BaseControllerManager {  
        protected override void Start()
        {
            base.Start();
            // Registration is skipped when no event manager instance exists.
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
            }
        }

        protected override void Update()
        {
            // No input is processed while controllers are disabled.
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
                    // Only the first touch is examined. Unless it is in its Began phase, the hit
                    // only changes the highlight.
                    if (touches == null || touches[0].phase != TouchPhase.Began)
                    {
                        OnHighlightControllerChanged(controllerIndex);
                    }
                    else
                    {
                        if (controllerIndex != -1)
                        {
                            // A beginning touch clicks the hit controller directly, whichever
                            // controller is currently highlighted.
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

        private void OnInteractButtonDown(TGameObjEvent eventData)
        {
            // The bounds check covers the case where nothing valid is selected, and the null check
            // after the cast skips entries that are not ButtonControllers.
            if (enableControllers && curSelController>=0 && curSelController<controllerList.Length)
            {
                ButtonController button = controllerList[curSelController] as ButtonController;
                if(button)
                {
                    button.OnClicked();
                }
            }
        }
    }
}
