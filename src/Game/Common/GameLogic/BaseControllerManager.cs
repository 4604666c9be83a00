/*
 * Adds joystick stepping through controllerList to ControllerManager. JoystickChangeSelectProcess
 * reads the stick each call, gives the horizontal axis priority, and steps the selection by one
 * index with wrap-around through the OnChange methods. Each OnChange method acts only when
 * itemChangeDir matches its axis. After a step, further steps are blocked until the stick returns
 * inside the dead zone or shiftDelayTime seconds pass, which gives auto-repeat while the stick is
 * held. Start calls EnableControllers(false) and then highlights index 0.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic {
    public class BaseControllerManager : ControllerManager {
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

        /// <summary>
        /// Steps back one index and wraps from 0 to the last entry. Example: with 4 controllers and
        /// curSelController 0, the new index is 3.
        /// </summary>
        protected virtual void OnChangeLeft()
        {
            if (itemChangeDir == JoystickItemChangeDir.Horizontal)
            {
                int controllerIndex = curSelController - 1;
                if (controllerIndex < 0)
                {
                    controllerIndex = controllerList.Length - 1;
                }
                OnHighlightControllerChanged(controllerIndex);
            }
        }
        /// <summary>
        /// Steps forward one index and wraps from the last entry to 0. Example: with 4 controllers
        /// and index 3, the new index is 0.
        /// </summary>
        protected virtual void OnChangeRight()
        {
            if (itemChangeDir == JoystickItemChangeDir.Horizontal)
            {
                int controllerIndex = curSelController + 1;
                if (controllerIndex >= controllerList.Length)
                {
                    controllerIndex = 0;
                }
                OnHighlightControllerChanged(controllerIndex);
            }
        }
        /// <summary>
        /// On vertical lists, pushing up selects the previous index, with the same wrap as
        /// OnChangeLeft.
        /// </summary>
        protected virtual void OnChangeUp()
        {
            if (itemChangeDir == JoystickItemChangeDir.Vertical)
            {
                int controllerIndex = curSelController - 1;
                if (controllerIndex < 0)
                {
                    controllerIndex = controllerList.Length - 1;
                }
                OnHighlightControllerChanged(controllerIndex);
            }
        }
        /// <summary>
        /// On vertical lists, pushing down selects the next index, with the same wrap as
        /// OnChangeRight.
        /// </summary>
        protected virtual void OnChangeDown()
        {
            if (itemChangeDir == JoystickItemChangeDir.Vertical)
            {
                int controllerIndex = curSelController + 1;
                if (controllerIndex >= controllerList.Length)
                {
                    controllerIndex = 0;
                }
                OnHighlightControllerChanged(controllerIndex);
            }
        }

        protected override void Start()
        {
            base.Start();
            EnableControllers(false);
            // Indexing entry 0 directly requires controllerList to hold at least one entry when
            // Start runs.
            curSelController = 0;
            controllerList[curSelController].OnHighlighted(true);
            UpdateInputCtrlSetting();
        }

        protected void JoystickChangeSelectProcess()
        {
            float curJoystickX, curJoystickY;
            TInputManager.GetInstance().GetAxisValue(out curJoystickX, out curJoystickY, true);
            // The X axis wins: when both axes exceed buttonShiftValue, only the horizontal move is
            // handled.
            if (Mathf.Abs(curJoystickX) > TInputManager.GetInstance().buttonShiftValue)
            {
                if (enableInput)
                {
                    if (curJoystickX > 0)
                    {
                        OnChangeRight();
                    }
                    else
                    {
                        OnChangeLeft();
                    }
                    // Blocks further steps until the stick recentres or the delay expires.
                    enableInput = false;
                }
            }
            else if (Mathf.Abs(curJoystickY) > TInputManager.GetInstance().buttonShiftValue)
            {
                if (enableInput)
                {
                    if (curJoystickY > 0)
                    {
                        OnChangeUp();
                    }
                    else
                    {
                        OnChangeDown();
                    }

                    enableInput = false;
                }
            }
            else
            {
                // A stick back in the dead zone reopens input at once, so a fresh push is handled
                // on the next call.
                enableInput = true;
                frameTimer  = 0.0f;
            }
            
            //如果手柄位置没有变化，则累积帧计时器;
            if (!enableInput)
            {
                // While input is blocked the timer accumulates, including on the frame of the step
                // itself. With the default 0.5 s, a held stick steps about twice a second.
                frameTimer += Time.deltaTime;
                if (frameTimer >= shiftDelayTime)
                {
                    enableInput = true;
                    frameTimer = 0;
                }
            }
        }
    }
}
