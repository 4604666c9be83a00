/*
 * Lets a gamepad move a selection among three lamp buttons and one action button, and press
 * whichever button is selected. Start fills lampButtons in leaf, lightning, moon order, selects
 * the first lamp and subscribes to the interact-button event, and OnDestroy unsubscribes. While
 * the joystick is the active controller, Update reads the stick each frame, moves the selection by
 * toggling each button's InteractButtonOperator selected state, and throttles repeats with
 * enableInput and frameTimer. OnInteractButtonDown forwards a press as a click to the selected
 * button, and both paths do nothing unless all four buttons report active.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    class AtticPuzzle01ButtonOperator : MonoBehaviour
    {
        /// <summary>
        /// Each lamp button and the action button must carry an InteractButtonOperator; without
        /// one, CheckInteractButtonActive returns false and navigation and presses stay disabled.
        /// </summary>
        public GameObject leafButton;
        public GameObject lightningButton;
        public GameObject moonButton;
        public GameObject actionButton;

        /// <summary>
        /// Seconds the stick must stay deflected before a held direction moves the selection again;
        /// with 0.5 a held stick steps roughly twice a second.
        /// </summary>
        public float shiftDelayTime = 0.5f;

        /// <summary>
        /// Index 0 is leaf, 1 lightning, 2 moon; the navigation rules in Update hard-code these
        /// three indices.
        /// </summary>
        private GameObject[] lampButtons = new GameObject[3];

        /// <summary>
        /// Index into lampButtons of the selected lamp; it is kept while the action button is
        /// selected, so moving back up returns to the same lamp.
        /// </summary>
        private int curSelLampIndex;
        private bool selectAction = false;

        /// <summary>
        /// Cleared after each stick move so one deflection moves once; set again when the stick
        /// returns inside the dead zone or frameTimer reaches shiftDelayTime.
        /// </summary>
        private bool enableInput = true;
        private float frameTimer;

        void Start()
        {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);

            lampButtons[0] = leafButton;
            lampButtons[1] = lightningButton;
            lampButtons[2] = moonButton;

            curSelLampIndex = 0;
            selectAction = false;

           
            // Only the first lamp is set selected here; Start sets no state on the other buttons.
            if(lampButtons[curSelLampIndex].GetComponent<InteractButtonOperator>() != null)
            {
                lampButtons[curSelLampIndex].GetComponent<InteractButtonOperator>().SetSelectedState(true);
            }
        }

        void OnDestroy()
        {
            // Skips unregistering when GetInstance yields no manager.
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
            }
        }

        /// <summary>
        /// Returns true only when all three lamps and the action button have an
        /// InteractButtonOperator whose CheckActiveState is true; the first missing or inactive one
        /// short-circuits to false.
        /// </summary>
        bool CheckInteractButtonActive()
        {
            InteractButtonOperator buttonOperator = null;
            for (int i = 0; i < lampButtons.Length;i++)
            {
                buttonOperator = lampButtons[i].GetComponent<InteractButtonOperator>(); 
                if (buttonOperator == null)
                {
                    return false;
                }
                else
                {
                    if(buttonOperator.CheckActiveState() == false)
                    {
                        return false;
                    }
                }
            }

            buttonOperator = actionButton.GetComponent<InteractButtonOperator>();
            if (buttonOperator == null)
            {
                return false;
            }
            else
            {
                if (buttonOperator.CheckActiveState() == false)
                {
                    return false;
                }
            }
           
            return true;
        }

        void SetButtonSelectState(GameObject button,bool select)
        {
            InteractButtonOperator buttonOperator = button.GetComponent<InteractButtonOperator>();
            if (buttonOperator)
            {
                buttonOperator.SetSelectedState(select);
            }
        }

        void Update()
        {
            /// 监听手柄点击事件，按钮切换
            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                if(CheckInteractButtonActive() == false)
                {
                    return;
                }

                float horizontal = 0f;
                float vertical = 0f;
               
                TPrefabSingleton<TInputManager>.GetInstance().GetAxisValue(out horizontal, out vertical, true);

                // Vertical is tested before horizontal, so a diagonal past the threshold on both
                // axes counts as vertical only; buttonShiftValue acts as the dead zone.
                if (Mathf.Abs(vertical) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
                {
                    if (enableInput)
                    {
                        // From the action button, only an upward push (vertical > 0) does
                        // anything: it returns to the lamp remembered in curSelLampIndex.
                        if (selectAction)
                        {
                            if(vertical > 0)
                            {
                                SetButtonSelectState(actionButton, false);
                                selectAction = false;
                                // move to icon
                                SetButtonSelectState(lampButtons[curSelLampIndex], true);
                            }
                        }
                        else
                        {
                            // Down from any lamp jumps to the action button; up from lightning or
                            // moon jumps to leaf, and up from leaf changes nothing.
                            if (vertical < 0)
                            {
                                // leave current icon
                                SetButtonSelectState(lampButtons[curSelLampIndex], false);
                                selectAction = true;
                                // move to action
                                SetButtonSelectState(actionButton, true);
                            }
                            else
                            {
                                if (curSelLampIndex == 1 || curSelLampIndex == 2)
                                {
                                    // move to icon
                                    SetButtonSelectState(lampButtons[curSelLampIndex], false);
                                    curSelLampIndex = 0;
                                    SetButtonSelectState(lampButtons[curSelLampIndex], true);
                                }
                            }
                        }
                        // Set even when nothing moved, so a push with no target still has to be
                        // released or time out before the next move.
                        enableInput = false;
                    }
          
                }
                else if (Mathf.Abs(horizontal) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
                {
                    if (enableInput)
                    {
                        // Sideways input is ignored while the action button is selected. Right
                        // goes to moon from leaf or lightning, and left goes to lightning from
                        // leaf or moon.
                        if (!selectAction)
                        {
                            // switch between icons
                            if (horizontal > 0)
                            {
                                if (curSelLampIndex == 0 || curSelLampIndex == 1)
                                {
                                    // leave current
                                    SetButtonSelectState(lampButtons[curSelLampIndex], false);
                                    curSelLampIndex = 2;
                                    // move to new
                                    SetButtonSelectState(lampButtons[curSelLampIndex], true);
                                   
                                }
                            }
                            else
                            {
                                if (curSelLampIndex == 0 || curSelLampIndex == 2)
                                {
                                    // leave current
                                    SetButtonSelectState(lampButtons[curSelLampIndex], false);
                                    curSelLampIndex = 1;
                                    // move to new
                                    SetButtonSelectState(lampButtons[curSelLampIndex], true);
                                }
                            }
                        }
                        enableInput = false;
                    }
                }
                else
                {
                    // The stick is back inside the dead zone, so the next deflection moves
                    // immediately and the repeat timer restarts.
                    enableInput = true;
                    frameTimer = 0;
                }

                // Auto-repeat for a held stick: with shiftDelayTime 0.5 at 60 frames per second,
                // enableInput returns after about 30 frames, counted from the frame of the move.
                if (!enableInput)
                {
                    frameTimer += Time.deltaTime;
                    if (frameTimer >= shiftDelayTime)
                    {
                        enableInput = true;
                        frameTimer = 0;
                    }
                }
            }
        }
               
        /// <summary>
        /// The press is ignored unless all buttons are active; otherwise the selected button
        /// receives SendButtonClickEvent. The event data is not used.
        /// </summary>
        void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if(CheckInteractButtonActive() == false)
            {
                return;
            }

            if (selectAction)
            {
                InteractButtonOperator buttonOperator = actionButton.GetComponent<InteractButtonOperator>();
                if (buttonOperator)
                {
                    buttonOperator.SendButtonClickEvent();
                }
            }
            else
            {
                if(curSelLampIndex >=0 && curSelLampIndex< lampButtons.Length)
                {
                    InteractButtonOperator buttonOperator = lampButtons[curSelLampIndex].GetComponent<InteractButtonOperator>();
                    if (buttonOperator)
                    {
                        buttonOperator.SendButtonClickEvent();
                    }
                }
            }
        }
    }
}
