/*
 * Runs an ordered-click puzzle over a list of target objects, each carrying the step numbers at
 * which it is a correct pick. Awake indexes the targets by GameObject instance ID. Clicks arrive
 * through OnClicked, through a raycast from pointer input, or through the gamepad interact button
 * on the target selected with the stick. Each click checks the current step index against the
 * clicked target's orderList, records the result in isRight, switches the PlayMaker FSM to a state
 * named for that step, advances index, and resets it to zero on a wrong pick.
 */
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class AtticPuzzle02 : TSecondInteractObjDispatcher
    {
        /// <summary>
        /// One puzzle target: the clickable object and the zero-based step numbers at which
        /// clicking it counts as correct; one object may be right at several steps.
        /// </summary>
        [Serializable]
        public class AtticPuzzle02Data
        {
            public GameObject gameobject;
            public List<int> orderList;
        }

        /// <summary>
        /// Zero-based number of the step being judged next in the current attempt; it returns to 0
        /// after a wrong pick.
        /// </summary>
        [HideInInspector]
        public int index;

        /// <summary>
        /// Result of the most recent click on a known target; a click on any other object leaves it
        /// unchanged.
        /// </summary>
        [HideInInspector]
        public bool isRight;

        public float shiftDelayTime = 0.5f;
        public List<AtticPuzzle02Data> targets;
        public TouchPhase touchPhase;
        /// <summary>
        /// When assigned, receives SetState with the name AtticPuzzle02_ followed by the step index
        /// being judged.
        /// </summary>
        public PlayMakerFSM playmaker;

        private bool enableInput = true;
        private float frameTimer;
        private int curSelectedIndex;
        private Dictionary<int, AtticPuzzle02Data> m_DataDictionary;

        void Awake()
        {
            m_DataDictionary = new Dictionary<int, AtticPuzzle02Data>();
            InitData();
        }

        // Use this for initialization
        void Start()
        {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_TouchEvent, TouchAction);
            curSelectedIndex = 0;
            // Requires at least three targets, since entries 1 and 2 are addressed directly; only
            // entry 0 starts highlighted.
            SetButtonSelectState(targets[curSelectedIndex].gameobject, true);
            SetButtonSelectState(targets[1].gameobject, false);
            SetButtonSelectState(targets[2].gameobject, false);

        }

        void OnDestroy()
        {
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_TouchEvent, TouchAction);
            }
        }

        /// <summary>
        /// Judges the click like ClickOperation and then passes it on to the base dispatcher.
        /// Example with A.orderList {0} and B.orderList {1}: clicking A at index 0 is right, sets
        /// state AtticPuzzle02_0 and makes index 1; clicking A again is wrong, sets
        /// AtticPuzzle02_1, index becomes 2, and ResetOperation puts it back to 0.
        /// </summary>
        public override void OnClicked(GameObject gameObject)
        {
            if (!gameObject)
            {
                return;
            }

            AtticPuzzle02Data target;
            if (m_DataDictionary.TryGetValue(gameObject.GetInstanceID(),out target))
            {
                if (target.orderList.Contains(index))
                {
                    Debug.Log(index + " is right");
                    isRight = true;
                }
                else
                {
                    isRight = false;
                    Debug.Log(index + " is error");
                }
                if (playmaker != null)
                {
                    playmaker.SetState("AtticPuzzle02_" + index);
                }
                // index advances on right and wrong picks alike; the FSM state above already used
                // the old value.
                index++;
            }
            ResetOperation();
            base.OnClicked(gameObject);
        }

        /// <summary>
        /// Same judging as OnClicked, without the call to base.OnClicked; the touch and gamepad
        /// paths use this one.
        /// </summary>
        void ClickOperation(GameObject gameObject)
        {
            if (!gameObject)
            {
                return;
            }

            AtticPuzzle02Data target;
            if (m_DataDictionary.TryGetValue(gameObject.GetInstanceID(), out target))
            {
                if (target.orderList.Contains(index))
                {
                    Debug.Log(index + " is right");
                    isRight = true;
                }
                else
                {
                    isRight = false;
                    Debug.Log(index + " is error");
                }
                if (playmaker != null)
                {
                    playmaker.SetState("AtticPuzzle02_" + index);
                }
                index++;
            }
            ResetOperation();
        }

        private void TouchAction(TGameObjEvent eventData)
        {
            // Pointer clicks are taken only when the input manager reports the Keyboard controller
            // type.
            if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                return;
            }

            TouchEvent touchEventData = eventData as TouchEvent;
            if (touchEventData != null)
            {
                // Only the first touch counts, and only when it is in the configured phase.
                if (touchEventData.touches.Length > 0 && touchEventData.touches[0].phase == touchPhase)
                {
                    Ray ray = Camera.main.ScreenPointToRay(touchEventData.touches[0].position);
                    RaycastHit hit;
                    // Casts a ray from the main camera through the touch position, limited by the
                    // manager's maximum distance and layer mask. Any hit collider is judged, and
                    // an object that is not a target only runs ResetOperation.
                    if (Physics.Raycast(ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, TPrefabSingleton<TInputManager>.instance.raycastLayerMask))
                    {
                        ClickOperation(hit.collider.gameObject);
                    }
                }
            }
        }

        void Update()
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                if (CheckButtonActive())
                {
                    float horizontal = 0f;
                    float vertical = 0f;
                   
                    TPrefabSingleton<TInputManager>.GetInstance().GetAxisValue(out horizontal, out vertical, true);

                    // Horizontal is tested before vertical here. Right from entry 0 or 2 selects
                    // entry 1, left from 0 or 1 selects entry 2, and down from 1 or 2 selects
                    // entry 0; up, or a push toward the current entry, changes nothing but still
                    // uses up the input.
                    if (Mathf.Abs(horizontal) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
                    {
                        if (enableInput)
                        {
                            if (horizontal > 0)
                            {
                                if (curSelectedIndex == 2 || curSelectedIndex == 0)
                                {
                                    // leave current
                                    SetButtonSelectState(targets[curSelectedIndex].gameobject, false);
                                    curSelectedIndex = 1;
                                    // move to new
                                    SetButtonSelectState(targets[curSelectedIndex].gameobject, true);
                                }
                            }
                            else
                            {
                                if (curSelectedIndex == 1 || curSelectedIndex == 0)
                                {
                                    // leave current
                                    SetButtonSelectState(targets[curSelectedIndex].gameobject, false);
                                    curSelectedIndex = 2;
                                    // move to new
                                    SetButtonSelectState(targets[curSelectedIndex].gameobject, true);
                                }
                            }

                            enableInput = false;
                        }
              

                    }
                    else if (Mathf.Abs(vertical) > TPrefabSingleton<TInputManager>.GetInstance().buttonShiftValue)
                    {
                        if (enableInput)
                        {
                            if (vertical < 0)
                            {
                                if (curSelectedIndex == 2 || curSelectedIndex == 1)
                                {
                                    // leave current
                                    SetButtonSelectState(targets[curSelectedIndex].gameobject, false);
                                    curSelectedIndex = 0;
                                    // move to new
                                    SetButtonSelectState(targets[curSelectedIndex].gameobject, true);
                                }
                            }
                            
                            enableInput = false;
                        }
              
                    }
                    else
                    {
                        enableInput = true;
                        frameTimer = 0;
                    }

                    // A held stick repeats every shiftDelayTime seconds; with 0.5 at 60 frames per
                    // second, that is about every 30 frames.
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
        }

        /// <summary>
        /// True only when every target has an object with an AtticPuzzle02ButtonController whose
        /// CheckActive is true; an empty list returns true.
        /// </summary>
        bool CheckButtonActive()
        {
            for (int i = 0;i< targets.Count;i++)
            {
                if (!targets[i].gameobject)
                {
                    return false;
                }
                AtticPuzzle02ButtonController controller = targets[i].gameobject.GetComponent<AtticPuzzle02ButtonController>();
                if (!controller)
                {
                    return false;
                }

                if (!controller.CheckActive())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Selection is shown by turning on both the interact hint and the highlight on the
        /// target's controller; a missing object or controller is skipped.
        /// </summary>
        void SetButtonSelectState(GameObject button, bool select)
        {
            if (button)
            {
                AtticPuzzle02ButtonController controller = button.GetComponent<AtticPuzzle02ButtonController>();
                if (controller)
                {
                    controller.showInteractHint = select;
                    controller.HighLightObject(select);
                }
            }
        }

        void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if (!CheckButtonActive())
            {
                return;
            }
            // The step is judged before the FSM event is sent, so the puzzle's FSM state is
            // already set when the button's own FSMs receive BUTTON CLICKED.
            ClickOperation(targets[curSelectedIndex].gameobject);
            AtticPuzzle02ButtonController controller = targets[curSelectedIndex].gameobject.GetComponent<AtticPuzzle02ButtonController>();
            if(controller != null)
            {
                controller.SendFSMEvent("BUTTON CLICKED");
            }
        }

        /// <summary>
        /// A right pick keeps the advanced index; a wrong one restarts the sequence from step 0.
        /// </summary>
        public void ResetOperation()
        {
            if (!isRight)
            {
                index = 0;
            }
        }

        private void InitData()
        {
            for (int i = 0; i < targets.Count; i++)
            {
                AtticPuzzle02Data target = targets[i];
                // Keys by instance ID, so each target needs its own object: Dictionary.Add throws
                // on a repeated object.
                m_DataDictionary.Add((target.gameobject).GetInstanceID(), target);
            }
        }

        void HitGameObject(GameObject hitGameObject)
        {
            Debug.Log(hitGameObject.name);
        }
    }
}
