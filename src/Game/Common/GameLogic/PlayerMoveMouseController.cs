/*
 * Drives a player character by mouse. Clicks on the ground, on interactable objects and on shadow
 * gates arrive as events from the event manager and become NavMesh destinations. While the
 * animator plays walking, the character turns toward successive path corners. A separate leader
 * trigger object sits on the current target corner, and touching it advances to the next corner
 * until the last one stops the walk. Trigger enter and exit keep lists of the interact triggers
 * and gates currently touched, so a click on something already in reach starts at once, while a
 * distant one is remembered and started on arrival. Update, the trigger callbacks and the
 * interact-state and enable handlers do nothing unless mouse input is the active type.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
  using Assets.Scripts.Common;
  using Assets.Scripts.TOSWwise.AnimationEvent;
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.AI;

  /// <summary>
  /// Both required components are used throughout, through the agent and animator members.
  /// </summary>
  [RequireComponent(typeof(NavMeshAgent)), RequireComponent(typeof(Animator))]
  public class PlayerMoveMouseController : PlayerMoveController
  {
    /// <summary>
    /// While the accelerate factor is above zero, this key is added as an exception on the sibling
    /// TPlayWwiseKey, and it is removed again when the factor drops back to zero.
    /// </summary>
    private const string kWalkWwiseKey = "Footsteps_Walk";
    public GameObject debugNavPoint;
    public bool disableAccelerate;
    /// <summary>
    /// Set by MoveToPosition once an agent destination is issued, and consumed by Update when the
    /// agent has finished computing the path.
    /// </summary>
    private bool debugNavCreated;
    /// <summary>
    /// A trigger object placed on the corner being walked to; when the character's collider enters
    /// it, OnTriggerEnter moves it to the next corner.
    /// </summary>
    public GameObject navLeaderObject;
    /// <summary>
    /// Seconds of walking before the accelerate factor starts to rise.
    /// </summary>
    public float accelerateWait;
    /// <summary>
    /// Rate at which the accelerate factor rises, per second, after accelerateWait has passed.
    /// </summary>
    public float accelerateSpeed;
    /// <summary>
    /// Copy of the agent's path corners, null until the first path arrives; index 0 is the start
    /// position.
    /// </summary>
    private Vector3[] corners;
    private int nextPointIndex;
    private Vector3 curDestPos;
    private int speedHash;
    private int stopAngleHash;
    private int accelerateFactorHash;
    /// <summary>
    /// Walking timer: it counts plain seconds up to accelerateWait, then grows at accelerateSpeed
    /// until it is capped at 1 + accelerateWait, so the value fed to the animator runs from 0 to 1.
    /// </summary>
    private float accelerateCD;
    /// <summary>
    /// Last nonzero accelerate factor read from the animator, kept only to detect the transitions
    /// from zero to moving and back.
    /// </summary>
    private float m_Accelerate;
    private TPlayWwiseKey m_PlayWwiseKey;
    /// <summary>
    /// Interact triggers the character is currently inside; duplicates are never added.
    /// </summary>
    private List<GameObject> enteredTriggerObjects = new List<GameObject>();
    private List<GameObject> enteredTransGateObjects = new List<GameObject>();
    /// <summary>
    /// Set on arrival when teleport is enabled; the next Update turns it into a teleport if a
    /// teleport trigger was entered.
    /// </summary>
    private bool stopWalking;
    /// <summary>
    /// A click held back while an interaction is being closed through the back button, and resent
    /// once interactState turns false.
    /// </summary>
    private TGameObjEvent nextTriggerEvent;
    /// <summary>
    /// Object clicked while still out of reach; its interaction starts when the character enters
    /// its trigger.
    /// </summary>
    private InteractObjectEx selectedObject;
    private ShadowTransGate selectedTransGate;

    protected override void Start()
    {
      base.Start();
      this.m_PlayWwiseKey = base.GetComponent<TPlayWwiseKey>();
      this.speedHash = Animator.StringToHash("speed");
      this.stopAngleHash = Animator.StringToHash("stop angle");
      this.accelerateFactorHash = Animator.StringToHash("accelerate factor");
      // Hashes are cached once so that per-frame animator calls avoid string lookups.
      this.animator.SetFloat(this.speedHash, 100f);
      this.curDestPos = base.transform.position;
      // Handlers are registered only when the event manager exists, and OnDestroy applies the same
      // check before unregistering.
      if (TMonoSingleton<TEventManager>.GetInstance() != null)
      {
        TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_GroundClick, new GameObjEventHandler(this.OnGroundClick));
        TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractObjClick, new GameObjEventHandler(this.OnGameObjectClick));
        TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_ShadowTransGateClick, new GameObjEventHandler(this.OnShadowTransGateClick));
        TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_MouseRightButtonClick, new GameObjEventHandler(this.OnMouseRightClick));
        TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractState, new GameObjEventHandler(this.OnInteractStateChange));
        TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_EnableMoveController, new GameObjEventHandler(this.OnEnableMoveController));
      }
    }

    protected override void OnDestroy()
    {
      if (TMonoSingleton<TEventManager>.GetInstance() != null)
      {
        TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_GroundClick, new GameObjEventHandler(this.OnGroundClick));
        TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractObjClick, new GameObjEventHandler(this.OnGameObjectClick));
        TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_ShadowTransGateClick, new GameObjEventHandler(this.OnShadowTransGateClick));
        TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_MouseRightButtonClick, new GameObjEventHandler(this.OnMouseRightClick));
        TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractState, new GameObjEventHandler(this.OnInteractStateChange));
        TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_EnableMoveController, new GameObjEventHandler(this.OnEnableMoveController));
      }
      base.OnDestroy();
    }

    protected override void Update()
    {
      if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
      {
        return;
      }
      if (this.teleportProcess)
      {
        return;
      }
      // A pending teleport takes the whole frame, and base.Update is skipped. Clearing
      // enableTeleport and stopWalking keeps the coroutine from starting again on later frames.
      if (this.stopWalking && this.enterTriggerController)
      {
        base.StartCoroutine(this.TeleportToPosition(this.teleportTriggerPosition, this.teleportTriggerDirection));
        this.enableTeleport = false;
        this.stopWalking = false;
        return;
      }
      base.Update();
      // The path is read only after the agent has finished computing it (pathPending is false),
      // and only once per destination.
      if (this.debugNavCreated && !this.agent.pathPending)
      {
        // At least two corners are needed because the first target is corner 1. For example,
        // corners [start, A, B] put the leader on A and later on B.
        if (this.agent.hasPath && (this.agent.path.corners.Length > 1))
        {
          this.corners = this.agent.path.corners;
          this.debugNavCreated = false;
          this.nextPointIndex = 1;
          this.navLeaderObject.transform.position = this.corners[1];
        }
        else
        {
          // If there is no usable path, the character is marked as near, which ends the walk as if
          // it had arrived.
          this.debugNavCreated = false;
          this.animator.SetBool(this.isNearHash, true);
        }
      }
      float accelerateFactor = this.animator.GetFloat(this.accelerateFactorHash);
      // Exact comparisons with zero detect the rising and falling edges of the animator's
      // accelerate factor.
      if (this.m_Accelerate.Equals(0f) && (accelerateFactor > 0f))
      {
        this.m_Accelerate = accelerateFactor;
        if (this.m_PlayWwiseKey != null)
        {
          this.m_PlayWwiseKey.AddExceptionKey(kWalkWwiseKey);
        }
      }
      else if ((this.m_Accelerate > 0f) && accelerateFactor.Equals(0f))
      {
        this.m_Accelerate = 0f;
        if (this.m_PlayWwiseKey != null)
        {
          this.m_PlayWwiseKey.RemoveExceptionKey(kWalkWwiseKey);
        }
      }
      AnimatorStateInfo currentAnimatorStateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
      // Steering and acceleration run only while a path exists and layer 0 is in the "walk or run"
      // state; in any other case acceleration is reset.
      if ((this.corners != null) && currentAnimatorStateInfo.IsName("walk or run"))
      {
        if (!this.disableAccelerate)
        {
          // Example with accelerateWait 1 and accelerateSpeed 2: the first second only adds
          // deltaTime. After that, each frame adds deltaTime × 2, capped at 2, so the factor rises
          // from 0 to 1 over about half a second.
          if (this.accelerateCD > this.accelerateWait)
          {
            this.accelerateCD += Time.deltaTime * this.accelerateSpeed;
            this.accelerateCD = Mathf.Min((float) (1f + this.accelerateWait), this.accelerateCD);
            this.animator.SetFloat(this.accelerateFactorHash, this.accelerateCD - this.accelerateWait);
          }
          else
          {
            this.accelerateCD += Time.deltaTime;
          }
        }
        // The direction to the target corner is flattened to the horizontal plane, so slopes don't
        // tilt the character.
        Vector3 toNextPoint = this.corners[this.nextPointIndex] - base.transform.position;
        toNextPoint.y = 0f;
        Vector3 destDir = toNextPoint.normalized;
        Vector3 axis = new Vector3();
        float angle = 0f;
        this.GetAngleAxisFromDestDir(destDir, out angle, out axis);
        // Each frame turns by a quarter of the remaining angle, capped at 360° per second. For a
        // remaining 40° at 60 fps, the quarter is 10°, the cap is 6°, and the character turns by
        // 6°.
        angle *= 0.25f;
        float step = 360f * Time.deltaTime;
        if (step >= angle)
        {
          step = angle;
        }
        Quaternion quaternion = Quaternion.AngleAxis(step, axis);
        // Multiplying on the right applies the turn in the character's local frame.
        base.transform.rotation = base.transform.rotation * quaternion;
      }
      else
      {
        this.accelerateCD = 0f;
        this.animator.SetFloat(this.accelerateFactorHash, 0f);
      }
      if (currentAnimatorStateInfo.IsName("end walk from idle"))
      {
        this.animator.SetBool(this.isNearHash, false);
      }
      // The global time scale is overwritten every mouse-mode frame from the inherited timeScale
      // value.
      Time.timeScale = this.timeScale;
    }

    protected override void OnTriggerEnter(Collider other)
    {
      if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
      {
        return;
      }
      base.OnTriggerEnter(other);
      // An entered interact trigger notifies its parent's InteractObjectEx, and the object's
      // interaction starts if that object was the one selected by a click.
      if (other.gameObject.CompareTag("InteractTrigger"))
      {
        if ((other.gameObject.transform.parent != null) && (other.gameObject.transform.parent.gameObject != null))
        {
          InteractObjectEx component = other.gameObject.transform.parent.gameObject.GetComponent<InteractObjectEx>();
          if (component != null)
          {
            component.EnterInteractObject();
          }
        }
        if ((this.selectedObject != null) && (this.selectedObject.interactTrigger == other.gameObject))
        {
          TeleportDestPosController controller = this.selectedObject.GetComponent<TeleportDestPosController>();
          if (controller != null)
          {
            controller.SetPlayer(base.gameObject);
          }
          // The selection is cleared after starting, so a later re-entry into the same trigger
          // doesn't start the interaction again.
          this.curInteractObject = this.selectedObject.gameObject;
          this.animator.SetBool(this.isNearHash, true);
          this.selectedObject.StartInteract();
          this.selectedObject = null;
        }
        if (!this.enteredTriggerObjects.Contains(other.gameObject))
        {
          this.enteredTriggerObjects.Add(other.gameObject);
        }
      }
      else if (other.gameObject.CompareTag("ShadowTransGate"))
      {
        // A gate clicked earlier starts its shadow transfer as soon as the character reaches it.
        if ((this.selectedTransGate != null) && (this.selectedTransGate.gameObject == other.gameObject))
        {
          this.StartTransferShadowProcess(this.selectedTransGate);
          this.selectedTransGate = null;
        }
        if (!this.enteredTransGateObjects.Contains(other.gameObject))
        {
          this.enteredTransGateObjects.Add(other.gameObject);
        }
      }
      // Reaching the leader moves it to the next corner. When it already sits on the last corner,
      // ArrivedLastCorner stops the walk.
      if (other.gameObject == this.navLeaderObject)
      {
        if (this.nextPointIndex < (this.corners.Length - 1))
        {
          this.nextPointIndex++;
          other.gameObject.transform.position = this.corners[this.nextPointIndex];
        }
        else
        {
          this.ArrivedLastCorner();
        }
      }
    }

    protected override void OnTriggerExit(Collider other)
    {
      if (!TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
      {
        return;
      }
      base.OnTriggerExit(other);
      if (other.gameObject.CompareTag("InteractTrigger"))
      {
        if ((other.gameObject.transform.parent != null) && (other.gameObject.transform.parent.gameObject != null))
        {
          InteractObjectEx component = other.gameObject.transform.parent.gameObject.GetComponent<InteractObjectEx>();
          if (component != null)
          {
            component.ExitInteractObject();
          }
        }
        // Removing a trigger that isn't in the list does nothing.
        this.enteredTriggerObjects.Remove(other.gameObject);
      }
      else if (other.gameObject.CompareTag("ShadowTransGate"))
      {
        this.enteredTransGateObjects.Remove(other.gameObject);
      }
    }

    /// <summary>
    /// Returns the corner being walked to while nextPointIndex is in the range [1, corners.Length).
    /// Otherwise it returns false and a zero vector.
    /// </summary>
    public bool GetNextNavPoint(out Vector3 pos)
    {
      if ((this.nextPointIndex >= 1) && (this.nextPointIndex < this.corners.Length))
      {
        pos = this.corners[this.nextPointIndex];
        return true;
      }
      pos = Vector3.zero;
      return false;
    }

    private float GetTurnAngle()
    {
      Vector3 from = new Vector3(this.corners[this.nextPointIndex].x - base.transform.position.x, 0f, this.corners[this.nextPointIndex].z - base.transform.position.z).normalized;
      // Signed angle in degrees between the facing direction and the flattened direction to the
      // target corner. Acos gives radians from 0 to π, 57.29578 is 180/π, and GetTurnCrossDir
      // supplies the side.
      float angle = this.GetTurnCrossDir(from) * Mathf.Acos(Vector3.Dot(base.transform.forward, from)) * 57.29578f;
      return angle;
    }

    private void ArrivedLastCorner()
    {
      if (this.enableTeleport)
      {
        this.stopWalking = true;
      }
      this.animator.SetBool(this.isNearHash, true);
      // The leader is lifted 3 units above the character, off the finished path.
      this.navLeaderObject.transform.position = base.transform.position + (Vector3.up * 3f);
    }

    /// <summary>
    /// Used when the click lands within moveThreshold; no path is requested, and the animator only
    /// gets the stop angle toward the point.
    /// </summary>
    private void EndWalkVeryNear(Vector3 hitPoint)
    {
      if (this.enableTeleport)
      {
        this.stopWalking = true;
      }
      this.animator.SetBool(this.isNearHash, true);
      this.SetStopAngle(hitPoint);
    }

    private void SetStopAngle(Vector3 destinyPos)
    {
      Vector3 from = new Vector3(destinyPos.x - base.transform.position.x, 0f, destinyPos.z - base.transform.position.z).normalized;
      // Same formula as GetTurnAngle, aimed at the given point. A target straight to one side
      // gives a dot of 0 and acos of π/2, which is 90° with the side's sign.
      float angle = this.GetTurnCrossDir(from) * Mathf.Acos(Vector3.Dot(base.transform.forward, from)) * 57.29578f;
      this.animator.SetFloat(this.stopAngleHash, angle);
    }

    private void MoveToPosition(Vector3 destPos)
    {
      this.curDestPos = destPos;
      // Every move request allows a teleport on arrival; ArrivedLastCorner and EndWalkVeryNear
      // read this flag.
      this.enableTeleport = true;
      NavMeshHit hit;
      // Squared horizontal distances avoid a square root. With moveThreshold 0.5 and an offset of
      // 0.3 in both x and z, 0.18 < 0.25, so the character ends the walk in place.
      if (((((destPos.x - base.transform.position.x) * (destPos.x - base.transform.position.x)) + ((destPos.z - base.transform.position.z) * (destPos.z - base.transform.position.z))) < (this.moveThreshold * this.moveThreshold)))
      {
        this.EndWalkVeryNear(destPos);
      }
      else
      {
        // The point is snapped to the Walkable area, first within 1.5 units and then within 15. If
        // neither search finds a point, no new destination is set.
        if (NavMesh.SamplePosition(destPos, out hit, 1.5f, 1 << NavMesh.GetAreaFromName("Walkable")))
        {
          this.debugNavCreated = true;
        }
        else if (NavMesh.SamplePosition(destPos, out hit, 15f, 1 << NavMesh.GetAreaFromName("Walkable")))
        {
          this.debugNavCreated = true;
        }
        if (this.debugNavCreated)
        {
          this.agent.destination = hit.position;
          // A new destination clears the near flag, so the walk animation can start, and resets
          // the up/down crossing state.
          this.doesBeginCrossingUpDown = false;
          this.animator.SetBool(this.isNearHash, false);
        }
      }
    }

    private void OnGroundClick(TGameObjEvent eventData)
    {
      if (this.teleportProcess)
      {
        return;
      }
      // During an interaction, a ground click can only close the interaction, and only if the back
      // button is active and the object allows auto exit. The click itself is stored and replayed
      // afterwards.
      if (this.interactState)
      {
        if (TMonoSingleton<TUIManager>.instance.uibackManager.activeBackButton && (this.curInteractObject != null))
        {
          InteractObjectEx component = this.curInteractObject.GetComponent<InteractObjectEx>();
          if (component && component.enableAutoExit)
          {
            this.nextTriggerEvent = eventData;
            TMonoSingleton<TUIManager>.instance.uibackManager.BackCallback();
          }
        }
      }
      else if (this.disableMoveControllerFlag == 0)
      {
        this.selectedObject = null;
        this.selectedTransGate = null;
        if (!this.TestIfFrightened())
        {
          GroundClickEvent clickEvent = (GroundClickEvent) eventData;
          if ((this.moveMode == MoveMode.MouseMode) || (this.moveMode == MoveMode.InclineMode))
          {
            this.MoveToPosition(clickEvent.sourcePosition);
          }
          else if (this.moveMode == MoveMode.ShadowMode)
          {
            // In shadow mode, the clicked point is first mapped onto the shadow path before
            // moving.
            ShadowPathWayPoints component = this.shadowPath.GetComponent<ShadowPathWayPoints>();
            if (component)
            {
              Vector3 destPos = component.TransShadowPathPoint(clickEvent.sourcePosition);
              this.MoveToPosition(destPos);
            }
          }
        }
      }
    }

    private void OnGameObjectClick(TGameObjEvent eventData)
    {
      if (this.teleportProcess)
      {
        return;
      }
      InteractObjClickEvent clickEvent = (InteractObjClickEvent) eventData;
      if (clickEvent.interactObject != null)
      {
        // While interacting, clicking a different object closes the current interaction and defers
        // the click. Clicking the same object sends its state machine the operate event instead.
        if (this.interactState)
        {
          if (this.curInteractObject != null)
          {
            if (clickEvent.interactObject != this.curInteractObject)
            {
              if (TMonoSingleton<TUIManager>.instance.uibackManager.activeBackButton)
              {
                InteractObjectEx component = this.curInteractObject.GetComponent<InteractObjectEx>();
                if (component && component.enableAutoExit)
                {
                  this.nextTriggerEvent = eventData;
                  TMonoSingleton<TUIManager>.instance.uibackManager.BackCallback();
                }
              }
            }
            else
            {
              PlayMakerFSM component = this.curInteractObject.GetComponent<PlayMakerFSM>();
              if (component)
              {
                component.SendEvent("INTERACT OPERATE");
              }
            }
          }
        }
        else if (this.disableMoveControllerFlag == 0)
        {
          InteractObjectEx objectEx = clickEvent.interactObject.GetComponent<InteractObjectEx>();
          // The character walks to the object's interact trigger rather than to the object itself,
          // unless it is frightened.
          if (!this.TestIfFrightened() && (objectEx.interactTrigger != null))
          {
            if ((this.moveMode == MoveMode.MouseMode) || (this.moveMode == MoveMode.InclineMode))
            {
              this.MoveToPosition(objectEx.interactTrigger.gameObject.transform.position);
            }
            else if (this.moveMode == MoveMode.ShadowMode)
            {
              ShadowPathWayPoints component = this.shadowPath.GetComponent<ShadowPathWayPoints>();
              if (component)
              {
                Vector3 destPos = component.TransShadowPathPoint(objectEx.interactTrigger.gameObject.transform.position);
                this.MoveToPosition(destPos);
              }
            }
          }
          if ((objectEx != null) && (objectEx.interactTrigger != null))
          {
            // A deactivated trigger is dropped from the entered list, so it can't count as already
            // reached.
            if (!objectEx.interactTrigger.activeSelf)
            {
              this.enteredTriggerObjects.Remove(objectEx.interactTrigger);
            }
            this.selectedObject = objectEx;
            // If the character is already inside the trigger, the interaction starts now;
            // otherwise the object stays selected until OnTriggerEnter.
            if (this.enteredTriggerObjects.Contains(objectEx.interactTrigger))
            {
              TeleportDestPosController controller = objectEx.GetComponent<TeleportDestPosController>();
              if (controller != null)
              {
                controller.SetPlayer(base.gameObject);
              }
              this.curInteractObject = this.selectedObject.gameObject;
              this.animator.SetBool(this.isNearHash, true);
              objectEx.StartInteract();
              UnityEngine.Debug.Log(string.Concat(new object[] { "[Start Interact]objName: ", objectEx.name, "; disableMoveControllerFlag: ", this.disableMoveControllerFlag }));
              this.selectedObject = null;
            }
          }
        }
        else
        {
          // With movement disabled, a click starts an interaction only when the character already
          // stands in the object's trigger; it never walks.
          InteractObjectEx clickedObject = clickEvent.interactObject.GetComponent<InteractObjectEx>();
          if (((clickedObject != null) && (clickedObject.interactTrigger != null)) && this.enteredTriggerObjects.Contains(clickedObject.interactTrigger))
          {
            this.curInteractObject = clickedObject.gameObject;
            this.animator.SetBool(this.isNearHash, true);
            clickedObject.StartInteract();
            UnityEngine.Debug.Log(string.Concat(new object[] { "[Start Interact]objName: ", clickedObject.name, "; disableMoveControllerFlag: ", this.disableMoveControllerFlag }));
            this.selectedObject = null;
          }
        }
      }
    }

    private void OnShadowTransGateClick(TGameObjEvent eventData)
    {
      if (!this.teleportProcess)
      {
        ShadowTransGateClickEvent gateEvent = eventData as ShadowTransGateClickEvent;
        if (gateEvent.shadowTransGate)
        {
          ShadowTransGate component = gateEvent.shadowTransGate.GetComponent<ShadowTransGate>();
          if (component != null)
          {
            if (!this.TestIfFrightened())
            {
              // The walk toward the gate is skipped when frightened, but the gate is still
              // selected, so it triggers if the character is already there.
              this.MoveToPosition(component.transform.position);
            }
            this.selectedTransGate = component;
            if (this.enteredTransGateObjects.Contains(component.gameObject))
            {
              this.StartTransferShadowProcess(component);
              this.selectedTransGate = null;
            }
          }
        }
      }
    }

    private void OnMouseRightClick(TGameObjEvent eventData)
    {
      // A right click closes the current interaction only when the back button is active and the
      // object allows right-click exit.
      if (this.interactState && (TMonoSingleton<TUIManager>.instance.uibackManager.activeBackButton && (this.curInteractObject != null)))
      {
        InteractObjectEx component = this.curInteractObject.GetComponent<InteractObjectEx>();
        if (component && component.enableRMouseClickExit)
        {
          TMonoSingleton<TUIManager>.instance.uibackManager.BackCallback();
        }
      }
    }

    private void OnInteractStateChange(TGameObjEvent eventData)
    {
      if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
      {
        InteractStateEvent stateEvent = (InteractStateEvent) eventData;
        this.interactState = stateEvent.enableInteractState;
        // When the interaction ends, the deferred click is sent back through the event manager.
        // Since interactState is now false, its handler takes the movement branch.
        if (!this.interactState && (this.nextTriggerEvent != null))
        {
          TMonoSingleton<TEventManager>.GetInstance().SendEvent(this.nextTriggerEvent);
          this.nextTriggerEvent = null;
        }
        // Attention and interact hints are shown only outside an interaction.
        this.ActiveAttentionHintController(!this.interactState);
        this.ActiveInteractHintController(!this.interactState);
      }
    }

    private void OnEnableMoveController(TGameObjEvent eventData)
    {
      if (TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Mouse))
      {
        EnableMoveControllerEvent enableEvent = eventData as EnableMoveControllerEvent;
        if (enableEvent.enableMoveCtrl)
        {
          // Only the ControllerMoveable bit is toggled, and the other disable bits are kept. If
          // another bit is still set, enabling leaves the flag nonzero, so the character still
          // stops and clicks don't move it.
          this.disableMoveControllerFlag &= ~((int) MoveControllerDisableFlag.ControllerMoveable);
        }
        else
        {
          this.disableMoveControllerFlag |= (int) MoveControllerDisableFlag.ControllerMoveable;
        }
        if (this.disableMoveControllerFlag != 0)
        {
          this.animator.SetBool(this.isNearHash, true);
        }
      }
    }
  }
}
