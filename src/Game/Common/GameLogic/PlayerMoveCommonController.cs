/*
 * Drives a joystick- or keyboard-controlled player character. Each frame, Update turns axis input
 * into a world-space move and sends it to one of four movers: free root-motion walking, a 2D
 * shadow path, a narrow path, or an inclined plane. FixedUpdate decides which nearby interactable
 * objects fill three selection slots and which shadow gate the player can use. The public action
 * methods start an interaction with whatever those slots hold, and the event handlers toggle the
 * interact state or bits of an inherited disable mask. OnAnimatorMove applies Animator root
 * motion, keeping it on the Walkable NavMesh while the agent is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Common;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Common;
using Assets.Scripts.TOSWwise.AnimationEvent;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// Reads and sets inherited state such as interactState, shadowTransState, moveMode,
    /// disableMoveControllerFlag, curInteractObject and the animator parameter hashes.
    /// </summary>
    public class PlayerMoveCommonController : PlayerMoveController
    {
        /// <summary>
        /// Main interaction slot, filled by UpdateInteractObjectIcon with the nearest in-range
        /// object that is neither a Bag hint nor a joystick-X hint. InteractAction consumes it.
        /// </summary>
        public InteractObjectEx currentSelectObject
        {
            get { return curSelectObject; }
        }

        /// <summary>
        /// Slot for an in-range object whose hint controller has isJoystickX set; ReserveAction
        /// consumes it. If several such objects are in range, the last one scanned in that step
        /// wins.
        /// </summary>
        public InteractObjectEx currentSelectObjectX
        {
            get { return curSelectObjectX; }
        }

        /// <summary>
        /// Slot for an in-range Bag hint object. The first one found keeps the slot until it leaves
        /// range or BackpackAction consumes it.
        /// </summary>
        public InteractObjectEx currentSelectObjectY
        {
            get { return curSelectObjectY; }
        }

        /// <summary>
        /// Extra turn speeds, in degrees per second per radian of turn amount.
        /// ApplyExtraTurnRotation blends between the two by the forward amount.
        /// </summary>
        [SerializeField] private float m_MovingTurnSpeed = 360;
        [SerializeField] private float m_StationaryTurnSpeed = 180;
        [Range(1f, 4f)] [SerializeField] private float m_GravityMultiplier = 2f;
        /// <summary>
        /// Scales the root-motion displacement in OnAnimatorMove.
        /// </summary>
        [SerializeField] private float m_MoveSpeedMultiplier = 1.0f;
        /// <summary>
        /// Animator playback speed while there is movement input. Speed goes back to 1 when the
        /// move is zero.
        /// </summary>
        [SerializeField] private float m_AnimSpeedMultiplier = 1.0f;

        private Rigidbody m_Rigidbody;
        private Animator m_Animator;

        private float m_TurnAmount;
        private float m_ForwardAmount;

        private Transform m_Cam;
        private Vector3 m_CamForward;
        private Vector3 m_Move;

        private bool m_InteractState = false;
        /// <summary>
        /// Latch for UpdateWwiseControl. It is either 0 or a Forward value above 0.7, which gives
        /// the 0.7 crossing a memory.
        /// </summary>
        private float m_Forward = 0.0f;

        private TPlayWwiseKey m_PlayWwiseKey;
        /// <summary>
        /// Key that UpdateWwiseControl adds to or removes from the footstep component's exception
        /// keys.
        /// </summary>
        private const string kWalkWwiseKey = "Footsteps_Walk";

        private InteractObjectEx curSelectObject;
        private InteractObjectEx curSelectObjectX;
        private InteractObjectEx curSelectObjectY;
        /// <summary>
        /// Gate chosen by UpdateShadowTransGateHint. InteractAction starts a shadow transfer
        /// through it when the main slot is empty.
        /// </summary>
        private ShadowTransGate curSelectTransGate;

        /// <summary>
        /// Set when an interaction is requested; while it is true, Update skips all movement. In
        /// this class only OnInteractStateChange clears it, and only when the interact state turns
        /// on.
        /// </summary>
        private bool startInteract = false;

        /// <summary>
        /// Walk speed animator value shared by the inclined, narrow path and shadow path movers.
        /// MoveWithRotation relies on it keeping its value between frames so it can decay.
        /// </summary>
        private float walkSpeedVal = 0f;

        /// <summary>
        /// Reused every physics step to collect candidates for the main slot, so no new list is
        /// made per step.
        /// </summary>
        private List<InteractObjectEx> m_CurSelectObjectList;

        /// <summary>
        /// True while MoveAlongPointsCoroutine runs. It blocks a second run and keeps Update's idle
        /// branch from stopping the animator or starting a teleport.
        /// </summary>
        private bool isMimicing = false;

        /// <summary>
        /// When set, caps the move vector, and so the Forward parameter, at 0.7.
        /// </summary>
        public bool disableAccelerate = false;

        /// <summary>
        /// Remembers that the walk key was added because Forward fell below 0.1. Add and remove
        /// then happen once per crossing instead of every frame.
        /// </summary>
        private bool stopFootStep = false;

        /// <summary>
        /// Lock shared by the hint coroutines. One coroutine holds it at a time, and the others
        /// poll every frame until it is released.
        /// </summary>
        private bool waitForSetHintCtrls = false;

        /// <summary>
        /// Forward value recorded when InteractAction starts. It is clamped to at least 0 because
        /// StopPlayer can leave Forward at -1.
        /// </summary>
        public float lastForwardValue = 0;

        private float teleportDelayTimer;

        private float radianThreshold = Mathf.PI / 12f;
        /// <summary>
        /// Hysteresis margin. It is added to an object's box expansion once its hint is shown, and
        /// to a gate's attention distance once the gate is Activate, so a selection does not
        /// flicker at the boundary.
        /// </summary>
        private float distThreshold = 0.2f;
        /// <summary>
        /// Last non-zero target direction in MoveWithRotation, kept so the turn can finish after
        /// input stops.
        /// </summary>
        private Vector3 rotateDir = Vector3.zero;
        /// <summary>
        /// True once MoveWithRotation has finished turning with no input; from then on walk speed
        /// only decays.
        /// </summary>
        private bool isStop = true;
        /// <summary>
        /// Seconds taken by the fixed-duration turn used on the shadow path.
        /// </summary>
        public float rotateDuration2D = 0.2f;
        /// <summary>
        /// Vertical window, relative to the player, in which objects and gates count as reachable.
        /// By default it runs from 0.5 below to 1.5 above.
        /// </summary>
        public float yAxisTolerance = 1.5f;
        public float yAxisNegTolerance = -0.5f;
        /// <summary>
        /// False while a Rotate2MoveDir coroutine runs. Both path movers skip their path logic
        /// meanwhile, so only one turn coroutine runs at a time.
        /// </summary>
        private bool isRotateFinishied = true;

        /// <summary>
        /// Reused input vector; only x and z are written, so y stays 0.
        /// </summary>
        private Vector3 hvDir = Vector3.zero;
        

        /// <summary>
        /// Caches the Animator and Rigidbody before base.Start runs, then registers four event
        /// handlers. OnDestroy must unregister the same four in pairs.
        /// </summary>
        protected override void Start()
        {
            // get the transform of the main camera
            if (Camera.main != null)
            {
                m_Cam = Camera.main.transform;
            }
            else
            {
                Debug.LogWarning(
                    "Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.",
                    gameObject);
            }

            m_Animator = GetComponent<Animator>();
            m_Rigidbody = GetComponent<Rigidbody>();
            // Physics may not rotate the body; facing is set only by this script and by root
            // motion.
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationZ;

            base.Start();

            m_PlayWwiseKey = GetComponent<TPlayWwiseKey>();
            // Unity runs Start before the first FixedUpdate, so the list exists before
            // UpdateInteractObjectIcon clears it.
            m_CurSelectObjectList = new List<InteractObjectEx>();

            if (TMonoSingleton<TEventManager>.GetInstance() != null)
            {
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractState,
                    OnInteractStateChange);
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_UiOperateModeChanged,
                    OnUiOperateModeChanged);
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_EnableInputControllerChanged,
                    OnEnableInputControllerChanged);
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_EnableMoveController,
                    OnEnableMoveController);
            }
        }

        protected override void OnDestroy()
        {
            // Unregisters exactly the handlers Start registered, behind the same null check on the
            // manager.
            base.OnDestroy();
            if (TMonoSingleton<TEventManager>.GetInstance() != null)
            {
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractState, OnInteractStateChange);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_UiOperateModeChanged, OnUiOperateModeChanged);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_EnableInputControllerChanged, OnEnableInputControllerChanged);
                TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_EnableMoveController, OnEnableMoveController);
            }
        }

        /// <summary>
        /// Converts stick axes into a world-space horizontal move. The camera is looked up again if
        /// none was found at Start. Its forward is flattened and renormalised so camera pitch does
        /// not shrink forward speed: a forward of (0.6, -0.8, 0) becomes (1, 0, 0). With no camera
        /// at all, world forward and right are used.
        /// </summary>
        private Vector3 GetPlayerMove(float h, float v)
        {
            if (m_Cam == null && Camera.main != null)
            {
                m_Cam = Camera.main.transform;
            }

            Vector3 _move; // we use world-relative directions in the case of no main camera
            if (m_Cam != null)
            {
                // calculate camera relative direction to move:
                m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
                _move = v * m_CamForward + h * m_Cam.right;
            }
            else
            {
                _move = v * Vector3.forward + h * Vector3.right;
            }

            if (disableAccelerate)
            {
                // Example: h = 1 and v = 1 give a length of about 1.41, which is clamped to 0.7.
                // Inputs already shorter than 0.7 pass unchanged.
                _move = Vector3.ClampMagnitude(_move, 0.7f);
            }

            return _move;
        }

        /// <summary>
        /// Damps Forward toward 0 while it is above 0.01, then snaps it to -1. Once at -1 it stays
        /// there on later calls, which is why InteractAction clamps the saved value at 0.
        /// </summary>
        private void StopPlayer(float damp)
        {
            if (animator.GetFloat("Forward") > 0.01f)
            {
                animator.SetFloat("Forward", 0, damp, Time.deltaTime);
            }
            else
            {
                animator.SetFloat("Forward", -1);
            }
        }

        // Update is called once per frame
        protected override void Update()
        {
            // Only joystick or keyboard input moves the player; with any other controller type the
            // whole frame update is skipped, including base.Update.
            if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick) &&
                !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                return;
            }

            base.Update();

            // The checks run in priority order: interacting, then shadow transfer, then any
            // disable bit, then a pending interaction or teleport.
            if (interactState)
            {
                // The gate hint is hidden here because UpdateShadowTransGateHint returns early in
                // these states and would leave it showing.
                if (curSelectTransGate && curSelectTransGate)
                {
                    curSelectTransGate.showInteractHint = false;
                }

                StopPlayer(0.1f);
                animator.SetFloat("Turn", 0, 0.1f, Time.deltaTime);
                return;
            }
            else if (shadowTransState)
            {
                if (curSelectTransGate && curSelectTransGate)
                {
                    curSelectTransGate.showInteractHint = false;
                }

                return;
            }
            else
            {
                // Bit 1 comes from EnableMoveController events, bit 2 from input controller
                // changes and bit 4 from UI operate mode. Any set bit freezes movement.
                if (disableMoveControllerFlag != 0)
                {
                    StopPlayer(0.1f);
                    animator.SetFloat("Turn", 0, 0.1f, Time.deltaTime);
                    return;
                }

                // startInteract blocks movement from the moment an interaction is requested until
                // the interact state event arrives.
                if (!startInteract && !teleportProcess)
                {
                    UpdateWwiseControl();

                    float h, v;
                    // A true result means there is axis input this frame; h and v are only used in
                    // that branch.
                    if (TPrefabSingleton<TInputManager>.GetInstance().GetAxisValue(out h, out v, true))
                    {
                        InterruptEyesTriggerAnim();

                        EndIdleSelect();

                        if (moveMode == MoveMode.NormalMode)
                        {
                            m_Move = GetPlayerMove(h, v);
                            Move(m_Move);
                        }
                        else if (moveMode == MoveMode.ShadowMode)
                        {
                            animator.SetFloat("Turn", 0);
                            // Shadow mode ignores vertical input; only the camera-right component
                            // drives travel along the path.
                            m_Move = GetPlayerMove(h, 0);
                            MoveShadow2D(m_Move);
                        }
                        else if (moveMode == MoveMode.NarrowPathMode)
                        {
                            m_Move = GetPlayerMove(h, v);
                            MoveNarrowPath(m_Move);
                        }
                        else if (moveMode == MoveMode.InclineMode)
                        {
                            Move25D(h, v);
                        }

                        // Input re-arms the teleport, so a trigger teleport starts at most once
                        // per stop.
                        enableTeleport = true;
                    }
                    else
                    {
                        if (!isMimicing)
                        {
                            // A trigger teleport starts only when the player is inside a teleport
                            // trigger, is not already teleporting, and CheckMovingState reports
                            // false.
                            if (enterTriggerController && enableTeleport && !triggerTeleportProcess && !CheckMovingState())
                            {
                                StartCoroutine(TeleportToPosition(teleportTriggerPosition, teleportTriggerDirection));
                                enableTeleport = false;
                            }

                            animator.SetFloat("Turn", 0, 0.1f, Time.deltaTime);
                            // The idle stop damps more slowly (0.18 seconds) than the forced stops
                            // (0.1 seconds).
                            StopPlayer(0.17999999f);
                        }
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            // Refreshes object and gate selection on each physics step. The action methods act on
            // whatever these calls last chose.
            UpdateInteractObjectIcon();
            UpdateShadowTransGateHint();
        }

        /// <summary>
        /// Tests whether a point is near a box collider on the ground plane. First, Expand grows
        /// the world bounds by the threshold on every side as a quick reject. Then the horizontal
        /// offset from the box centre is projected on the box's right and forward axes and compared
        /// with the collider's full local size plus the threshold. Example: size.x = 2 and a
        /// threshold of 0.2 accept |dotX| up to 2.2. Height is only tested by the bounds check.
        /// </summary>
        private bool CheckPointInBox(Vector3 point, Vector3 center, BoxCollider boxCol, float distThreashold)
        {
            Bounds curBound = boxCol.bounds;
            curBound.Expand(distThreashold * 2);
            if (!curBound.Contains(point))
            {
                return false;
            }

            Vector3 offset0 = point - center;
            offset0.y = 0;

            float dotX = Mathf.Abs(Vector3.Dot(offset0, boxCol.transform.right));
            if (dotX > boxCol.size.x + distThreashold)
            {
                return false;
            }

            float dotZ = Mathf.Abs(Vector3.Dot(offset0, boxCol.transform.forward));
            if (dotZ > boxCol.size.z + distThreashold)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sorts every registered interactable object into the three selection slots. An object
        /// must lie inside the vertical window and near its joystick box collider; any object
        /// failing a test is reset, which empties a slot it held. Bag objects fill the Y slot,
        /// joystick-X objects the X slot, and the rest compete for the main slot by distance. The
        /// whole pass is skipped while interacting, so the slots keep what they held when the
        /// interaction began.
        /// </summary>
        private void UpdateInteractObjectIcon()
        {
            if (interactState)
            {
                return;
            }

            List<InteractObjectEx> interactObjectList = InteractObjectEx.GetInterableObjectList();
            if (interactObjectList != null)
            {
                Vector3 facingDir = transform.forward;
                facingDir.y = 0;
                facingDir.Normalize();

                float cosValue = 0f;
                m_CurSelectObjectList.Clear();

                for (int i = 0; i < interactObjectList.Count; i++)
                {
                    InteractObjectEx curObj = interactObjectList[i];
                    // Destroyed objects in the registry are skipped without a reset.
                    if (!curObj)
                    {
                        continue;
                    }

                    if (!curObj.interactable)
                    {
                        ResetSelectObject(curObj);
                        continue;
                    }

                    BoxCollider boxCollider = curObj.joystickBoxCollider;
                    // Objects without a joystick box collider are ignored, and any slot they hold
                    // is left untouched.
                    if (boxCollider != null)
                    {
                        Vector3 boxColliderPos = boxCollider.transform.TransformPoint(boxCollider.center);
                        Vector3 boundDir = boxColliderPos - transform.position;
                        if (boundDir.y <= yAxisTolerance && boundDir.y >= yAxisNegTolerance)
                        {
                            boundDir.y = 0;
                        }
                        else
                        {
                            ResetSelectObject(curObj);
                            continue;
                        }

                        float distValue = boundDir.magnitude;
                        boundDir.Normalize();

                        float dotValue = Vector3.Dot(facingDir, boundDir);

                        InteractHintController hintCtrler = curObj.GetComponent<InteractHintController>();

                        // Hysteresis: an object whose hint already shows stays in range for
                        // distThreshold more. Example: with boxCollideExpand 0.3 it enters at 0.3
                        // and leaves at 0.5.
                        if (CheckPointInBox(transform.position, boxColliderPos, boxCollider,
                            curObj.showInteractHint ? curObj.boxCollideExpand + distThreshold : curObj.boxCollideExpand))
                        {
                            cosValue = dotValue;

                            curObj.showInteractHint = true;

                            if (hintCtrler.hintType == InteractHintType.Bag)
                            {
                                // The first Bag object in range keeps the slot. ShakeBag(true) is
                                // sent once when the slot fills, and ResetSelectObject sends false
                                // when it empties.
                                if (curSelectObjectY == null)
                                {
                                    curSelectObjectY = curObj;
                                    TMonoSingleton<TUIManager>.instance.uibagManager.ShakeBag(true);
                                }
                            }
                            else
                            {
                                if (!hintCtrler.isJoystickX)
                                {
                                    m_CurSelectObjectList.Add(curObj);
                                }
                                else
                                {
                                    curSelectObjectX = curObj;
                                }
                            }
                        }
                        else
                        {
                            ResetSelectObject(curObj);
                        }
                    }
                }

                // With several candidates, every hint is cleared and only the one nearest by
                // transform position shows. With a single candidate, its hint is already on. An
                // empty list leaves curSelectObject alone; ResetSelectObject clears it when its
                // object leaves range.
                if (m_CurSelectObjectList.Count > 0)
                {
                    if (m_CurSelectObjectList.Count == 1)
                    {
                        curSelectObject = m_CurSelectObjectList[0];
                    }
                    else
                    {
                        float minDist = float.MaxValue;
                        for (int i = 0; i < m_CurSelectObjectList.Count; i++)
                        {
                            m_CurSelectObjectList[i].showInteractHint = false;

                            float dist = Vector3.Distance(m_CurSelectObjectList[i].transform.position, transform.position);
                            if (dist < minDist)
                            {
                                minDist = dist;
                                curSelectObject = m_CurSelectObjectList[i];
                            }
                        }

                        if (curSelectObject != null)
                        {
                            curSelectObject.showInteractHint = true;
                        }
                        else
                        {
                            Debug.LogError("curSelectObject is null");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the object's hint and empties whichever slot it occupies, using the same hint-type
        /// rules as filling. A slot held by a different object is left alone.
        /// </summary>
        private void ResetSelectObject(InteractObjectEx curObj)
        {
            curObj.showInteractHint = false;
            InteractHintController hintCtrler = curObj.GetComponent<InteractHintController>();

            if (hintCtrler.hintType == InteractHintType.Bag)
            {
                if (curSelectObjectY == curObj)
                {
                    TMonoSingleton<TUIManager>.instance.uibagManager.ShakeBag(false);
                    curSelectObjectY = null;
                }
            }
            else
            {
                if (!hintCtrler.isJoystickX)
                {
                    if (curSelectObject == curObj)
                    {
                        curSelectObject = null;
                    }
                }
                else
                {
                    if (curSelectObjectX == curObj)
                    {
                        curSelectObjectX = null;
                    }
                }
            }
        }

        /// <summary>
        /// Picks at most one usable shadow gate and sets the effect state of every other Gate-mode
        /// gate. A gate is Close when disabled. It is StandBy when not transferable, outside the
        /// vertical window or beyond its attention distance, and Activate within that distance.
        /// Among gates closer than their activateDistance the nearest wins: it gets CanUse and its
        /// hint, and is stored in curSelectTransGate. With no winner, curSelectTransGate becomes
        /// null.
        /// </summary>
        private void UpdateShadowTransGateHint()
        {
            if (interactState || shadowTransState)
            {
                return;
            }

            List<ShadowTransGate> shadowTransGateList = ShadowTransGate.GetShadowTransGateList();

            ShadowTransGate curShadowTransGate = null;
            Vector3 facingDir = transform.forward;
            facingDir.y = 0;
            facingDir.Normalize();

            float minDist = float.MaxValue;

            for (int i = 0; i < shadowTransGateList.Count; i++)
            {
                ShadowTransGate cur = shadowTransGateList[i];
                if (cur.shadowTransMode != ShadowTransGate.ShadowTransMode.Gate)
                {
                    continue;
                }

                if (!cur.enableTransGate)
                {
                    cur.showInteractHint = false;
                    cur.transGateState = ShadowGateEffectState.Close;
                    continue;
                }

                if (!cur.transferable)
                {
                    cur.showInteractHint = false;
                    cur.transGateState = ShadowGateEffectState.StandBy;
                    continue;
                }

                Vector3 offset = cur.transform.position - transform.position;
                if (offset.y <= yAxisTolerance && offset.y >= yAxisNegTolerance)
                {
                    offset.y = 0;
                }
                else
                {
                    cur.showInteractHint = false;
                    cur.transGateState = ShadowGateEffectState.StandBy;
                    continue;
                }

                float distValue = offset.magnitude;

                float attentionDist = cur.GetAttentionDistance();
                
                ShadowGateEffectState newState = ShadowGateEffectState.Invalid;
                // Hysteresis: a gate that is already Activate stays Activate for distThreshold
                // past its attention distance. Example: an attention distance of 3 keeps it active
                // up to 3.2.
                if (cur.transGateState == ShadowGateEffectState.Activate)
                {
                    attentionDist += distThreshold;
                }
                if (distValue > attentionDist)
                {
                    newState = ShadowGateEffectState.StandBy;
                }
                else
                {
                    newState = ShadowGateEffectState.Activate;
                }

                float expandThreashold = cur.expandThreashold;

                // A gate already showing its hint competes with its distance reduced by
                // expandThreashold, so the current choice beats a slightly nearer gate.
                if (cur.showInteractHint)
                {
                    distValue -= expandThreashold;
                }

                // When a nearer gate replaces the running winner, the old winner drops to
                // Activate. The winner skips the newState assignment because the block after the
                // loop sets its state. Example: gates at 1 and then 0.5, both under
                // activateDistance: the first ends Activate and the second CanUse. In the reverse
                // order, the gate at 1 fails the minDist test and takes its own newState.
                if (distValue < minDist && distValue < cur.activateDistance)
                {
                    minDist = distValue;
                    if (curShadowTransGate != null)
                    {
                        curShadowTransGate.transGateState = ShadowGateEffectState.Activate;
                    }

                    curShadowTransGate = cur;
                    continue;
                }
                else
                {
                    cur.transGateState = newState;
                    cur.showInteractHint = false;
                }
                
            }

            if (curShadowTransGate != null)
            {
                curShadowTransGate.showInteractHint = true;
                curShadowTransGate.transGateState = ShadowGateEffectState.CanUse;
                curSelectTransGate = curShadowTransGate;
            }
            else
            {
                curSelectTransGate = null;
            }
        }

        /// <summary>
        /// Turns toward destDir by a quarter of the remaining angle, capped at 360 degrees per
        /// second; the angle and axis come from the inherited GetAngleAxisFromDestDir. Returns true
        /// when the cap limited the step and false when the quarter was reached. Example at 60 fps,
        /// where the cap is 6 degrees: 40 remaining gives a quarter of 10, so it turns 6 and
        /// returns true; 20 remaining gives 5, so it turns 5 and returns false.
        /// </summary>
        private bool RotateToDestDir(Vector3 destDir)
        {
            bool ret = true;
            Vector3 deltaAxis;
            float deltaAngle;
            GetAngleAxisFromDestDir(destDir, out deltaAngle, out deltaAxis);

            deltaAngle *= 0.25f;

            float angle = 360f * Time.deltaTime;
            if (angle >= deltaAngle)
            {
                ret = false;
                angle = deltaAngle;
            }

            transform.rotation = transform.rotation * Quaternion.AngleAxis(angle, deltaAxis);

            return ret;
        }

        private float SqrDistanceXOZ(Vector3 v1, Vector3 v2)
        {
            // Squared distance on the horizontal plane; height is ignored.
            return (v1.x - v2.x) * (v1.x - v2.x) + (v1.z - v2.z) * (v1.z - v2.z);
        }

        /// <summary>
        /// Walks the transform through points without root motion. Each frame it steps along the
        /// current segment's direction (previous point to next point), not straight toward the
        /// point, and faces that direction. The step per frame is speed * deltaTime * 30, so speed
        /// 0.1 at 60 fps moves 0.05. A point counts as reached within 0.1 horizontally, since the
        /// squared threshold is 0.01. Travel starts toward points[1] along the first segment, and
        /// an array of length 1 ends at once.
        /// </summary>
        private IEnumerator MoveAlongPointsCoroutine(Vector3[] points, float speed)
        {
            animator.SetFloat(walkSpeedHash, 1f);
            animator.SetFloat(forwardHash, 0.7f);

            int nextIndex = 1;
            const float DistanceThreshold = 0.010000001f;
            while (nextIndex != points.Length && SqrDistanceXOZ(transform.position, points[nextIndex]) > DistanceThreshold)
            {
                transform.position += (points[nextIndex] - points[nextIndex-1]).normalized * speed * Time.deltaTime * 30.0f;
                Vector3 dir = points[nextIndex] - points[nextIndex-1];
                dir.y = 0;
                transform.forward = dir.normalized;
                if (SqrDistanceXOZ(transform.position, points[nextIndex]) < DistanceThreshold)
                {
                    nextIndex++;
                }
                // Resumes once per frame, at the end of the frame.
                yield return new WaitForEndOfFrame();
            }

            animator.SetFloat(walkSpeedHash, 0f);
            animator.SetFloat(forwardHash, 0f);
            // Clearing the flag lets Update's idle branch run again and lets MoverAlongPoints
            // accept a new path.
            isMimicing = false;
        }

        /// <summary>
        /// Ignored while a previous walk is still running.
        /// </summary>
        public void MoverAlongPoints(Vector3[] points, float speed)
        {
            if (!isMimicing)
            {
                isMimicing = true;
                StartCoroutine(MoveAlongPointsCoroutine(points, speed));
            }
        }

        /// <summary>
        /// Keeps two latches on the Forward parameter. Rising above 0.7 adds the walk key and
        /// records the value; falling back below 0.7 removes it and resets the record. Separately,
        /// dropping under 0.1 adds the key once and rising over 0.1 removes it once, tracked by
        /// stopFootStep. Both latches use the same key, so their add and remove calls mix as speed
        /// changes.
        /// </summary>
        private void UpdateWwiseControl()
        {
            float forward = animator.GetFloat(forwardHash);

            if (forward > 0.7f && m_Forward < 0.7f)
            {
                m_Forward = forward;

                if (m_PlayWwiseKey != null)
                {
                    m_PlayWwiseKey.AddExceptionKey(kWalkWwiseKey);
                }
            }
            else if (forward < 0.7f && m_Forward > 0.7f)
            {
                m_Forward = 0.0f;

                if (m_PlayWwiseKey != null)
                {
                    m_PlayWwiseKey.RemoveExceptionKey(kWalkWwiseKey);
                }
            }

            if (forward < 0.1f && !stopFootStep && m_PlayWwiseKey != null)
            {
                m_PlayWwiseKey.AddExceptionKey(kWalkWwiseKey);
                stopFootStep = true;
            }
            if (forward > 0.1f && stopFootStep && m_PlayWwiseKey != null)
            {
                m_PlayWwiseKey.RemoveExceptionKey(kWalkWwiseKey);
                stopFootStep = false;
            }
        }


        /// <summary>
        /// Turns the player toward the input direction, rotated by the given rotation, and drives
        /// only the walk speed parameter. With input, walk speed is 0.5 plus half the larger
        /// absolute axis, so it spans 0.5 to 1; h = 0.4 and v = -0.8 give 0.9. With zero input, the
        /// turn toward the last direction continues at walk speed 0.5. After that turn completes,
        /// walk speed drops by 0.1 per frame to 0 and Forward is held at 0.
        /// </summary>
        private void MoveWithRotation(Quaternion rotation, float h, float v)
        {
            float absH = Mathf.Abs(h);
            float absV = Mathf.Abs(v);
            float maxAbsValue = absH >= absV ? absH : absV;

            hvDir.x = h;
            hvDir.z = v;
            // Normalising makes the facing independent of stick magnitude; magnitude only feeds
            // walk speed.
            Vector3 destDir = rotation * hvDir.normalized;

            if (destDir != Vector3.zero)
            {
                RotateToDestDir(destDir);
                rotateDir = destDir;
                walkSpeedVal = maxAbsValue * 0.5f + 0.5f;
                isStop = false;
            }
            else
            {
                // isStop short-circuits the turn, so once stopped no further rotation is
                // attempted.
                if (isStop || !RotateToDestDir(rotateDir))
                {
                    walkSpeedVal -= 0.1f;
                    if (walkSpeedVal < 0f)
                    {
                        walkSpeedVal = 0f;
                    }

                    isStop = true;
                }
                else
                {
                    walkSpeedVal = 0.5f;
                }

                animator.SetFloat(forwardHash, 0);
            }

            animator.SetFloat(walkSpeedHash, walkSpeedVal);
        }

        
        private void Move25D(float h, float v)
        {
            // Input is read in the frame given by the inherited inclineRotation instead of the
            // camera.
            MoveWithRotation(inclineRotation, h, v);
        }

        /// <summary>
        /// Keeps movement along the narrow path's direction at the player's position. Input whose
        /// absolute dot with that direction is below cosHalfEffAngle stops the player; with
        /// cosHalfEffAngle 0.7, input 60 degrees off the path (dot 0.5) stops. Input pointing
        /// backward flips the path direction. While a turn coroutine runs, only the Forward update
        /// at the end happens.
        /// </summary>
        private void MoveNarrowPath(Vector3 move)
        {
            bool needStop = false;
            if (isRotateFinishied && narrowPath)
            {
                Vector3 pathDir = Vector3.zero;
                Vector3 curPos = Vector3.zero;
                narrowPath.GetShadowPathWayPosDir(transform.position, ref pathDir, ref curPos);
                
                pathDir.y = 0;
                pathDir.Normalize();

                float dot = Vector3.Dot(pathDir, move.normalized);

                if (Mathf.Abs(dot) < narrowPath.cosHalfEffAngle)
                {
                    needStop = true;
                }
                else if (dot <= -narrowPath.cosHalfEffAngle)
                {
                    pathDir = -pathDir;
                }


                if (move.magnitude > 0f)
                {
                    if (!needStop)
                    {
                        Vector3 newPos = (curPos - transform.position);
                        newPos.y = 0;
                        // Removes the along-path part, leaving the sideways offset to the path
                        // point. That offset is corrected 0.01 per frame once it reaches 0.1.
                        newPos = newPos - pathDir * Vector3.Dot(newPos, pathDir);
                        if (newPos.magnitude >= 0.1f)
                        {
                            transform.position = transform.position + newPos.normalized * 0.01f;
                        }
                        
                        dot = Vector3.Dot(transform.forward, pathDir);
                        // 0.999 is about 2.6 degrees; smaller misalignment is left alone. Walk
                        // speed is 1 while turning and 0 once aligned.
                        if (dot < 0.999f)
                        {
                            walkSpeedVal = 1f;

                            StartCoroutine(Rotate2MoveDir(pathDir, 360f));
                        }
                        else
                        {
                            walkSpeedVal = 0f;
                        }
                    
                        animator.SetFloat(walkSpeedHash, walkSpeedVal);
                    }
                    else
                    {
                        animator.SetFloat(walkSpeedHash, 0f);
                    }
                }
            }

            // Stopping damps Forward toward 0; otherwise Forward follows input magnitude, capped
            // at 0.7 when disableAccelerate is set.
            if (needStop)
            {
                animator.SetFloat(forwardHash, 0f, 0.1f, Time.deltaTime);
            }
            else
            {
                if (disableAccelerate)
                {
                    animator.SetFloat(forwardHash, Mathf.Min(move.magnitude, 0.7f));
                }
                else
                {
                    animator.SetFloat(forwardHash, move.magnitude);
                }
            }
        }

        /// <summary>
        /// Turns yaw to face moveDir over rotateDuration2D seconds, interpolating linearly. The
        /// sign of the cross product's y picks the shorter way round, so a target 90 degrees to the
        /// right gives +90. Position is pinned each frame so root motion cannot move the player
        /// mid-turn, and the end snaps to the exact final yaw. Pitch and roll are set to 0.
        /// </summary>
        private IEnumerator Rotate2MoveDir(Vector3 moveDir)
        {
            isRotateFinishied = false;

            float t = 0;
            float oldEulerY = transform.eulerAngles.y;

            float angle = (Vector3.Cross(transform.forward, moveDir).y > 0 ? 1 : -1)
                * Vector3.Angle(transform.forward, moveDir);

            Vector3 oldPosition = transform.position;

            while (t < rotateDuration2D)
            {
                t += Time.deltaTime;

                transform.position = oldPosition;
                transform.eulerAngles = new Vector3(0f, oldEulerY + (t / rotateDuration2D) * angle, 0f);

                yield return null;
            }

            transform.position = oldPosition;
            transform.eulerAngles = new Vector3(0f, oldEulerY + angle, 0f);

            isRotateFinishied = true;
        }

        /// <summary>
        /// The same turn, timed by speed instead of a fixed duration: duration is |angle| /
        /// rotSpeed, so 90 degrees at 360 takes 0.25 seconds.
        /// </summary>
        private IEnumerator Rotate2MoveDir(Vector3 moveDir, float rotSpeed)
        {
            isRotateFinishied = false;

            float t = 0;
            float oldEulerY = transform.eulerAngles.y;

            float angle = (Vector3.Cross(transform.forward, moveDir).y > 0 ? 1 : -1)
                          * Vector3.Angle(transform.forward, moveDir);

            Vector3 oldPosition = transform.position;

            float rotateTime = Mathf.Abs(angle) / rotSpeed;

            Vector3 eulerAngles = Vector3.zero;

            float oneDivRotateTime = 1f / rotateTime;

            while (t < rotateTime)
            {
                t += Time.deltaTime;

                transform.position = oldPosition;
                eulerAngles.y = oldEulerY + t * oneDivRotateTime * angle;
                transform.eulerAngles = eulerAngles;

                yield return null;
            }

            transform.position = oldPosition;
            eulerAngles.y = oldEulerY + angle;
            transform.eulerAngles = eulerAngles;

            isRotateFinishied = true;
        }


        /// <summary>
        /// Moves along the shadow path taken from shadowPath, with the path direction flipped to
        /// match the input. At the path's start point, input with dot at or below 0.01 stops the
        /// player; at the end point, input with dot at or above -0.01 stops. Stopping pulls the
        /// player horizontally onto the path position at 0.01 per frame. Otherwise the
        /// fixed-duration turn aligns facing, and the player is nudged toward the path position
        /// once 0.1 or more away. Forward always follows input magnitude.
        /// </summary>
        private void MoveShadow2D(Vector3 move)
        {
            bool needStop = false;
            float magValue = move.magnitude;
            if (isRotateFinishied)
            {
                ShadowPathWayPoints shadowPathWayPoint = shadowPath.GetComponent<ShadowPathWayPoints>();
                if (shadowPathWayPoint != null)
                {
                    Vector3 pathDir = Vector3.zero;
                    Vector3 curPos = Vector3.zero;
                    PathwayPosition pathPos = shadowPathWayPoint.GetShadowPathWayPosDir(transform.position, ref pathDir,
                        ref curPos);
                    pathDir.y = 0;
                    pathDir.Normalize();

                    // dot is taken before the flip, so the end-point tests below see the sign
                    // relative to the path's own direction. move is not normalised here.
                    float dot = Vector3.Dot(move, pathDir);
                    if (dot < 0f)
                    {
                        pathDir = -pathDir;
                    }

                    if (pathPos == PathwayPosition.StartPoint)
                    {
                        if (dot <= 0.01f)
                        {
                            needStop = true;
                        }
                    }
                    else if (pathPos == PathwayPosition.EndPoint)
                    {
                        if (dot >= -0.01f)
                        {
                            needStop = true;
                        }
                    }

                    if (magValue > 0f)
                    {
                        if (needStop)
                        {
                            // Height is kept, so the pull onto the path is purely horizontal.
                            curPos.y = transform.position.y;

                            Vector3 finalDir = curPos - transform.position;
                            if (finalDir.magnitude < 0.01f)
                            {
                                transform.position = curPos;
                            }
                            else
                            {
                                transform.position = transform.position + finalDir.normalized * 0.01f;
                            }

                            walkSpeedVal = 1f;
                        }
                        else
                        {
                            dot = Vector3.Dot(transform.forward, pathDir);
                            if (dot < 0.999f)
                            {
                                walkSpeedVal = 1f;

                                StartCoroutine(Rotate2MoveDir(pathDir));
                            }
                            else
                            {
                                walkSpeedVal = 0f;
                            }

                            // Unlike the stop case, this offset includes height.
                            Vector3 newPos = (curPos - transform.position);
                            if (newPos.magnitude >= 0.1f)
                            {
                                transform.position = transform.position + newPos.normalized * 0.01f;
                            }
                        }

                        animator.SetFloat(walkSpeedHash, walkSpeedVal);
                    }
                    else
                    {
                        animator.SetFloat(walkSpeedHash, 0f);
                    }
                }
            }

            if (disableAccelerate)
            {
                animator.SetFloat(forwardHash, Mathf.Min(magValue, 0.7f));
            }
            else
            {
                animator.SetFloat(forwardHash, magValue);
            }
        }

        private void OnUiOperateModeChanged(TGameObjEvent eventData)
        {
            // Bit 4 of the disable mask follows the UI operate mode: set while it is on, cleared
            // when it is off. Other bits are untouched, so movement resumes only when every bit is
            // clear.
            UiOperateModeChangedEvent uiOpModeChanged = eventData as UiOperateModeChangedEvent;
            if (uiOpModeChanged != null)
            {
                Debug.Log("[Player.OnUiOperateModeChagned]uiOpMode: " + uiOpModeChanged.value);
                if (uiOpModeChanged.value)
                {
                    disableMoveControllerFlag |= 4;
                }
                else
                {
                    disableMoveControllerFlag &= (~4);
                }
            }
        }

        private void OnEnableInputControllerChanged(TGameObjEvent eventData)
        {
            // Bit 2 is set while input control is disabled, the inverse of the event value.
            EnableInputControllerChangedEvent invControllerChanged = eventData as EnableInputControllerChangedEvent;
            if (invControllerChanged != null)
            {
                Debug.Log("[Player.OnEnableInputControllerChanged]enableInputCtrl:" + invControllerChanged.value);
                if (invControllerChanged.value)
                {
                    disableMoveControllerFlag &= (~2);
                }
                else
                {
                    disableMoveControllerFlag |= 2;
                }
            }
        }

        /// <summary>
        /// Starts an interaction with the X slot object. It hands the player to the object's
        /// teleport destination controller if one exists, zeroes walk speed, blocks movement
        /// through startInteract and calls FirstInteractAction with 1. The slot is emptied, so a
        /// repeat press does nothing until the object is selected again.
        /// </summary>
        public void ReserveAction()
        {
            if (!interactState && !shadowTransState && currentSelectObjectX != null)
            {
                TeleportDestPosController tcontroller = currentSelectObjectX.GetComponent<TeleportDestPosController>();
                if (tcontroller != null)
                {
                    tcontroller.SetPlayer(gameObject);
                }

                animator.SetFloat(walkSpeedHash, 0f);
                startInteract = true;

                Debug.Log("Start Interact with objectX " + currentSelectObjectX.name);
                curInteractObject = currentSelectObjectX.gameObject;
                TMonoSingleton<TInteractManager>.instance.FirstInteractAction(curInteractObject, 1);

                curSelectObjectX = null;
            }
        }

        /// <summary>
        /// Same sequence for the Y slot, passing 2, and only when the object's hint controller is
        /// of Bag type.
        /// </summary>
        public void BackpackAction()
        {
            if (!interactState && !shadowTransState && currentSelectObjectY != null)
            {
                InteractHintController hintController = currentSelectObjectY.GetComponent<InteractHintController>();
                if (hintController != null && hintController.hintType == InteractHintType.Bag)
                {
                    TeleportDestPosController tcontroller = currentSelectObjectY.GetComponent<TeleportDestPosController>();
                    if (tcontroller != null)
                    {
                        tcontroller.SetPlayer(gameObject);
                    }

                    animator.SetFloat(walkSpeedHash, 0f);
                    startInteract = true;

                    Debug.Log("Start Interact with object " + currentSelectObjectY.name);
                    curInteractObject = currentSelectObjectY.gameObject;
                    TMonoSingleton<TInteractManager>.instance.FirstInteractAction(curInteractObject, 2);

                    curSelectObjectY = null;
                }
            }
        }

        /// <summary>
        /// Main button. Outside interaction, it starts an interaction with the main slot object
        /// (passing 0), or otherwise a shadow transfer through the selected gate. During
        /// interaction, it sends INTERACT OPERATE to the object's PlayMakerFSM. It does nothing
        /// during a shadow transfer.
        /// </summary>
        public void InteractAction()
        {
            if (shadowTransState)
            {
                return;
            }

            if (!interactState)
            {
                if (currentSelectObject != null)
                {
                    TeleportDestPosController tcontroller = currentSelectObject.GetComponent<TeleportDestPosController>();
                    if (tcontroller != null)
                    {
                        tcontroller.SetPlayer(gameObject);
                    }

                    // Read before walk speed is zeroed, so the value reflects motion at the moment
                    // of interaction.
                    lastForwardValue = Mathf.Max(0f, animator.GetFloat(forwardHash));
                    animator.SetFloat(walkSpeedHash, 0f);
                    startInteract = true;

                    Debug.Log("Start Interact with object " + currentSelectObject.name);
                    curInteractObject = currentSelectObject.gameObject;
                    TMonoSingleton<TInteractManager>.instance.FirstInteractAction(curInteractObject, 0);

                    curSelectObject = null;
                }
                else if (curSelectTransGate)
                {
                    StartTransferShadowProcess(curSelectTransGate);
                    curSelectTransGate = null;
                }
            }
            else
            {
                if (curInteractObject != null)
                {
                    var machine = curInteractObject.GetComponent<PlayMakerFSM>();
                    if (machine)
                    {
                        machine.SendEvent("INTERACT OPERATE");
                    }
                }
            }
        }

        /// <summary>
        /// Applies the interact state from the event. When that state turns on, it stops turning
        /// and walking and clears startInteract, ending the movement block set by the action
        /// methods. Hint updates are queued through a coroutine using the event's delay flag.
        /// </summary>
        private void OnInteractStateChange(TGameObjEvent eventData)
        {
            if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick) &&
                !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                return;
            }

            InteractStateEvent interactStateEvent = (InteractStateEvent) eventData;
            interactState = interactStateEvent.enableInteractState;

            Debug.Log("[Player.OnInteractStateChange]interactState: " + interactState);

            if (interactState)
            {
                animator.SetFloat("Turn", 0f);
                animator.SetFloat(walkSpeedHash, 0f);
                startInteract = false;
            }

            StartCoroutine(DelayActivateHintControllers(interactStateEvent.delayHintOperation, TConstants.kEffectDuraction));
        }

        /// <summary>
        /// Waits for the lock, then reads interactState at that moment rather than at event time.
        /// When interacting, all attention and interact hints are hidden. Only the first selected
        /// object holding its hint (X, then main, then Y) gets both hints back, and the optional
        /// delay is skipped when such an object exists. When not interacting, all hints return
        /// after the optional delay.
        /// </summary>
        private IEnumerator DelayActivateHintControllers(bool delay, float delayTime)
        {
            while (waitForSetHintCtrls)
            {
                yield return null;
            }

            // Taken before any wait, so queued calls run one after another.
            waitForSetHintCtrls = true;

            if (interactState)
            {
                bool isHold = false;
                if (currentSelectObjectX != null && currentSelectObjectX.holdInteractHint)
                {
                    isHold = true;
                }
                else if (currentSelectObject != null && currentSelectObject.holdInteractHint)
                {
                    isHold = true;
                }
                else if (currentSelectObjectY != null && currentSelectObjectY.holdInteractHint)
                {
                    isHold = true;
                }

                if (!isHold)
                {
                    if (delay)
                    {
                        yield return new WaitForSeconds(delayTime);
                    }
                }

                ActiveAttentionHintController(false);
                ActiveInteractHintController(false);

                if (currentSelectObjectX != null && currentSelectObjectX.holdInteractHint)
                {
                    currentSelectObjectX.activeAttentionHint = true;
                    currentSelectObjectX.activeInteractHint = true;
                }
                else if (currentSelectObject != null && currentSelectObject.holdInteractHint)
                {
                    currentSelectObject.activeAttentionHint = true;
                    currentSelectObject.activeInteractHint = true;
                }
                else if (currentSelectObjectY != null && currentSelectObjectY.holdInteractHint)
                {
                    currentSelectObjectY.activeAttentionHint = true;
                    currentSelectObjectY.activeInteractHint = true;
                }
            }
            else
            {
                if (delay)
                {
                    yield return new WaitForSeconds(delayTime);
                }

                ActiveAttentionHintController(true);
                ActiveInteractHintController(true);
            }
            
            waitForSetHintCtrls = false;
        }

        /// <summary>
        /// Synchronous form of the same hint rules, without a delay or the lock.
        /// </summary>
        private void ActivateHintControllers()
        {
            if (interactState)
            {
                ActiveAttentionHintController(false);
                ActiveInteractHintController(false);

                if (currentSelectObjectX != null && currentSelectObjectX.holdInteractHint)
                {
                    currentSelectObjectX.activeAttentionHint = true;
                    currentSelectObjectX.activeInteractHint = true;
                }
                else if (currentSelectObject != null && currentSelectObject.holdInteractHint)
                {
                    currentSelectObject.activeAttentionHint = true;
                    currentSelectObject.activeInteractHint = true;
                }
                else if (currentSelectObjectY != null && currentSelectObjectY.holdInteractHint)
                {
                    currentSelectObjectY.activeAttentionHint = true;
                    currentSelectObjectY.activeInteractHint = true;
                }
            }
            else
            {
                ActiveAttentionHintController(true);
                ActiveInteractHintController(true);
            }
        }

        /// <summary>
        /// Like DelayActivateHintControllers, but when interacting with no held object it always
        /// waits TConstants.kEffectDuraction before hiding the hints.
        /// </summary>
        private IEnumerator ActivateHintControllerAndInteractHintController()
        {
            while (waitForSetHintCtrls)
            {
                yield return null;
            }

            waitForSetHintCtrls = true;

            Debug.LogWarning("interactState:" + interactState);
            if (interactState)
            {
                bool isHold = false;
                if (currentSelectObjectX != null && currentSelectObjectX.holdInteractHint)
                {
                    isHold = true;
                }
                else if (currentSelectObject != null && currentSelectObject.holdInteractHint)
                {
                    isHold = true;
                }
                else if (currentSelectObjectY != null && currentSelectObjectY.holdInteractHint)
                {
                    isHold = true;
                }

                if (isHold)
                {
                    ActiveAttentionHintController(false);
                    ActiveInteractHintController(false);
                }
                else
                {
                    yield return new WaitForSeconds(TConstants.kEffectDuraction);

                    ActiveAttentionHintController(false);
                    ActiveInteractHintController(false);
                }

                if (currentSelectObjectX != null && currentSelectObjectX.holdInteractHint)
                {
                    currentSelectObjectX.activeAttentionHint = true;
                    currentSelectObjectX.activeInteractHint = true;
                }
                else if (currentSelectObject != null && currentSelectObject.holdInteractHint)
                {
                    currentSelectObject.activeAttentionHint = true;
                    currentSelectObject.activeInteractHint = true;
                }
                else if (currentSelectObjectY != null && currentSelectObjectY.holdInteractHint)
                {
                    currentSelectObjectY.activeAttentionHint = true;
                    currentSelectObjectY.activeInteractHint = true;
                }
            }
            else
            {
                ActiveAttentionHintController(true);
                ActiveInteractHintController(true);
            }

            waitForSetHintCtrls = false;
            yield return null;
        }

        private void OnEnableMoveController(TGameObjEvent eventData)
        {
            // Same input-type gate as Update: the event is ignored unless joystick or keyboard
            // input is active.
            if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Joystick) &&
                !TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                return;
            }

            EnableMoveControllerEvent enableMoveCtrlEvent = eventData as EnableMoveControllerEvent;
            if (enableMoveCtrlEvent != null)
            {
                Debug.Log("[Player.OnEnableMoveController]enableMove:" + enableMoveCtrlEvent.enableMoveCtrl);
                // Bit 1 of the disable mask is set while the event disables movement.
                if (enableMoveCtrlEvent.enableMoveCtrl)
                {
                    disableMoveControllerFlag &= (~1);
                }
                else
                {
                    disableMoveControllerFlag |= 1;
                }
            }

            // Any set bit zeroes walk speed and Forward at once, instead of waiting for the damped
            // stop in Update.
            if (disableMoveControllerFlag != 0)
            {
                animator.SetFloat(walkSpeedHash, 0f);
                animator.SetFloat(forwardHash, 0f);
            }
        }

        /// <summary>
        /// Free movement. The world move is converted into local space and flattened, giving turn
        /// amount as a radian angle and forward amount as the local z part. Example: input straight
        /// to the right gives turn pi/2 (about 1.57) and forward 0; straight back gives turn pi and
        /// forward -1.
        /// </summary>
        private void Move(Vector3 move)
        {
            // convert the world relative moveInput vector into a local-relative
            // turn amount and forward amount required to head in the desired
            // direction.
            if (move.magnitude > 1f) move.Normalize();
            // The world-space direction is kept for the extra turn, which compares it against
            // transform.forward in world space.
            Vector3 orgMove = move;
            move = transform.InverseTransformDirection(move);
            move = Vector3.ProjectOnPlane(move, Vector3.up);
            m_TurnAmount = Mathf.Atan2(move.x, move.z);
            m_ForwardAmount = move.z;

            ApplyExtraTurnRotation(orgMove);

            // send input and other state parameters to the animator
            UpdateAnimator(move);
        }


        private void UpdateAnimator(Vector3 move)
        {
            // update the animator parameters
            m_Animator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
            // Turn and Forward are damped over 0.1 seconds toward the values Move computed.
            m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
            // the anim speed multiplier allows the overall speed of walking/running to be tweaked in the inspector,
            // which affects the movement speed because of the root motion.
            if (move.magnitude > 0)
            {
                m_Animator.speed = m_AnimSpeedMultiplier;
            }
            else
            {
                m_Animator.speed = 1;
            }
        }


        /// <summary>
        /// Lerp clamps the forward amount, so backward input turns at stationary speed. Example
        /// with the default speeds at 60 fps: turn 1.57 and forward 0 give 180 * 1.57 / 60, about
        /// 4.7 degrees this frame. If the step would pass the target direction, facing snaps to the
        /// target instead.
        /// </summary>
        void ApplyExtraTurnRotation(Vector3 targetDir)
        {
            // help the character turn faster (this is in addition to root rotation in the animation)
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
            float deltaAngle = m_TurnAmount * turnSpeed * Time.deltaTime;
            if (Mathf.Abs(deltaAngle) > Vector3.Angle(transform.forward, targetDir))
            {
                transform.forward = targetDir;
            }
            else
            {
                transform.Rotate(0, deltaAngle, 0);
            }
        }

        // Animator Agent & NavMesh
        private Vector3 lastNormal;
        /// <summary>
        /// Replaces the Animator's own root motion. The frame's root displacement, scaled by
        /// m_MoveSpeedMultiplier, becomes a velocity whose vertical part comes from the Rigidbody.
        /// While the agent is enabled, the move is dropped when no Walkable NavMesh lies within 0.3
        /// of the target. If a NavMesh raycast toward the target hits an edge, the part along the
        /// edge normal is removed so the player slides. Without the agent, the move is applied
        /// directly.
        /// </summary>
        public void OnAnimatorMove()
        {
            //通过动画更新位置  
            if (Time.deltaTime > 0)
            {
                // Avoids dividing by a zero deltaTime.
                Vector3 v = (m_Animator.deltaPosition * m_MoveSpeedMultiplier) / Time.deltaTime;
                //保持重力
                v.y = m_Rigidbody.velocity.y;
                if (agent.enabled)
                {
                    NavMeshHit hit;
                    // The area mask holds only the Walkable area bit.
                    if (!NavMesh.SamplePosition(transform.position + v * Time.deltaTime, out hit, 0.3f, 1 << NavMesh.GetAreaFromName("Walkable")))
                    {
                        return;
                    }
                    if (!NavMesh.Raycast(transform.position, transform.position + v * Time.deltaTime, out hit, 1 << NavMesh.GetAreaFromName("Walkable")))
                    {
                        transform.position += v * Time.deltaTime;
                    }
                    else
                    {
                        //打在边缘：滑动
                        Vector3 normal = hit.normal;
                        // A zero hit normal falls back to lastNormal, the last non-zero normal
                        // seen.
                        if (Vector3.SqrMagnitude(hit.normal) == 0)
                        {
                            normal = lastNormal;
                        }
                        else
                            lastNormal = hit.normal;

                        Vector3 proj = Vector3.Project(v, normal);
                        // The slide adds a 0.0001 push along the normal and is applied only if
                        // that path also stays clear; otherwise the player does not move this
                        // frame.
                        if (!NavMesh.Raycast(transform.position, transform.position + (v - proj) * Time.deltaTime + (normal * 0.0001f), out hit, 1 << NavMesh.GetAreaFromName("Walkable")))
                        {
                            transform.position += (v - proj) * Time.deltaTime + (normal * 0.0001f);
                        }
                    }
                }
                else
                {
                    transform.position += v * Time.deltaTime;
                }
            }
        }
    }
}
