/*
 * Lets the attic frames and the book be clicked by mouse or chosen with a joystick, driven by two
 * PlayMaker global variables. "Frame Status" is 0 when nothing is selectable, otherwise the
 * selected frame's number counted from 1, and "Icon Visible" says whether the selection should be
 * shown. Under keyboard input a touch in the configured phase is raycast and sends "BUTTON
 * CLICKED" to the FSM of the hit frame or book. Under joystick input Update moves highlight and
 * interact hint to the book when it is active, else to the frame named by "Frame Status", and the
 * interact-button event clicks that same object.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Attric.GameLogic
{
    public class AtticFrame : MonoBehaviour
    {
        /// <summary>
        /// Order matters: a frame's array position plus one is the value "Frame Status" uses for
        /// it.
        /// </summary>
        public GameObject[] frameObjects;
        public GameObject bookObject;
        /// <summary>
        /// Touch phase that counts as a click in TouchAction.
        /// </summary>
        public TouchPhase touchPhase;

        /// <summary>
        /// Maps a frame's instance ID to its array index so a raycast hit resolves to a frame
        /// without a search.
        /// </summary>
        private Dictionary<int, int> mapInstanceIdIndex = new Dictionary<int, int>();
        /// <summary>
        /// Index of the frame highlighted under joystick input, or -1 before any frame was chosen.
        /// </summary>
        private int activeFrameIndex = -1;
        private bool activeBook = false;
        /// <summary>
        /// Whether the current selection is shown, so it is re-shown once when "Icon Visible" turns
        /// true again and hidden once when it turns false.
        /// </summary>
        private bool visibleState = false;

        private FsmInt frameStatus = null;
        private FsmBool iconVisible = null;

        private bool CheckFramesActive(int index)
        {
            // True only for an index inside the array whose frame has an enabled Collider.
            if (index < 0 || index >= frameObjects.Length)
                return false;
            Collider coll = frameObjects[index].GetComponent<Collider>();
            if (!coll || !coll.enabled)
                return false;
            return true;
        }

        private void SetButtonSelectState(GameObject buttonObj, bool selected)
        {
            // Hint visibility and highlight always follow the same flag; a missing object or
            // controller makes this do nothing.
            if (buttonObj)
            {
                AtticFrameButtonController frameButtonController = buttonObj.GetComponent<AtticFrameButtonController>();
                if(frameButtonController!=null)
                {
                    frameButtonController.showInteractHint = selected;                    
                    frameButtonController.HighLightObject(selected);
                }


            }
        }

        // Use this for initialization
        void Start()
        {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_TouchEvent, TouchAction);

            for (int i = 0; i < frameObjects.Length; ++i)
            {
                // Dictionary.Add throws if the same frame is listed twice.
                mapInstanceIdIndex.Add(frameObjects[i].GetInstanceID(), i);
            }
            // Both globals must exist, since Update, TouchAction and OnInteractButtonDown read
            // their Value without a null check.
            frameStatus = FsmVariables.GlobalVariables.FindFsmInt("Frame Status");
            iconVisible = FsmVariables.GlobalVariables.FindFsmBool("Icon Visible");
            visibleState = false;
        }

        private void OnDestroy()
        {
            // Unregisters only while the event manager instance still resolves, as it may already
            // be gone during teardown.
            if (TMonoSingleton<TEventManager>.GetInstance())
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, OnInteractButtonDown);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_TouchEvent, TouchAction);
            }
        }

        private void TouchAction(TGameObjEvent eventData)
        {

                 
             if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
             {
                 return;
             }


            // Clicks are ignored while "Frame Status" is 0.
            if (frameStatus.Value == 0)
            {
                return;
            }
            TouchEvent evt = eventData as TouchEvent;
            if (evt != null && evt.touches.Length > 0)
            {
                if (evt.touches[0].phase == touchPhase)
                {
                    // Only the first touch is used; its screen position is cast from the main
                    // camera with the input manager's distance and layer mask, and frames are
                    // looked up by instance ID before the book is compared.
                    Ray ray = Camera.main.ScreenPointToRay(evt.touches[0].position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, TPrefabSingleton<TInputManager>.instance.maxRaycastDistance, TPrefabSingleton<TInputManager>.instance.raycastLayerMask))
                    {
                        int hitId;
                        if (mapInstanceIdIndex.TryGetValue(hit.collider.gameObject.GetInstanceID(), out hitId))
                        {
                            PlayMakerFSM playMaker = frameObjects[hitId].GetComponent<PlayMakerFSM>();
                            if (playMaker)
                            {
                                playMaker.SendEvent("BUTTON CLICKED");
                            }
                        }
                        else if (hit.collider.gameObject == bookObject)
                        {
                            PlayMakerFSM playMaker = bookObject.GetComponent<PlayMakerFSM>();
                            if (playMaker)
                            {
                                playMaker.SendEvent("BUTTON CLICKED");
                            }
                        }

                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // With "Frame Status" at 0 the highlight is cleared as soon as the icon is hidden,
            // whatever the input type, and nothing else runs this frame.
            if (frameStatus.Value == 0)
            {
                if (!iconVisible.Value)
                {
                    // The book takes precedence: when it is active it is the selected object, and
                    // frames are only touched when it is not.
                    if (bookObject.activeSelf)
                    {
                        SetButtonSelectState(bookObject, false);
                    }
                    else if (activeFrameIndex != -1)
                    {
                        SetButtonSelectState(frameObjects[activeFrameIndex], false);
                    }
                    visibleState = false;
                }
                return;
            }

            if(TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick))
            {
                if(iconVisible.Value)
                {
                    if(bookObject.activeSelf)
                    {
                        // The first frame in which the book is active moves the highlight from the
                        // frame to the book; later frames only re-show it after it was hidden.
                        if (!activeBook)
                        {
                            if (activeFrameIndex != -1)
                            {
                                SetButtonSelectState(frameObjects[activeFrameIndex], false);
                            }
                            SetButtonSelectState(bookObject, true);
                            activeBook = true;
                        }
                        else if (!visibleState)
                        {
                            SetButtonSelectState(bookObject, true);
                            visibleState = true;
                        }
                    }
                    else
                    {
                        // "Frame Status" counts frames from 1, so a value of 3 selects
                        // frameObjects[2].
                        int index = frameStatus.Value - 1;
                        // Changing frame deselects the old one before selecting the new one; the
                        // same frame is only re-shown if it was hidden.
                        if (activeFrameIndex != index)
                        {
                            if (activeFrameIndex != -1)
                            {
                                SetButtonSelectState(frameObjects[activeFrameIndex], false);
                            }

                            activeFrameIndex = index;

                            if (activeFrameIndex != -1)
                            {
                                SetButtonSelectState(frameObjects[activeFrameIndex], true);
                            }
                        }
                        else if (!visibleState)
                        {
                            if (activeFrameIndex != -1)
                            {
                                SetButtonSelectState(frameObjects[activeFrameIndex], true);
                            }
                            visibleState = true;
                        }
                    }
                }
                else if(visibleState)
                {
                    // Icon hidden under joystick input: the highlight is cleared once and
                    // remembered as hidden.
                    if (bookObject.activeSelf)
                    {
                        SetButtonSelectState(bookObject, false);
                    }
                    else if (activeFrameIndex != -1)
                    {
                        SetButtonSelectState(frameObjects[activeFrameIndex], false);
                    }
                    visibleState = false;
                }
            }
        }

        private void OnInteractButtonDown(TGameObjEvent eventData)
        {
            if (frameStatus.Value == 0)
            {
                return;
            }

            // Same precedence as Update: the book if active, else the highlighted frame. The
            // selection is cleared first, and the click is sent only when the button controller
            // reports itself active.
            if (bookObject.activeSelf)
            {
                SetButtonSelectState(bookObject, false);
                AtticFrameButtonController buttonController = bookObject.GetComponent<AtticFrameButtonController>();
                if(buttonController != null && buttonController.CheckActive())
                {
                    buttonController.SendFSMEvent("BUTTON CLICKED");
                }
            }
            else if (activeFrameIndex != -1)
            {
                SetButtonSelectState(frameObjects[activeFrameIndex], false);
                AtticFrameButtonController buttonController = frameObjects[activeFrameIndex].GetComponent<AtticFrameButtonController>();
                if (buttonController != null && buttonController.CheckActive())
                {
                    buttonController.SendFSMEvent("BUTTON CLICKED");
                }
            }
        }
    }
}
