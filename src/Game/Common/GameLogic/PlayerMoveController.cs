/*
 * Drives a player character that can switch between a normal body and a shadow form by passing
 * through gate triggers. It also runs random idle animation variants, attention hints on nearby
 * interactable objects, and a look-at target. Trigger callbacks and StartTransferShadowProcess
 * start coroutines that do the switch. Depending on whether a ShadowCasterObject is present, each
 * switch either fades a separator line or fades the "_U" value on every renderer material; it may
 * then relocate or turn the player, send ShadowSwitchEvent and InteractStateEvent messages, and
 * set the move mode. The shadowState, shadowTransState, moveMode, shadowPath and transferTargetPos
 * fields are shared by all these paths. Start must run before the other members, because it caches
 * the components, animator hashes and renderers they read, and it registers event listeners that
 * OnDestroy removes.
 */
using Assets.Scripts.Common;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.PostProcessing;
using RootMotion.FinalIK;

namespace Assets.Scripts.Game.Common.GameLogic
{
	/// <summary>
	/// The required components are fetched by GetComponent in Start without null checks, so
	/// declaring them here makes Unity add them when the script is attached.
	/// </summary>
	[RequireComponent (typeof(NavMeshAgent))]
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(GrounderFBBIK))]
	[RequireComponent(typeof(FullBodyBipedIK))]
	[RequireComponent(typeof(LookAtIK))]
	public class PlayerMoveController : MonoBehaviour {
		/// <summary>
		/// Each member is a distinct power of two, so several reasons can be OR-ed into one int
		/// such as disableMoveControllerFlag and tested independently.
		/// </summary>
		public enum DisableMoveCtrlFlag
		{
			Movement = 1,
			InputCtrl = 1 << 1,
			UIOperation = 1 << 2,
		};

		/// <summary>
		/// Chooses which gate component the trigger-driven TransToShadow/TransFromShadow coroutines
		/// cast to, and so whether they relocate the player, walk to a safe spot, or only fade.
		/// </summary>
		private enum TransGateType
		{
			TransferGate,
			TeleportGate,
			SingleTransGate
		};
		/// <summary>
		/// Reset to false at the end of Start.
		/// </summary>
		public bool enterTriggerController { get; set;}
		public Vector3 teleportTriggerPosition { get; set; }
		public Vector3 teleportTriggerDirection { get; set; }
		public GameObject currentInteractObject
		{
			get { return curInteractObject; }
		}
		/// <summary>
		/// Helper object carrying its own NavMeshAgent; TeleportToDestTransGate briefly activates
		/// it at a destination so the agent snaps that point onto the nav mesh, then reads the
		/// position back and deactivates it.
		/// </summary>
		public GameObject navAgentObject;

		public float turnSpeedOnStair;
		public float stopThresholdOnStair;

		public float timeScale =1f;
		public float moveThreshold = 0.5f;

		/// <summary>
		/// Together with highLightRange this forms a hysteresis band: a hint turns on below
		/// highLightDistance and turns off only at highLightDistance + highLightRange or more, e.g.
		/// with 5 and 2 it switches on under 5 and off at 7, so it does not flicker at the edge.
		/// </summary>
		public float highLightDistance = 5.0f;
		public float highLightRange = 2.0f;
		/// <summary>
		/// Full width of the view cone in degrees; Start keeps the cosine of half of it, so 120
		/// becomes cos 60° = 0.5, and an object counts as in view when the dot of the flat forward
		/// and the flat direction to it is at least 0.5.
		/// </summary>
		public float lookAngle = 120.0f;
		/// <summary>
		/// Start stores the tangent of this angle in tagPitchRatio.
		/// </summary>
		public float pitchAngle = 30.0f;
		/// <summary>
		/// Height added to the flat look-at target so the LookAtIK point sits at body height
		/// instead of at the feet.
		/// </summary>
		public float bodyHeight = 1.2f;

		/// <summary>
		/// Fraction of the starting gap that each material fade step adds: fading "_U" from 0 to 1
		/// with 0.1 adds 0.1 per step, so about 10 steps, each separated by shadowStepTime (0.05
		/// s), giving roughly half a second.
		/// </summary>
		public float shadowTransStep = 0.1f;
		public float shadowStepTime = 0.05f;
		/// <summary>
		/// Multiplier for the per-second rate of the separator-line fade: the rate is (final -
		/// start) * shadowTransSpeed, so from 1 to 0 with a value of 1 the line moves -1 per second
		/// and takes about one second.
		/// </summary>
		public float shadowTransSpeed = 1.0f;
		/// <summary>
		/// Linear and angular speeds used when the player is slid and turned into place in
		/// TeleportSafePosition and TeleportAndTransShadowFadeOut.
		/// </summary>
		public float adjPosSpeedPerSec = 1.0f;
		public float adjRotSpeedPerSec = 180.0f;
		/// <summary>
		/// teleportDelayTime is the wait before TeleportToPosition starts moving; teleportTime is
		/// how long TeleportToDestTransGate glides the player to the destination, with values of
		/// 0.001 or less making it snap.
		/// </summary>
		public float teleportDelayTime = 0.5f;
		public float teleportTime = 0.5f;

		/// <summary>
		/// Filled in Start from every child Renderer; the fades read "_U" only from element 0 and
		/// take it as the current value for all renderers, so at least one renderer must exist.
		/// </summary>
		private Renderer[] meshRenderers;
		public TransferEffectController effectController;
		public Transform lookAtPoint;
		public Transform timelineTrans;
		/// <summary>
		/// Set to the gate when TransToShadow(ShadowTransGate) completes and cleared when
		/// TransFromShadow(ShadowTransGate) completes; the playerShadowState setter uses it to
		/// restart camera effects and find the shadow path.
		/// </summary>
		public ShadowTransGate bindShadowTransGate {get; set;}
		/// <summary>
		/// Switches the shadow state directly, without running any transfer coroutine; assigning
		/// the current value does nothing.
		/// </summary>
		public bool playerShadowState
		{
			get {
				return shadowState;
			}
			set {
				if (shadowState == value)
					return;
				// Runs first so every registered gate has its transferable flag updated before the
				// camera and rendering changes below.
				SetShadowState(value);
				if (value) {
					if (bindShadowTransGate) {
						// The camera effects are started only when a gate is bound, because their
						// origin and profile come from that gate's projector and sampleProfile.
						if (null != Camera.main.GetComponent<VibrateEffect>()) {
							Camera.main.GetComponent<VibrateEffect>().enabled = true;
							Camera.main.GetComponent<VibrateEffect>().StartVibrate (bindShadowTransGate.shadowProjector.transform.position);
						}

						if (null != Camera.main.GetComponent<PostProcessingBehaviour> () && null != bindShadowTransGate.sampleProfile) {
							Camera.main.GetComponent<PostProcessingBehaviour> ().enabled = true;
							Camera.main.GetComponent<PostProcessingBehaviour> ().StartPostProcess (bindShadowTransGate.sampleProfile);
						}
						// Prefers the gate's own active path and falls back to the one on a
						// teleport gate's destination; stays null when neither exists.
						shadowPath = GetShadowPathGameObj (bindShadowTransGate);
					}
				} else {
					if (null != Camera.main.GetComponent<VibrateEffect>()) {
						Camera.main.GetComponent<VibrateEffect>().EndVibrate ();
					}
					if (null != Camera.main.GetComponent<PostProcessingBehaviour> ()) {
						Camera.main.GetComponent<PostProcessingBehaviour> ().EndPostProcess ();
					}
				}
				if (shadowCasterObj != null) {
					// 0 in shadow form and 1 in normal form, the same end values that the
					// separator-line fades in the coroutines aim for.
					shadowCasterObj.seperatorLine = value ? 0f : 1f;
				}

				if (value) {
					// Clears the bit of the "girl" layer from the main camera's mask, so that
					// layer stops rendering in shadow form; the else branch sets the bit again.
					Camera.main.cullingMask &= ~(1<<LayerMask.NameToLayer("girl"));
					moveMode = MoveMode.ShadowMode;
				} else {
					Camera.main.cullingMask |= 1<<LayerMask.NameToLayer("girl");
					moveMode = MoveMode.NormalMode;
				}
			}
		}

		/// <summary>
		/// Returns the same value as the playerShadowState getter without going through the
		/// property.
		/// </summary>
		public bool CheckShadowState () {
			return shadowState;
		}

		public bool isInteractState
		{
			get { return interactState; }
			set { interactState = value; }
		}

		/// <summary>
		/// True during both the delay phase and the movement phase of TeleportToPosition.
		/// </summary>
		public bool triggerTeleportProcess
		{
			get { return teleportProcess || delayWaitProcess; }
		}

		/// <summary>
		/// Only y is ever set, to bodyHeight, so adding it lifts a ground position to body height.
		/// </summary>
		private Vector3 targetPosOffset = Vector3.zero;
		protected NavMeshAgent agent;                        // Reference to the nav mesh agent.
		protected Animator animator;                        // Reference to the player's animator component.
		private GrounderFBBIK grounderIK;
		private FullBodyBipedIK fullBodyIK;
		private Vector3 curTargetPos = Vector3.zero;
		protected int disableMoveControllerFlag = 0;		// whether to disable the PlayerMoveController behaviour;
		protected bool enableTeleport = true;
		/// <summary>
		/// Both set together by CaculateOffMeshLinkInfo.
		/// </summary>
		protected bool doesBeginCrossingUpDown = false;
		protected bool interactState = false;
		protected GameObject curInteractObject = null;
		private Vector3 linkEndPos;

		protected int	isNearHash;
		protected int	forwardHash;
		protected int	walkSpeedHash;
		private int		idleSelectorHash;
		private int		isIdleForIKHash;
		/// <summary>
		/// Inclusive range, counted in idle animation loops, from which Update draws how many loops
		/// to wait before playing another idle variant.
		/// </summary>
		public int		idleWaitMinCycle;
		public int		idleWaitMaxCycle;
		private int		idleWaitCycle;
		/// <summary>
		/// 0 means no variant has played yet; otherwise the last variant is excluded from the next
		/// random pick so the same one is not played twice in a row.
		/// </summary>
		private int		lastIdleSelectorValue = 0;
		/// <summary>
		/// Baseline in the Idle state's normalized time (whole loops elapsed) from which the idle
		/// wait is counted.
		/// </summary>
		private float	lastNormalizedTime = 0.0f;

		private bool isPickingUp = false;
		public bool stopIdleRandomise;

		/// <summary>
		/// alphaBlendMat replaces every renderer material during FadeOutProgress; originalMats
		/// holds the materials that FadeInProgress puts back, and fadeStart is the fully visible
		/// opacity.
		/// </summary>
		public Material alphaBlendMat;
		public float fadeStart;
		private Material[] originalMats;
		/// <summary>
		/// Animator speed saved when a shadow switch starts and restored when it ends.
		/// </summary>
		private float prevAnimSpeed;

		/// <summary>
		/// Optional; when it is present the fades drive its seperatorLine, and when it is absent
		/// they drive the "_U" float on the renderer materials and change shadow casting modes
		/// instead.
		/// </summary>
		private Assets.Scripts.Common.ShadowCasterObject shadowCasterObj;
		/// <summary>
		/// Local offset from the player where transfer particles spawn; rotated by the player's
		/// rotation before use.
		/// </summary>
		private Vector3 effectRelPos = Vector3.zero;
		private Quaternion effectRelRot;
		private LookAtIK lookIK;
		/// <summary>
		/// cosHalfAngle and tagPitchRatio are derived once in Start from lookAngle and pitchAngle,
		/// so later inspector changes to those angles have no effect.
		/// </summary>
		private float cosHalfAngle;
		private float tagPitchRatio;
		/// <summary>
		/// Object currently chosen as the look target; it persists between frames and gets first
		/// claim on the look cone in UpdateInteractObjects.
		/// </summary>
		private InteractObjectEx lookAtObject;

		private InteractionSystem interactSystem;

		protected bool shadowState;
		protected GameObject shadowPath;
		/// <summary>
		/// True while a gate transfer coroutine runs; OnTriggerEnter and StartTransferShadowProcess
		/// refuse to start another transfer while it is set.
		/// </summary>
		protected bool shadowTransState;
		protected MoveMode moveMode;
		protected NarrowPathWayPoints narrowPath;
		protected float inclineAngle;
		protected Quaternion inclineRotation;
		/// <summary>
		/// Where the player should end up after a trigger gate transfer; it is written in
		/// OnTriggerEnter and read by TeleportSafePosition.
		/// </summary>
		private Vector3 transferTargetPos;
		protected bool teleportProcess;
		protected bool delayWaitProcess;
		/// <summary>
		/// Cleared when a ShadowTransGate transfer begins and set by ShadowGate; the transfer
		/// coroutines wait on it for at most five seconds.
		/// </summary>
		private bool startShadowTransProc;

		/// <summary>
		/// Produces a positive angle and an axis that turn the current forward onto destDir.
		/// FromToRotation between nearly opposite vectors (dot below -0.9) has no stable axis, so
		/// it measures from the side vector that points towards destDir and adds the quarter turn.
		/// Example: destDir straight behind gives a dot with right of 0, so right is used; right to
		/// back is 90° about +y, plus 90 gives 180° about +y.
		/// </summary>
		protected void GetAngleAxisFromDestDir (Vector3 destDir, out float rotAngle, out Vector3 rotAxis) {
			if (Vector3.Dot (transform.forward, destDir) < -0.9f) {
				// nearly opposite direction: rotate from the side axis, then add the quarter turn
				Vector3 sideDir = Vector3.Dot (transform.right, destDir) < 0.0f ? -transform.right : transform.right;
				Quaternion.FromToRotation (sideDir, destDir).ToAngleAxis (out rotAngle, out rotAxis);
				AdjustAxisAngle (ref rotAngle, ref rotAxis);
				rotAngle += 90.0f;
			} else {
				Quaternion.FromToRotation (transform.forward, destDir).ToAngleAxis (out rotAngle, out rotAxis);
				AdjustAxisAngle (ref rotAngle, ref rotAxis);
			}
		}

		/// <summary>
		/// Coroutine in three phases that puts the player at destPos facing destDir. First it waits
		/// teleportDelayTime, giving up if CheckMovingState reports movement input. It then turns
		/// on the spot, walks in a straight line, and finally turns towards destDir while covering
		/// the last stretch. teleportProcess and delayWaitProcess expose which phase is running
		/// through triggerTeleportProcess.
		/// </summary>
		protected IEnumerator TeleportToPosition (Vector3 destPos, Vector3 destDir) {
			bool teleportBreak = false;
			delayWaitProcess = true;
			float waitTime = 0.0f;
			while (waitTime < teleportDelayTime) {
				if (CheckMovingState ()) {
					teleportBreak = true;
					break;
				}
				waitTime += Time.deltaTime;
				yield return null;
			}
			delayWaitProcess = false;
			if (teleportBreak) {
				Debug.Log ("[TeleportToPosition][Break]");
				yield break;
			}

			Debug.Log ("[TeleportToPosition][Start]");
			teleportProcess = true;
			const float rotSpeedPerSecond = 360.0f;
			const float moveSpeedPerSecond = 0.5f;
			// Half a second of travel at the fixed walk speed, 0.25 units, is close enough to skip
			// turning and to end the straight walk.
			float stopDistance = moveSpeedPerSecond * 0.5f;
			animator.SetBool ("teleportPos", true);
			animator.SetFloat ("forwardSpeed", 1.0f);
			Debug.Log ("[TeleportToPosition]teleportPos: true");
			// Flattens the target to the player's height so every movement below stays horizontal.
			destPos.y = transform.position.y;

			Vector3 moveDir;
			float moveLen;
			float rotAngle;
			Vector3 rotAxis;
			float curAngle;
			// turn towards the destination
			while (true) {
				moveDir = destPos - transform.position;
				moveDir.y = 0.0f;
				if (moveDir.magnitude <= stopDistance)
					break;
				moveDir.Normalize ();
				// The angle is measured again each frame from the current facing and a step is
				// applied on top, so the turn follows the target even if the player drifts.
				GetAngleAxisFromDestDir (moveDir, out rotAngle, out rotAxis);
				curAngle = rotSpeedPerSecond * Time.deltaTime;
				if (curAngle >= rotAngle) {
					// When this frame's step covers the remaining angle, the facing snaps exactly
					// onto the flat target direction instead of overshooting.
					transform.rotation = Quaternion.FromToRotation (Vector3.forward, moveDir);
					break;
				}
				transform.rotation *= Quaternion.AngleAxis (curAngle, rotAxis);
				yield return null;
			}

			// walk towards the destination
			moveDir = destPos - transform.position;
			moveDir.y = 0.0f;
			// The length is taken once and counted down, without re-aiming; e.g. 2 units at 0.5
			// per second stops when 0.25 or less remains, after about 3.5 seconds.
			moveLen = moveDir.magnitude;
			moveDir.Normalize ();
			float moveStep;
			while (moveLen > stopDistance) {
				moveStep = moveSpeedPerSecond * Time.deltaTime;
				transform.position += moveDir * moveStep;
				moveLen -= moveStep;
				yield return null;
			}

			// face the destination direction while finishing the move
			Quaternion orgRot = transform.rotation;
			// Sets forwardSpeed to -1 when the final facing points against the direction just
			// walked.
			if (Vector3.Dot (moveDir, destDir) < 0.0f)
				animator.SetFloat ("forwardSpeed", -1.0f);
			// Unlike the first turn, this angle is measured once and the rotation is rebuilt each
			// frame as orgRot plus the accumulated angle, so the turn amount is fixed from the
			// start.
			GetAngleAxisFromDestDir (destDir, out rotAngle, out rotAxis);
			curAngle = 0.0f;
			bool rotMatch = false;
			bool posMatch = false;
			while (true) {
				if (!rotMatch) {
					curAngle += rotSpeedPerSecond * Time.deltaTime;
					if (curAngle >= rotAngle) {
						transform.rotation = Quaternion.FromToRotation (Vector3.forward, destDir);
						rotMatch = true;
					} else {
						transform.rotation = orgRot * Quaternion.AngleAxis (curAngle, rotAxis);
					}
				}
				if (!posMatch) {
					moveDir = destPos - transform.position;
					moveDir.y = 0.0f;
					moveLen = moveDir.magnitude;
					moveDir.Normalize ();
					moveStep = moveSpeedPerSecond * Time.deltaTime;
					// Rotation and position finish independently; the loop ends only when both
					// have snapped to their targets.
					if (moveStep >= moveLen) {
						transform.position = destPos;
						posMatch = true;
					} else {
						transform.position += moveDir * moveStep;
					}
				}
				if (rotMatch && posMatch)
					break;
				yield return null;
			}
			// Clears every parameter this coroutine or normal movement may have set, so the
			// animator returns to a still idle.
			animator.SetFloat ("forwardSpeed", 0.0f);
			animator.SetBool ("teleportPos", false);
			Debug.Log ("[TeleportToPosition]teleportPos: false");
			animator.SetFloat ("Forward", 0.0f);
			animator.SetFloat ("Turn", 0.0f);
			animator.SetFloat ("walkSpeed", 0.0f);
			teleportProcess = false;
			Debug.Log ("[TeleportToPosition][Stop]");
		}

		/// <summary>
		/// Keeps only a rotation about the world up axis; the inclineAngle field itself is not
		/// written.
		/// </summary>
		public void SetInclineAngle (float angle) {
			inclineRotation = Quaternion.AngleAxis (angle, Vector3.up);
		}

		public void SetMoveMode (MoveMode mode) {
			moveMode = mode;
		}

		/// <summary>
		/// True only while the animator is still in Idle but Forward has already risen to 0.1 or
		/// more, meaning movement has been requested; in any other state, walking included, it
		/// returns false.
		/// </summary>
		public bool CheckMovingState () {
			if (animator != null && animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				if (animator.GetFloat (forwardHash) >= 0.1f)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Caches components and animator parameter hashes, places the look-at point, registers
		/// nine event listeners, records the original materials and forces the gates' shadow flags
		/// to the normal state. Every later method relies on these caches, and timelineTrans must
		/// be assigned because it is deactivated here.
		/// </summary>
		protected virtual void Start () 
		{
			agent = GetComponent<NavMeshAgent>();
			animator = GetComponent<Animator>();
			grounderIK = GetComponent<GrounderFBBIK>();
			fullBodyIK = GetComponent<FullBodyBipedIK>();
			shadowCasterObj = GetComponent<ShadowCasterObject>();
			isNearHash = Animator.StringToHash("is near");
			forwardHash = Animator.StringToHash ("Forward");
			idleSelectorHash = Animator.StringToHash ("idle selector");
			isIdleForIKHash = Animator.StringToHash ("is idle for ik");
			walkSpeedHash = Animator.StringToHash ("walkSpeed");
			animator.SetFloat (walkSpeedHash, 0.0f);
			prevAnimSpeed = animator.speed;
			
			// With lookAngle 120 and pitchAngle 30 this gives cosHalfAngle = cos 60° = 0.5 and
			// tagPitchRatio = tan 30° ≈ 0.577.
			cosHalfAngle = Mathf.Cos (Mathf.Deg2Rad * lookAngle * 0.5f);
			tagPitchRatio = Mathf.Tan (Mathf.Deg2Rad * pitchAngle);
			lookIK = GetComponent<LookAtIK> ();

			if (lookAtPoint != null) {
				Vector3 curPos = transform.position;
				Vector3 planeForward = transform.forward;
				planeForward.y = 0;
				planeForward.Normalize ();
				targetPosOffset.y = bodyHeight;
				// Starts the look target 2 units ahead on the flattened forward, at body height,
				// which is the same resting point UpdateInteractObjects uses when nothing is in
				// view.
				lookAtPoint.position = curPos + planeForward * 2 + targetPosOffset;
			}

			if (effectController) {
				effectRelPos = Vector3.zero;
				effectRelRot = Quaternion.identity;
				effectController.StopAllParticles ();
			}
			interactSystem = GetComponent<InteractionSystem>();
			if (TEventManager.GetInstance () != null) {
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_StartInteract, OnStartInteract);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_ShadowSwitch, OnShadowSwitch);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_IKInteraction, OnIKInteraction);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_PlayerVisibleState, OnPlayerVisibleStateChange);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_SetPlayerTransform, OnSetPlayerTransform);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_SetInclineMoveMode, OnSetInclineMoveMode);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_EnableTimelineProxy, OnEnableTimelineProxy);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_FadeOutPlayer, OnFadeOutPlayer);
				TEventManager.GetInstance ().RegisterEventListener (TGameObjEventType.EventType_FadeInPlayer, OnFadeInPlayer);
			}

			meshRenderers = GetComponentsInChildren<Renderer>();
			// Reading renderer.material gives each renderer its own material instance; these are
			// what FadeInProgress reassigns after the alpha-blend fade.
			originalMats = new Material[meshRenderers.Length];
			for (int i = 0; i < meshRenderers.Length; ++i)
				originalMats [i] = meshRenderers [i].material;
			// forceUpdate pushes the normal state to every gate even though shadowState already
			// defaults to false.
			SetShadowState (false, true);
			enterTriggerController = false;

			// Unity's integer Random.Range excludes its upper bound, so the +1 makes
			// idleWaitMaxCycle reachable.
			idleWaitCycle = Random.Range (idleWaitMinCycle, idleWaitMaxCycle + 1);

			timelineTrans.gameObject.SetActive (false);
		}
		/// <summary>
		/// Removes exactly the nine listeners added in Start, so the event manager does not keep
		/// calling into a destroyed component.
		/// </summary>
		protected virtual void OnDestroy() {
			if (TEventManager.GetInstance () != null) {
				TEventManager.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_StartInteract, OnStartInteract);
				TEventManager.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_ShadowSwitch, OnShadowSwitch);
				TEventManager.GetInstance().UnRegisterEventListener (TGameObjEventType.EventType_IKInteraction, OnIKInteraction);
				TEventManager.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_PlayerVisibleState, OnPlayerVisibleStateChange);
				TEventManager.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_SetPlayerTransform, OnSetPlayerTransform);
				TEventManager.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_SetInclineMoveMode, OnSetInclineMoveMode);
				TEventManager.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_EnableTimelineProxy, OnEnableTimelineProxy);
				TEventManager.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_FadeOutPlayer, OnFadeOutPlayer);
				TEventManager.GetInstance ().UnRegisterEventListener (TGameObjEventType.EventType_FadeInPlayer, OnFadeInPlayer);
			}
		}
		/// <summary>
		/// Turns the grounder and the full-body IK on or off together.
		/// </summary>
		public void EnableFootIK (bool enable) {
			grounderIK.enabled = enable;
			fullBodyIK.enabled = enable;
		}

		protected void EndIdleSelect () {
			animator.SetFloat (idleSelectorHash, 0.0f);
		}

		/// <summary>
		/// Only acts while the EyesTrigger state is playing: it clears the pending trigger so it
		/// cannot fire again and cuts straight back to Idle with no blend.
		/// </summary>
		protected void InterruptEyesTriggerAnim () {
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("EyesTrigger")) {
				animator.ResetTrigger ("eyes trigger");
				animator.CrossFade ("Idle", 0.0f);
			}
		}

		public void StartEyesTriggerAnim () {
			// A uniform value in [-1, 1] split at zero gives an even chance of selector 0 or 1.
			float tempValue = Random.Range (-1f, 1f);
			animator.SetFloat ("eyes anim selector", tempValue >= 0f ? 1f : 0f);
			animator.SetTrigger ("eyes trigger");
		}

		/// <summary>
		/// Clears the idle variant and reports false in every case.
		/// </summary>
		protected bool TestIfFrightened () {
			EndIdleSelect ();
			return false;
		}

		/// <summary>
		/// Like most handlers in this class, it ignores the event unless the input manager accepts
		/// its current input type.
		/// </summary>
		void OnStartInteract (TGameObjEvent eventData) {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			animator.SetBool (isNearHash, true);
		}

		void OnShadowSwitch (TGameObjEvent eventData) {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			// The cast assumes the event manager delivers only ShadowSwitchEvent under this type;
			// the animator runs at half speed from the start event until the end event restores
			// the saved speed.
			ShadowSwitchEvent shadowSwitchEvent = (ShadowSwitchEvent)eventData;
			if (shadowSwitchEvent.isStart) {
				prevAnimSpeed = animator.speed;
				animator.speed = 0.5f;
			} else {
				animator.speed = prevAnimSpeed;
			}
		}

		void OnIKInteraction (TGameObjEvent eventData) {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			IKInteractionEvent iKInteractionEvent = (IKInteractionEvent)eventData;
			// A start event sets both near and idle-for-IK; an end event clears only idle-for-IK,
			// leaving "is near" set.
			if (iKInteractionEvent.isStart) {
				animator.SetBool (isNearHash, true);
				animator.SetBool (isIdleForIKHash, true);
			} else {
				animator.SetBool (isIdleForIKHash, false);
			}
		}
		
		/// <summary>
		/// Routes by the collider's tag. A TriggerController is looked up on the collider's parent.
		/// A narrow-path trigger switches the move mode only when it carries waypoints. A
		/// shadow-switch trigger, unless a transfer is already running, checks in turn for a
		/// TransferGate, a TransferTeleportGate and a SingleTransferGate, and starts the transfer
		/// direction that matches the current shadowState.
		/// </summary>
		protected virtual void OnTriggerEnter(Collider other) {
			if (false == TPrefabSingleton<TInputManager>.instance.CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			if (other.gameObject.CompareTag ("TriggerController")) {
				Transform curMesh = other.gameObject.transform.parent;
				if (curMesh != null && curMesh.gameObject != null) {
					TriggerController tController = curMesh.gameObject.GetComponent<TriggerController> ();
					if (tController != null) {
						tController.OpenTrigger (this);
					}
				}
				return;
			} else if (other.gameObject.CompareTag ("NarrowPathTrigger")) {
				narrowPath = other.gameObject.GetComponent<NarrowPathWayPoints>();
				if (narrowPath) {
					moveMode = MoveMode.NarrowPathMode;
				}
				return;
			} else if (other.gameObject.CompareTag ("ShadowSwitchTrigger")) {
				if (shadowTransState)
					return;
				TransferGate tGate = other.gameObject.GetComponent<TransferGate> ();
				if (tGate != null) {
					Vector3 transferPosOffset;
					// The gate supplies an offset for the axis of the direction being taken; the
					// target keeps the player's current height, and TeleportSafePosition later
					// slides the player towards it.
					if (!shadowState) {
						transferPosOffset = tGate.GetTeleportOffset (tGate.toShadowAxis);
						transferTargetPos = tGate.transform.position + transferPosOffset;
						transferTargetPos.y = transform.position.y;

						StartCoroutine (TransToShadow (other.gameObject, TransGateType.TransferGate));
					} else {
						transferPosOffset = tGate.GetTeleportOffset (tGate.fromShadowAxis);
						transferTargetPos = tGate.transform.position + transferPosOffset;
						transferTargetPos.y = transform.position.y;
						StartCoroutine (TransFromShadow (other.gameObject, TransGateType.TransferGate));
					}
				}
				TransferTeleportGate transferTeleportGate = other.gameObject.GetComponent<TransferTeleportGate> ();
				// A teleport gate acts only when its toShadow flag matches the direction possible
				// from the current state, and it needs a destination object.
				if (transferTeleportGate != null && transferTeleportGate.teleportObj != null) {
					if (!shadowState) {
						if (transferTeleportGate.toShadow) {
							Vector3 teleportDir = transferTeleportGate.teleportObj.GetTeleportOffset(transferTeleportGate.teleportObj.axisType);
							transferTargetPos = transferTeleportGate.teleportObj.transform.position + teleportDir;
							StartCoroutine (TransToShadow (other.gameObject, TransGateType.TeleportGate));
						}
					} else {
						if (!transferTeleportGate.toShadow) {
							Vector3 teleportDir = transferTeleportGate.teleportObj.GetTeleportOffset(transferTeleportGate.teleportObj.axisType);
							transferTargetPos = transferTeleportGate.teleportObj.transform.position + teleportDir;
							StartCoroutine (TransFromShadow (other.gameObject, TransGateType.TeleportGate));
						}
					}
				}
				SingleTransferGate singleTransferGate = other.gameObject.GetComponent<SingleTransferGate> ();
				if (singleTransferGate != null) {
					// The single gate has no target position; it fires only when its transfer type
					// matches the current state.
					if (singleTransferGate.transType == TransferType.TransToShadow) {
						if (!shadowState) {
							StartCoroutine (TransToShadow (other.gameObject, TransGateType.SingleTransGate));
						}
					} else if (singleTransferGate.transType == TransferType.TransFromShadow) {
						if (shadowState) {
							StartCoroutine (TransFromShadow (other.gameObject, TransGateType.SingleTransGate));
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors OnTriggerEnter for the controller and narrow-path tags only; leaving a narrow
		/// path clears the waypoints, zeroes the walk speed and returns to normal mode, while
		/// leaving any other trigger is ignored.
		/// </summary>
		protected virtual void OnTriggerExit (Collider other) {
			if (false == TPrefabSingleton<TInputManager>.instance.CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			if (other.gameObject.CompareTag ("TriggerController")) {
				Transform curMesh = other.gameObject.transform.parent;
				if (curMesh != null && curMesh.gameObject != null) {
					TriggerController tController = curMesh.gameObject.GetComponent<TriggerController> ();
					if (tController != null) {
						tController.CloseTrigger (this);
					}
				}
				return;
			} else if (other.gameObject.CompareTag ("NarrowPathTrigger")) {
				narrowPath = null;
				animator.SetFloat (walkSpeedHash, 0.0f);
				moveMode = MoveMode.NormalMode;
				return;
			}
		}
			
		/// <summary>
		/// Normalizes an angle-axis pair so the angle lies in 0..180 by flipping the axis where
		/// needed. Examples: 270° about up becomes 90° about down, -90° becomes 90° about the
		/// negated axis, and -270° becomes 90° about the same axis.
		/// </summary>
		protected void AdjustAxisAngle(ref float angle, ref Vector3 axis) {
			if (angle < 0) {
				if (angle < -180) {
					angle += 360;
				} else {
					axis = -axis;
					angle = -angle;
				}
			} else if (angle > 180) {
				axis = -axis;
				angle = 360.0f - angle;
			}
		}
		/// <summary>
		/// Picks which interactable object the player looks at and which objects show attention
		/// hints. Each object's hint uses the distance hysteresis; among hinted objects inside the
		/// view cone the nearest wins. The current lookAtObject is handled first and sets minDist
		/// to its own distance, so another object replaces it only when strictly closer. The
		/// look-at point then moves towards the chosen target by at most 0.1 units per call.
		/// </summary>
		private void UpdateInteractObjects() {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			List<InteractObjectEx> interactableObjects = InteractObjectEx.GetInterableObjectList ();
			targetPosOffset.y = bodyHeight;	//actually, body height offset to player origin position
			Vector3 transPos = transform.position;
			Vector3 transForward = transform.forward;
			transForward.y = 0;
			transForward.Normalize ();
			float minDist = highLightDistance;
			float curDist;
			bool inLookAngle = false;

			// Unity's bool conversion treats a destroyed lookAtObject as false, so it is skipped.
			if (lookAtObject && lookAtObject.interactable) {
				// caculate lookAt object highlight, new AttentionHint controller
				Vector3 curDistVector = lookAtObject.highLightObjPos - transPos;
				curDistVector.y = 0;
				// Horizontal distance only; height differences are ignored.
				curDist = Mathf.Sqrt (curDistVector.x * curDistVector.x + curDistVector.z * curDistVector.z);

				bool needHightLightObj = lookAtObject.showAttentionHint;
				if (needHightLightObj) {
					if (curDist >= highLightDistance + highLightRange)
						needHightLightObj = false;
				} else {
					if (curDist < highLightDistance)
						needHightLightObj = true;
				}
				if (needHightLightObj) {
					Vector3 forwardYNormalized = curDistVector;
					forwardYNormalized.y = 0;
					forwardYNormalized.Normalize ();
					if (Vector3.Dot (transForward, forwardYNormalized) >= cosHalfAngle) {
						inLookAngle = true;
						minDist = curDist;
					}
				}

				// A visible interact hint always hides the attention hint, whatever the distance
				// test decided.
				if (lookAtObject.showInteractHint)
					lookAtObject.showAttentionHint = false;
				else
					lookAtObject.showAttentionHint = needHightLightObj;
			}
			//caculate non-lookAt object highlight, new AttentionHint controller
			for (int i = 0; i < interactableObjects.Count; ++i) {
				// The current look target was already processed above and must not be counted
				// twice.
				if (interactableObjects [i] == lookAtObject)
					continue;
				if (!interactableObjects [i].interactable)
					continue;
				Vector3 curDistVector = interactableObjects [i].highLightObjPos - transPos;
				// Uses only x and z, so this is the flat distance even though y is not cleared
				// here.
				curDist = Mathf.Sqrt (curDistVector.x * curDistVector.x + curDistVector.z * curDistVector.z);

				bool needHightLightObj = interactableObjects [i].showAttentionHint;
				if (needHightLightObj) {
					if (curDist >= highLightDistance + highLightRange)
						needHightLightObj = false;
				} else {
					if (curDist < highLightDistance)
						needHightLightObj = true;
				}
				if (needHightLightObj) {
					Vector3 forwardYNormalized = curDistVector;
					forwardYNormalized.y = 0;
					forwardYNormalized.Normalize ();
					if (Vector3.Dot (transForward, forwardYNormalized) >= cosHalfAngle) {
						// minDist starts at highLightDistance, so a candidate only wins when it is
						// closer than that and closer than any earlier winner.
						if (curDist < minDist) {
							minDist = curDist;
							lookAtObject = interactableObjects [i];
							inLookAngle = true;
						}
					}
				}

				if (interactableObjects [i].showInteractHint)
					interactableObjects [i].showAttentionHint = false;
				else
					interactableObjects [i].showAttentionHint = needHightLightObj;
			}
			// When nothing, the previous target included, ended up inside the cone, the look
			// target is dropped and the next frame starts fresh.
			if (!inLookAngle)
				lookAtObject = null;
			if (lookIK != null && lookAtPoint != null) {
				if (lookAtObject != null && inLookAngle) {
					Vector3 deltaVector = lookAtObject.highLightObjPos - transPos;
					deltaVector.y = 0;
					curTargetPos = transPos + deltaVector + targetPosOffset;
				} else {
					curTargetPos = transPos + transForward * 2 + targetPosOffset;
				}
				Vector3 tempOffset = curTargetPos - lookAtPoint.position;
				float tempDist = tempOffset.magnitude;
				// Moves at most 0.1 units per call, so a target 1 unit away is reached after 10
				// frames; the speed therefore depends on frame rate.
				if (tempDist > 0.1f)
					lookAtPoint.position = lookAtPoint.position + tempOffset.normalized * 0.1f;
				else
					lookAtPoint.position = curTargetPos;
				
			}
		}

		// Update is called once per frame
		protected virtual void Update () 
		{
			// While Idle with no forward input and randomisation allowed, it plays a random idle
			// variant every idleWaitCycle loops and clears it one loop later. Any other state
			// resets the selector and moves the baseline. It then updates isPickingUp and the
			// interaction targets.
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;

			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
			if (stateInfo.IsName ("Idle") && (animator.GetFloat (forwardHash) < 0.01f) && !stopIdleRandomise) {
				// Example: baseline 0 and idleWaitCycle 3; once normalizedTime passes 3 a variant
				// from 1..5, minus the last one, is chosen, a new cycle is drawn and the baseline
				// becomes floor(3.x) = 3.
				if (stateInfo.normalizedTime > lastNormalizedTime + 1.0f * idleWaitCycle && animator.GetFloat (idleSelectorHash) < 0.5f) {
					List<int> nums = new List<int> { 1, 2, 3, 4, 5 };
					if (lastIdleSelectorValue != 0) {
						nums.Remove (lastIdleSelectorValue);
					}

					lastIdleSelectorValue = nums[Random.Range (0, nums.Count)];
					animator.SetFloat (idleSelectorHash, 1.0f * lastIdleSelectorValue);
					idleWaitCycle = Random.Range (idleWaitMinCycle, idleWaitMaxCycle + 1);
					lastNormalizedTime = Mathf.Floor (stateInfo.normalizedTime);
				}
				// One full loop after the variant started (normalizedTime above baseline + 1, e.g.
				// 4), the selector is cleared and the baseline moves to that loop, so the next
				// wait counts from there.
				if (animator.GetFloat (idleSelectorHash) > 0.5f && stateInfo.normalizedTime > 1 + lastNormalizedTime) {
					animator.SetFloat (idleSelectorHash, 0.0f);
					lastNormalizedTime = Mathf.Floor (stateInfo.normalizedTime);
				}
			} else {
				animator.SetFloat (idleSelectorHash, 0.0f);
				// Puts the baseline one whole loop past the current state's time whenever the
				// player is not in a quiet Idle.
				lastNormalizedTime = Mathf.Floor (stateInfo.normalizedTime) + 1.0f;
			}
		
			// Tracks whether the Pick state is playing; only the flag changes here.
			if (stateInfo.IsName("Pick")) {
				if (!isPickingUp)
				{
					isPickingUp = true;
				}
			} else {
				if (isPickingUp)
				{
					isPickingUp = false;
				}
			}
			UpdateInteractObjects ();
		}

		private void CaculateOffMeshLinkInfo(Vector3 pos)
		{
			doesBeginCrossingUpDown = true;
			linkEndPos = pos;
		}

		/// <summary>
		/// Returns +1 when targetDir is clockwise from forward seen from above and -1 otherwise.
		/// Example: forward (0,0,1) crossed with right (1,0,0) is (0,1,0), so +1; a target straight
		/// ahead or straight behind gives y = 0 and so -1.
		/// </summary>
		protected int GetTurnCrossDir(Vector3 targetDir) {

			Vector3 newDir = Vector3.Cross (transform.forward, targetDir);

			int crossDir = newDir.y > 0 ? 1 : -1;
			return crossDir;
		}

		/// <summary>
		/// Squared distance on the XZ plane; it skips the square root, so it must be compared
		/// against squared thresholds.
		/// </summary>
		private float SqrDistanceXOZ(Vector3 v1, Vector3 v2) {
			return (v1.x - v2.x) * (v1.x - v2.x) + (v1.z - v2.z) * (v1.z - v2.z);
		}
		public void CompleteOffMeshLink() {
			agent.CompleteOffMeshLink();
		}

		/// <summary>
		/// Applies the same highlight switch to every object in the shared interactable list.
		/// </summary>
		protected void EnableHighLightObjects (bool enableHighLightObj) {
			List<InteractObjectEx> interactableObjects = InteractObjectEx.GetInterableObjectList ();
			foreach (InteractObjectEx iObject in interactableObjects) {
				iObject.ActiveHighLightObject (enableHighLightObj);
			}
		}

		protected void ActiveAttentionHintController (bool activeAttentionHint) {
			List<InteractObjectEx> interactableObjects = InteractObjectEx.GetInterableObjectList ();
			foreach (InteractObjectEx iObject in interactableObjects) {
				iObject.activeAttentionHint = activeAttentionHint;
			}
		}

		protected void ActiveInteractHintController (bool activeInteractHint) {
			List<InteractObjectEx> interactableObjects = InteractObjectEx.GetInterableObjectList ();
			foreach (InteractObjectEx iObject in interactableObjects) {
				iObject.activeInteractHint = activeInteractHint;
			}
		}

		/// <summary>
		/// Gets the child renderers again instead of using the cached array, so renderers added
		/// after Start are also hidden or shown; the collider follows visibility so a hidden player
		/// triggers nothing.
		/// </summary>
		void OnPlayerVisibleStateChange (TGameObjEvent eventData) {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			GamePlayerVisibleStateEvent playerVisibleStateEvent = (GamePlayerVisibleStateEvent)eventData;
			Renderer[] renderers = GetComponentsInChildren<Renderer> ();
			for (int i = 0; i < renderers.Length; ++i) {
				renderers [i].enabled = playerVisibleStateEvent.visibleState;
			}
			Collider collider = GetComponent<Collider> ();
			if (collider != null)
				collider.enabled = playerVisibleStateEvent.visibleState;
		}

		void OnSetPlayerTransform (TGameObjEvent eventData) {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			// The NavMeshAgent is disabled around the direct transform write so it does not keep
			// driving the old position, then restored to whatever enabled state it had.
			bool orgValue = agent.enabled;
			agent.enabled = false;
			GameSetPlayerTransformEvent setPlayerTransformEvent = (GameSetPlayerTransformEvent)eventData;
			transform.position = setPlayerTransformEvent.playerTransform.position;
			transform.rotation = setPlayerTransformEvent.playerTransform.rotation;
			agent.enabled = orgValue;
		}

		void OnSetInclineMoveMode (TGameObjEvent eventData) {
			if (false == TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType))
				return;
			// A true flag enters incline mode and stores its angle; a false flag returns to normal
			// mode without clearing the stored rotation.
			SetInclineMoveModeEvent inclineEvent = eventData as SetInclineMoveModeEvent;
			if (inclineEvent.enableInclineMoveMode) {
				SetMoveMode(MoveMode.InclineMode);
				SetInclineAngle (inclineEvent.inclineAngle);
			} else
				SetMoveMode (MoveMode.NormalMode);
		}

		/// <summary>
		/// Unlike the other handlers here, this one has no input-type guard.
		/// </summary>
		void OnEnableTimelineProxy (TGameObjEvent eventData) {
			EnableTimelineProxyEvent enableEvent = eventData as EnableTimelineProxyEvent;
			timelineTrans.gameObject.SetActive (enableEvent.enabled);
		}

		/// <summary>
		/// After a trigger gate transfer, waits until the player either stops in Idle or leaves the
		/// gate's safe zone, then, if the player stopped short of safeDist along the gate
		/// direction, slides and turns the player towards transferTargetPos. In mouse mode, a next
		/// nav point lying behind the gate along that direction stops the walk at once.
		/// </summary>
		private IEnumerator TeleportSafePosition (GameObject switchTrigger, AxisType axisType) {
			BaseTransferGate baseTransGate = switchTrigger.GetComponent<BaseTransferGate>();
			bool bAdjustPos = false;
			Vector3 gateDir = baseTransGate.GetTeleportDirection (axisType);
			if (baseTransGate != null) {
				//获取下一导航点
				if (TPrefabSingleton<TInputManager>.instance.CheckInputControllerType (TInputManager.InputType.Mouse)) {
					PlayerMoveMouseController mouseMoveController = GetComponent<PlayerMoveMouseController> ();
					Vector3 vNavPoint;
					bool bGetNextNavPoint = mouseMoveController.GetNextNavPoint (out vNavPoint);
					if (bGetNextNavPoint) {
						// A negative dot means the next nav point lies behind the gate along the
						// exit direction, so the walk is halted.
						float dotValue = Vector3.Dot(vNavPoint - baseTransGate.transform.position, gateDir);
						if (dotValue < 0.0f) {
							animator.SetBool("is near", true);
							animator.SetFloat("forwardSpeed", 0.0f);
						}
					}
				}
				//判断行走状态
				float safeDist = baseTransGate.GetAxisSafeDist (axisType);
				bool bCheckSafeDist = true;
				bool bCheckSafeArea = true;
				while (true) {
					if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
						break;
					}
						
					if (bCheckSafeArea) {
						Vector3 deltaPos = transform.position - baseTransGate.transform.position;
						// projSafeDist is the player's signed distance from the gate along its
						// exit direction. Example with safeDist 1: at 1.2 the player is clear and
						// no adjustment is made; at 0.5 inside the gate the wait continues; at 0.5
						// outside the gate's bounds the wait ends with no adjustment; at -1.5 a
						// stop is requested and the area is no longer checked.
						float projSafeDist = Vector3.Dot(deltaPos, gateDir);
						//检测安全距离
						if (projSafeDist > safeDist) {
							bCheckSafeDist = false;
							break;
						}
						//检测安全区域
						if (projSafeDist >= 0) {
							//检测是否在传送门内部
							if (!baseTransGate.CheckInGate (transform.position)) {
								bCheckSafeDist = false;
								break;
							}
						} else if ( projSafeDist < -safeDist ) {
							animator.SetBool("is near", true);
							animator.SetFloat("forwardSpeed", 0.0f);
							bCheckSafeArea = false;
						}

					}
					yield return null;
				}

				// Reached Idle while still short of safeDist, so the player must be moved the rest
				// of the way.
				if (bCheckSafeDist && (Vector3.Dot(transform.position - baseTransGate.transform.position, gateDir) < safeDist)) {
					bAdjustPos = true;
				}
			}

			//调整位置
			if (bAdjustPos == true) {
				animator.SetBool ("adjustPos", true);
				animator.SetFloat ("forwardSpeed", 1.0f);
				//调整方向
				Vector3 destDir = transferTargetPos - transform.position;
				destDir.y = 0.0f;
				destDir.Normalize ();
				float rotAngle;
				Vector3 rotAxis;
				GetAngleAxisFromDestDir (destDir, out rotAngle, out rotAxis);

				float curAngle = 0.0f;
				Quaternion orgRot = transform.rotation;
				bool posMatch = false;
				bool rotMatch = false;
				while (true) {
					if (!posMatch) {
						float moveStep = adjPosSpeedPerSec * Time.deltaTime;
						Vector3 deltaMove = transferTargetPos - transform.position;
						// Position counts as reached once the remaining distance along the gate
						// direction fits in one step, even if some sideways offset is left; the
						// snap then puts the player exactly on the target's x and z.
						if (Mathf.Abs (Vector3.Dot (deltaMove, gateDir)) <= moveStep) {
							Vector3 destPos = transferTargetPos;
							destPos.y = transform.position.y;
							transform.position = destPos;
							posMatch = true;
						} else {
							Vector3 moveDir = deltaMove;
							moveDir.y = 0.0f;
							transform.position += moveDir.normalized * moveStep;
						}
					}
					if (!rotMatch) {
						// The rotation is rebuilt each frame from orgRot and the accumulated
						// angle, so it finishes when the total turn reaches rotAngle.
						curAngle += adjRotSpeedPerSec * Time.deltaTime;
						if (curAngle >= rotAngle) {
							transform.rotation = Quaternion.FromToRotation(Vector3.forward, destDir);
							rotMatch = true;
						} else {
							transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, rotAxis);
						}
					}
					if (posMatch && rotMatch)
						break;
					yield return null;
				}
				animator.SetFloat ("forwardSpeed", 0.0f);
				animator.SetBool ("adjustPos", false);
			}

		}

		/// <summary>
		/// Brings the player to a stop, waits for Idle, then hides the destination gate and places
		/// the player on it facing its teleport direction. Callers reactivate that gate after
		/// TeleportSafePosition; the agent is off during the move so it does not fight the write.
		/// </summary>
		private IEnumerator TeleportToDestGate (TransferTeleportGate teleGate) {
			if (teleGate && teleGate.teleportObj) {
				animator.SetFloat (walkSpeedHash, 0.0f);
				animator.SetBool ("is near", true);
				while (true) {
					AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
					if (stateInfo.IsName ("Idle"))
						break;
					yield return null;
				}
				bool orgValue = agent.enabled;
				agent.enabled = false;
				teleGate.teleportObj.gameObject.SetActive (false);
				Vector3 teleportDir = teleGate.teleportObj.GetTeleportDirection (teleGate.teleportObj.axisType);
				transform.rotation = Quaternion.FromToRotation (Vector3.forward, teleportDir);
				transform.position = teleGate.teleportObj.transform.position;
				agent.enabled = orgValue;
			}
		}

		/// <summary>
		/// Trigger-gate switch into shadow form. Order: start state on the gate, events out, fade
		/// the visible body away, optionally teleport, fade the shadow in, set the state, then walk
		/// to a safe spot and restore physics and move mode. A teleport gate needs a Rigidbody on
		/// the player, which is made non-kinematic with Z frozen for the duration.
		/// </summary>
		private IEnumerator TransToShadow (GameObject switchTrigger, TransGateType gateType) {
			if (TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType)) {
				BaseTransferGate baseTransGate = switchTrigger.GetComponent<BaseTransferGate> ();
				if ( baseTransGate.playMaker && baseTransGate.startTransState.Length > 0)
					baseTransGate.playMaker.SetState(baseTransGate.startTransState);
				TransferGate transGate = null;
				TransferTeleportGate teleGate = null;
				if (gateType == TransGateType.TeleportGate) {
					teleGate = baseTransGate as TransferTeleportGate;
				} else if (gateType == TransGateType.TransferGate) {
					transGate = baseTransGate as TransferGate;
				}
				Rigidbody rigid = GetComponent<Rigidbody> ();
				if (gateType == TransGateType.TeleportGate) {
					rigid.isKinematic = false;
					rigid.freezeRotation = true;
					rigid.constraints = RigidbodyConstraints.FreezePositionZ;
				}

				// Set before any yield, so OnTriggerEnter ignores further shadow-switch triggers
				// while this runs.
				shadowTransState = true;

				// The start and stop InteractStateEvent messages bracket the whole transfer.
				InteractStateEvent startStateEvent = new InteractStateEvent ();
				startStateEvent.enableInteractState = true;
				TEventManager.GetInstance ().SendEvent (startStateEvent);

				ShadowSwitchEvent evShadowSwitch = new ShadowSwitchEvent ();
				evShadowSwitch.isStart = true;
				evShadowSwitch.switchTrigger = switchTrigger;
				TEventManager.GetInstance ().SendEvent (evShadowSwitch);

				{
					float finalValue, curValue;
					{
						float stepValue;
						if (shadowCasterObj) {
							finalValue = 0.0f;
							curValue = shadowCasterObj.seperatorLine;
							// Negative when moving from 1 towards 0, and applied per second; e.g.
							// a line at 1 with shadowTransSpeed 1 reaches 0 in about one second.
							float transSpeed = (finalValue - curValue) * shadowTransSpeed;
							while (true) {
								curValue += transSpeed * Time.deltaTime;
								if (curValue <= finalValue) {
									shadowCasterObj.seperatorLine = finalValue;
									break;
								}
								shadowCasterObj.seperatorLine = curValue;
								yield return null;
							}
						} else {
							finalValue = 1.0f;
							// Steps of a fixed fraction every shadowStepTime: e.g. "_U" at 0 with
							// step 0.1 reaches 1 after 10 steps, about 0.5 s at 0.05 s each;
							// shadow casting is then switched off.
							curValue = meshRenderers [0].material.GetFloat ("_U");
							stepValue = (finalValue - curValue) * shadowTransStep;
							while (true) {
								curValue += stepValue;
								if (curValue >= finalValue) {
									for (int i = 0; i < meshRenderers.Length; ++i)
										meshRenderers [i].material.SetFloat ("_U", finalValue);
									break;
								}
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", curValue);
								yield return new WaitForSeconds (shadowStepTime);
							}
							SetShadowCastingMode (ShadowCastingMode.Off);
						}

						// Yielding the nested enumerator makes Unity run it to completion before
						// this coroutine continues.
						if (gateType == TransGateType.TeleportGate)
							yield return TeleportToDestGate (teleGate);
						// In the material path the shadow-only body then fades from the current
						// value down to -1.
						if (!shadowCasterObj) {
							finalValue = -1.0f;
							curValue = meshRenderers [0].material.GetFloat ("_U");
							stepValue = (finalValue - curValue) * shadowTransStep;
							SetShadowCastingMode (ShadowCastingMode.ShadowsOnly);
							while (true) {
								curValue += stepValue;
								if (curValue <= finalValue) {
									for (int i = 0; i < meshRenderers.Length; ++i)
										meshRenderers [i].material.SetFloat ("_U", finalValue);
									break;
								}
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", curValue);
								yield return new WaitForSeconds (shadowStepTime);
							}
						}
					}
				}

				// Calls SetShadowState rather than the property, so the camera effects and culling
				// changes in the setter are not applied here.
				SetShadowState(true);
				evShadowSwitch.isStart = false;
				evShadowSwitch.switchTrigger = switchTrigger;
				TEventManager.GetInstance().SendEvent(evShadowSwitch);

				if (gateType == TransGateType.TeleportGate) {
					if (teleGate.teleportObj) {
						// For a teleport gate, the safe-position check runs against the
						// destination gate, which is reactivated only afterwards.
						yield return TeleportSafePosition (teleGate.teleportObj.gameObject, teleGate.teleportObj.axisType);
						teleGate.teleportObj.gameObject.SetActive (true);
					}
				} else if (gateType == TransGateType.TransferGate) {
					yield return TeleportSafePosition (switchTrigger, transGate.toShadowAxis);
				}

				InteractStateEvent stopStateEvent = new InteractStateEvent ();
				stopStateEvent.enableInteractState = false;
				TEventManager.GetInstance ().SendEvent (stopStateEvent);

				shadowTransState = false;
				if (gateType == TransGateType.TeleportGate) {
					rigid.isKinematic = true;
					rigid.freezeRotation = false;
					rigid.constraints = RigidbodyConstraints.None;
				}
				// Shadow movement mode is entered only when the gate names a shadow path.
				shadowPath = baseTransGate.shadowPath;
				if (shadowPath) {
					moveMode = MoveMode.ShadowMode;
				}
				if (gateType == TransGateType.TeleportGate) {
					// A teleport transfer ends on the destination gate's end state; the other gate
					// types end on their own gate's state.
					if (teleGate.teleportObj && teleGate.teleportObj.playMaker && teleGate.teleportObj.endTransState.Length > 0)
						teleGate.teleportObj.playMaker.SetState(teleGate.teleportObj.endTransState);
				} else {
					if (baseTransGate.playMaker && baseTransGate.endTransState.Length > 0)
						baseTransGate.playMaker.SetState(baseTransGate.endTransState);
				}
			}
		}
	/// <summary>
	/// Trigger-gate switch back to normal form, mirroring TransToShadow with the fades the other
	/// way round. Without a shadow caster, the shadow body fades to "_U" 1 with casting off before
	/// any teleport, then the visible body fades to -1 with casting on; with a caster, only the
	/// separator line moves up to 1. It always ends in normal move mode.
	/// </summary>
	private IEnumerator TransFromShadow (GameObject switchTrigger, TransGateType gateType) {
			if (TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType)) {
				BaseTransferGate baseTransGate = switchTrigger.GetComponent<BaseTransferGate> ();
				if ( baseTransGate.playMaker && baseTransGate.startTransState.Length > 0)
					baseTransGate.playMaker.SetState(baseTransGate.startTransState);
				TransferGate transGate = null;
				TransferTeleportGate teleGate = null;
				if (gateType == TransGateType.TeleportGate) {
					teleGate = baseTransGate as TransferTeleportGate;
				} else if (gateType == TransGateType.TransferGate) {
					transGate = baseTransGate as TransferGate;
				}
				Rigidbody rigid = GetComponent<Rigidbody> ();
				if (gateType == TransGateType.TeleportGate) {
					rigid.isKinematic = false;
					rigid.freezeRotation = true;
					rigid.constraints = RigidbodyConstraints.FreezePositionZ;
				}

				shadowTransState = true;

				InteractStateEvent startStateEvent = new InteractStateEvent ();
				startStateEvent.enableInteractState = true;
				TEventManager.GetInstance ().SendEvent (startStateEvent);

				ShadowSwitchEvent evShadowSwitch = new ShadowSwitchEvent ();
				evShadowSwitch.isStart = true;
				evShadowSwitch.switchTrigger = switchTrigger;
				TEventManager.GetInstance ().SendEvent (evShadowSwitch);

				{
					float finalValue, curValue, stepValue;
					if (!shadowCasterObj) {
						finalValue = 1.0f;
						curValue = meshRenderers [0].material.GetFloat ("_U");
						stepValue = (finalValue - curValue) * shadowTransStep;
						while (true) {
							curValue += stepValue;
							if (curValue >= finalValue) {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", finalValue);
								break;
							}
							for (int i = 0; i < meshRenderers.Length; ++i)
								meshRenderers [i].material.SetFloat ("_U", curValue);
							yield return new WaitForSeconds (shadowStepTime);
						}
						// Turning casting off hides the shadow body while the player is moved.
						SetShadowCastingMode (ShadowCastingMode.Off);

					}

					if (gateType == TransGateType.TeleportGate)
						yield return TeleportToDestGate (teleGate);
					if (shadowCasterObj) {
						finalValue = 1.0f;
						curValue = shadowCasterObj.seperatorLine;
						float transSpeed = (finalValue - curValue) * shadowTransSpeed;
						while (true) {
							curValue += transSpeed * Time.deltaTime;
							if (curValue >= finalValue) {
								shadowCasterObj.seperatorLine = finalValue;
								break;
							}
							shadowCasterObj.seperatorLine = curValue;
							yield return null;
						}
					} else {
						finalValue = -1.0f;
						curValue = meshRenderers [0].material.GetFloat ("_U");
						stepValue = (finalValue - curValue) * shadowTransStep;
						SetShadowCastingMode (ShadowCastingMode.On);
						while (true) {
							curValue += stepValue;
							if (curValue <= finalValue) {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", finalValue);
								break;
							}
							for (int i = 0; i < meshRenderers.Length; ++i)
								meshRenderers [i].material.SetFloat ("_U", curValue);
							yield return new WaitForSeconds (shadowStepTime);
						}
					}
				}
				// Again the plain state change, without the camera side effects of
				// playerShadowState.
				SetShadowState(false);
				evShadowSwitch.isStart = false;
				evShadowSwitch.switchTrigger = switchTrigger;
				TEventManager.GetInstance().SendEvent(evShadowSwitch);

				if (gateType == TransGateType.TeleportGate) {
					if (teleGate.teleportObj) {
						yield return TeleportSafePosition (teleGate.teleportObj.gameObject, teleGate.teleportObj.axisType);
						teleGate.teleportObj.gameObject.SetActive (true);
					}
				} else if (gateType == TransGateType.TransferGate) {
					yield return TeleportSafePosition (switchTrigger, transGate.fromShadowAxis);
				}

				InteractStateEvent stopStateEvent = new InteractStateEvent ();
				stopStateEvent.enableInteractState = false;
				TEventManager.GetInstance().SendEvent(stopStateEvent);

				shadowTransState = false;
				if (gateType == TransGateType.TeleportGate) {
					rigid.isKinematic = true;
					rigid.freezeRotation = false;
					rigid.constraints = RigidbodyConstraints.None;
				}
				// The path and mode reset happen whatever gate type was used.
				shadowPath = null;
				animator.SetFloat (walkSpeedHash, 0.0f);
				moveMode = MoveMode.NormalMode;
				if (gateType == TransGateType.TeleportGate) {
					if (teleGate.teleportObj && teleGate.teleportObj.playMaker && teleGate.teleportObj.endTransState.Length > 0)
						teleGate.teleportObj.playMaker.SetState(teleGate.teleportObj.endTransState);
				} else {
					if (baseTransGate.playMaker && baseTransGate.endTransState.Length > 0)
						baseTransGate.playMaker.SetState(baseTransGate.endTransState);
				}
			}
		}

		/// <summary>
		/// Stops the player into Idle, then in one loop slides it towards destPos, turns it to face
		/// that way, and begins the fade-out once within transShadowDist or on arrival. It ends
		/// only when movement, turn and fade have all finished. The material path uses a time
		/// accumulator: with 0.05 s steps and 0.02 s frames a step fires on the fourth frame and
		/// 0.01 s carries over.
		/// </summary>
		private IEnumerator TeleportAndTransShadowFadeOut (Vector3 destPos, float transShadowDist) {
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
			if (!stateInfo.IsName ("Idle")) {
				animator.SetBool ("is near", true);
				animator.SetFloat ("forwardSpeed", 0.0f);
				animator.SetFloat (walkSpeedHash, 0.0f);
				while (true) {
					// Yields before reading the state so the parameters just set can take effect.
					yield return null;
					stateInfo = animator.GetCurrentAnimatorStateInfo (0);
					if (stateInfo.IsName ("Idle"))
						break;
				}
			}
			animator.SetBool ("adjustPos", true);
			destPos.y = transform.position.y;
			Vector3 moveDir = destPos - transform.position;
			float dist = moveDir.magnitude;
			moveDir.Normalize ();
			bool startTrans = false;

			float rotAngle;
			Vector3 rotAxis;
			GetAngleAxisFromDestDir (moveDir, out rotAngle, out rotAxis);
			float curAngle = 0.0f;
			Quaternion orgRot = transform.rotation;
			bool posMatch = false;
			bool rotMatch = false;
			bool transCompleted = false;
			float timeCount = 0.0f;
			float finalValue, curValue;
			if (shadowCasterObj) {
				finalValue = 0.0f;
				curValue = shadowCasterObj.seperatorLine;
			} else {
				finalValue = 1.0f;
				curValue = meshRenderers [0].material.GetFloat ("_U");
			}
			float stepValue = (finalValue - curValue) * shadowTransStep;
			// stepValue suits the stepped material fade and stepSpeed the per-second separator
			// fade; only the one matching the shadow caster's presence is used.
			float stepSpeed = (finalValue - curValue) * shadowTransSpeed;
			while (true) {
				// Once started the fade keeps going, even if the player is still moving.
				if (dist <= transShadowDist || posMatch)
					startTrans = true;
				//Fade调整位置
				if (!posMatch) {
					float moveStep = adjPosSpeedPerSec * Time.deltaTime;
					if (dist <= moveStep) {
						transform.position = destPos;
						posMatch = true;
					} else {
						transform.position += moveDir * moveStep;
						dist -= moveStep;
					}
				}
				//Fade调整角度
				if (!rotMatch) {
					curAngle += adjRotSpeedPerSec * Time.deltaTime;
					if (curAngle >= rotAngle) {
						transform.rotation = Quaternion.FromToRotation(Vector3.forward, moveDir);
						rotMatch = true;
					} else {
						transform.rotation = orgRot * Quaternion.AngleAxis(curAngle, rotAxis);
					}
				}
				//Fade脱离现实
				if (startTrans && !transCompleted) {
					if (shadowCasterObj) {
						curValue += stepSpeed * Time.deltaTime;
						if (curValue <= finalValue) {
							shadowCasterObj.seperatorLine = finalValue;
							transCompleted = true;
						} else
							shadowCasterObj.seperatorLine = curValue;
					} else {
						if (timeCount >= shadowStepTime) {
							curValue += stepValue;
							if (curValue >= finalValue) {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", finalValue);
								transCompleted = true;
							} else {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", curValue);
							}
							timeCount -= shadowStepTime;
						}
						timeCount += Time.deltaTime;

					}

				}
				if (posMatch && rotMatch && transCompleted)
					break;
				yield return null;
			}
			animator.SetBool ("adjustPos", false);
		}

		/// <summary>
		/// Same fade as the one inside TeleportAndTransShadowFadeOut, but without moving: the
		/// separator line goes to 0, or "_U" goes to 1. If the value is already at its target, the
		/// step is zero and the first check completes at once.
		/// </summary>
		private IEnumerator TransShadowFadeOut () {
			bool transCompleted = false;
			float timeCount = 0.0f;
			float finalValue, curValue;
			if (shadowCasterObj) {
				finalValue = 0.0f;
				curValue = shadowCasterObj.seperatorLine;
			} else {
				finalValue = 1.0f;
				curValue = meshRenderers [0].material.GetFloat ("_U");
			}
			float stepValue = (finalValue - curValue) * shadowTransStep;
			float stepSpeed = (finalValue - curValue) * shadowTransSpeed;
			while (true) {
				if (!transCompleted) {
					if (shadowCasterObj) {
						curValue += stepSpeed * Time.deltaTime;
						if (curValue <= finalValue) {
							shadowCasterObj.seperatorLine = finalValue;
							transCompleted = true;
						} else
							shadowCasterObj.seperatorLine = curValue;
					} else {
						if (timeCount >= shadowStepTime) {
							curValue += stepValue;
							if (curValue >= finalValue) {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", finalValue);
								transCompleted = true;
							} else {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", curValue);
							}
							timeCount -= shadowStepTime;
						}
						timeCount += Time.deltaTime;
					}
				}
				if (transCompleted) {
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Reverse of TransShadowFadeOut: the separator line rises to 1, or "_U" falls to -1, with
		/// the same time accumulator for material steps.
		/// </summary>
		private IEnumerator TransShadowFadeIn () {
			bool transCompleted = false;
			float timeCount = 0.0f;
			float finalValue, curValue;
			if (shadowCasterObj) {
				finalValue = 1.0f;
				curValue = shadowCasterObj.seperatorLine;
			} else {
				finalValue = -1.0f;
				curValue = meshRenderers [0].material.GetFloat ("_U");
			}
			float stepValue = (finalValue - curValue) * shadowTransStep;
			float stepSpeed = (finalValue - curValue) * shadowTransSpeed;
			while (true) {
				if (!transCompleted) {
					if (shadowCasterObj) {
						curValue += stepSpeed * Time.deltaTime;
						if (curValue >= finalValue) {
							shadowCasterObj.seperatorLine = finalValue;
							transCompleted = true;
						} else
							shadowCasterObj.seperatorLine = curValue;
					} else {
						if (timeCount >= shadowStepTime) {
							curValue += stepValue;
							if (curValue <= finalValue) {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", finalValue);
								transCompleted = true;
							} else {
								for (int i = 0; i < meshRenderers.Length; ++i)
									meshRenderers [i].material.SetFloat ("_U", curValue);
							}
							timeCount -= shadowStepTime;
						}
						timeCount += Time.deltaTime;
					}
				}
				if (transCompleted) {
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// The gate's own active path wins; for a teleport gate the destination's path is used
		/// next; otherwise null. GetShadowPathGameObj below follows the same order but returns the
		/// GameObject.
		/// </summary>
		private ShadowPathWayPoints GetShadowPath (ShadowTransGate transGate) {
			if (!transGate)
				return null;
			if (transGate.activeShadowPath)
				return transGate.activeShadowPath.GetComponent<ShadowPathWayPoints> ();
			if (transGate.transGateType == ShadowTransGateType.Teleport) {
				TeleportShadowTransGate teleTransGate = transGate as TeleportShadowTransGate;
				if (teleTransGate.teleportTransObj && teleTransGate.teleportTransObj.activeShadowPath)
					return teleTransGate.teleportTransObj.activeShadowPath.GetComponent<ShadowPathWayPoints> ();
			}
			return null;
		}

		private GameObject GetShadowPathGameObj (ShadowTransGate transGate) {
			if (!transGate)
				return null;
			if (transGate.activeShadowPath)
				return transGate.activeShadowPath;
			if (transGate.transGateType == ShadowTransGateType.Teleport) {
				TeleportShadowTransGate teleTransGate = transGate as TeleportShadowTransGate;
				if (teleTransGate.teleportTransObj && teleTransGate.teleportTransObj.activeShadowPath)
					return teleTransGate.teleportTransObj.activeShadowPath;
			}
			return null;
		}

		/// <summary>
		/// Reused for every projection so no new Plane or Ray is built per call.
		/// </summary>
		private Plane raycastPlane = new Plane();
		private Ray lightRay = new Ray ();
		/// <summary>
		/// Intersects the ray's line with the plane: d is the signed distance of the origin from
		/// the plane and vn the rate along the direction, so the hit is origin - direction * (d /
		/// vn). Example: a plane with normal up through y = 0, origin at height 2 and direction
		/// down gives d = 2, vn = -1, hit at height 0. It returns false when the ray is parallel to
		/// the plane.
		/// </summary>
		private bool RaycastPlane (Ray ray, Plane plane, ref Vector3 point) {
			float enter = plane.GetDistanceToPoint(ray.origin);
			float vn = Vector3.Dot(ray.direction, plane.normal);
			if (vn == 0)
				return false;
			point = ray.origin - ray.direction * (enter/vn);
			return true;
		}
		/// <summary>
		/// Moves the player to a teleport gate's destination. With a shadow caster, the destination
		/// is the player's position projected along the light onto the shadow wall plane through
		/// the destination; otherwise, or if that projection fails, the destination gate's position
		/// is used. The point is then snapped to the nav mesh with navAgentObject, and the player
		/// glides there over teleportTime with the collider and agent disabled.
		/// </summary>
		private IEnumerator TeleportToDestTransGate (TeleportShadowTransGate teleTransGate) {
			if (teleTransGate && teleTransGate.teleportTransObj) {
				if (!shadowCasterObj) {
					animator.SetFloat (walkSpeedHash, 0.0f);
					animator.SetBool ("is near", true);
					while (true) {
						AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
						if (stateInfo.IsName ("Idle"))
							break;
						yield return null;
					}
				}
				bool setDestPos = false;
				Vector3 destPosition = Vector3.zero;
				if (shadowCasterObj) {
					ShadowPathWayPoints activeShadowPath = GetShadowPath (teleTransGate);
					if (activeShadowPath) {
						Vector3 planeNormal = activeShadowPath.shadowWallDir;
						raycastPlane.SetNormalAndPosition (planeNormal, teleTransGate.teleportTransObj.transform.position);
						lightRay.origin = transform.position;
						// An orthographic light casts parallel rays along its forward axis; a
						// perspective light casts from its own position through the player.
						if (teleTransGate.shadowProjector.lightCamera.orthographic)
							lightRay.direction = teleTransGate.shadowProjector.lightCamera.transform.forward;
						else {
							lightRay.direction = transform.position - teleTransGate.shadowProjector.lightCamera.transform.position;
							lightRay.direction.Normalize ();
						}
						setDestPos = RaycastPlane(lightRay, raycastPlane, ref destPosition);
					}
				}
				if (!setDestPos)
					destPosition = teleTransGate.teleportTransObj.transform.position;
				if (navAgentObject) {
					navAgentObject.SetActive (true);
					NavMeshAgent navAgent = navAgentObject.GetComponent<NavMeshAgent> ();
					navAgent.enabled = false;
					// Each yield leaves a frame between steps: the agent is moved while disabled
					// and then enabled, which places it on the nav mesh, and the position read
					// back is that adjusted point.
					yield return null;
					navAgent.transform.position = destPosition;
					Debug.Log ("[NavAgent]OriginalPos: " + destPosition.x + ", " + destPosition.y + ", " + destPosition.z);
					yield return null;
					navAgent.enabled = true;
					yield return null;
					destPosition = navAgent.transform.position;
					Debug.Log ("[NavAgent]AdjustDestPos: " + destPosition.x + ", " + destPosition.y + ", " + destPosition.z);
					navAgent.enabled = false;
					navAgentObject.SetActive (false);
				}

				Rigidbody rigid = GetComponent<Rigidbody> ();
				rigid.isKinematic = false;
				rigid.freezeRotation = true;
				rigid.constraints = RigidbodyConstraints.FreezePositionZ;

				bool orgValue = agent.enabled;
				agent.enabled = false;
				Collider collider = GetComponent<Collider> ();
				collider.enabled = false;
				yield return null;
				Quaternion destRot = teleTransGate.teleportTransObj.GetTeleportRotation (transform.forward);
				Vector3 deltaPos = destPosition - transform.position;
				Vector3 teleportSpeed;
				// A per-second velocity, e.g. 3 units over 0.5 s gives 6 units per second; with a
				// near-zero time the loop snaps on its first frame anyway.
				if (teleportTime <= 0.001f)
					teleportSpeed = deltaPos;
				else
					teleportSpeed = deltaPos / teleportTime;
				Vector3 orgPos = transform.position;
				float timeCounter = 0.0f;
				while (true) {
					float dTime = Time.deltaTime;
					timeCounter += dTime;
					// The last frame places the player exactly at the destination, so accumulated
					// step error does not remain.
					if (timeCounter >= teleportTime) {
						transform.position = destPosition;
						break;
					}
					orgPos += teleportSpeed * dTime;
					transform.position = orgPos;
					transform.rotation = destRot;
					yield return null;
				}
				// The extra frames before and after restoring the agent and physics let the new
				// position settle first.
				yield return null;
				agent.enabled = orgValue;
				collider.enabled = true;
				rigid.isKinematic = true;
				rigid.freezeRotation = false;
				rigid.constraints = RigidbodyConstraints.None;
				yield return null;
				Debug.Log ("[AfterTeleport]pos: " + transform.position.x + ", " + transform.position.y + ", " + transform.position.z);
			}
		}

		/// <summary>
		/// Turns the player along a normal gate's axis for the direction being taken. No axis keeps
		/// the current facing; Negative flips the axis; BothDir picks whichever sign is closer to
		/// the current forward, so a forward with a dot of -0.3 against the axis flips it. The
		/// rigidbody and agent are switched out for the single frame of the rotation.
		/// </summary>
		private IEnumerator SetShadowTransDirection (NormalShadowTransGate nrmTransGate, bool toShadow) {
			if (nrmTransGate) {
				if (!shadowCasterObj) {
					animator.SetFloat (walkSpeedHash, 0.0f);
					animator.SetBool ("is near", true);
					while (true) {
						AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
						if (stateInfo.IsName ("Idle"))
							break;
						yield return null;
					}
				}
				TransAxisType axisType = TransAxisType.None;
				TransDirType dirType = TransDirType.BothDir;
				if (toShadow) {
					axisType = nrmTransGate.toShadowAxis;
					dirType = nrmTransGate.toShadowDir;
				} else {
					axisType = nrmTransGate.fromShadowAxis;
					dirType = nrmTransGate.fromShadowDir;
				}
				Vector3 destDir;
				if (axisType == TransAxisType.None)
					destDir = transform.forward;
				else {
					if (axisType == TransAxisType.AxisX)
						destDir = nrmTransGate.transform.right;
					else
						destDir = nrmTransGate.transform.forward;
					if (dirType == TransDirType.Negative)
						destDir = -destDir;
					else if (dirType == TransDirType.BothDir) {
						float dotValue = Vector3.Dot (transform.forward, destDir);
						if (dotValue < 0.0f)
							destDir = -destDir;
					}
				}
				Rigidbody rigid = GetComponent<Rigidbody> ();
				rigid.isKinematic = false;
				rigid.freezeRotation = true;
				rigid.constraints = RigidbodyConstraints.FreezePositionZ;

				bool orgValue = agent.enabled;
				agent.enabled = false;
				yield return null;
				if (axisType != TransAxisType.None)
					transform.rotation = Quaternion.LookRotation (destDir);
				yield return null;
				agent.enabled = orgValue;
				rigid.isKinematic = true;
				rigid.freezeRotation = false;
				rigid.constraints = RigidbodyConstraints.None;
			}
		}

		/// <summary>
		/// Updates every registered gate: each learns the player's state and becomes transferable
		/// only if it supports the transfer that is now possible, out of shadow when in shadow and
		/// into shadow otherwise. forceUpdate lets Start push the state even when it has not
		/// changed.
		/// </summary>
		private void SetShadowState (bool shadow, bool forceUpdate = false) {
			if (shadowState != shadow || forceUpdate) {
				shadowState = shadow;
				List<ShadowTransGate> list = ShadowTransGate.GetShadowTransGateList ();
				foreach (ShadowTransGate each in list) {
					if (!each)
						continue;
					each.playerShadowState = shadowState;
					TransferType TransType = shadowState ? TransferType.TransFromShadow : TransferType.TransToShadow;
					if (each.CheckShadowTransTypeSupport(TransType))
						each.transferable = true;
					else
						each.transferable = false;
				}
			}
		}

		/// <summary>
		/// With a shadow caster and a shadow path, projects the player's position along the light
		/// onto the shadow wall, then moves it adjdist back along the ray towards the light; it
		/// returns false and leaves shadowPos unchanged otherwise.
		/// </summary>
		private bool GetShadowEffectPosition (ShadowTransGate transGate, float adjdist, ref Vector3 shadowPos) {
			if (shadowCasterObj) {
				ShadowPathWayPoints wallProjector = GetShadowPath(transGate);
				if (wallProjector != null) {
					raycastPlane.SetNormalAndPosition (wallProjector.shadowWallDir, wallProjector.shadowWall.position);
					if (transGate.shadowProjector.lightCamera.orthographic)
						lightRay.direction = transGate.shadowProjector.lightCamera.transform.forward;
					else {
						lightRay.direction = transform.position - transGate.shadowProjector.lightCamera.transform.position;
						lightRay.direction.Normalize ();
					}
					lightRay.origin = transform.position;
					Vector3 pos = Vector3.zero;
					if (RaycastPlane (lightRay, raycastPlane, ref pos)) {
						shadowPos = pos - lightRay.direction * adjdist;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Shadow-gate switch into shadow form. It binds the gate's projector and camera effects,
		/// plays the gate animation and waits up to five seconds for ShadowGate, then spawns
		/// particles and fades the body out. It hides the "girl" layer, teleports or turns the
		/// player, fades the shadow in (material path only), and records the bound gate and state.
		/// Finally it waits up to five seconds for Idle and settles the move mode and the gate's
		/// end state.
		/// </summary>
		private IEnumerator TransToShadow (ShadowTransGate transGate) {
			if (TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType)) {
				transGate.inShadowTransState = true;
				if (transGate.playMaker && !string.IsNullOrEmpty (transGate.startTransState))
					transGate.playMaker.SetState (transGate.startTransState);

				if (transGate.shadowProjector != null && shadowCasterObj != null) {
					transGate.shadowProjector.enableShadowProjector = true;
					transGate.shadowProjector.bindShadowCasterObj = shadowCasterObj;

					CameraMaterialChange cameraMaterialChange = Camera.main.GetComponent<CameraMaterialChange>();
					if (cameraMaterialChange)
						cameraMaterialChange.shadowCastObj = shadowCasterObj;

					if (null != Camera.main.GetComponent<VibrateEffect>()) {
						Camera.main.GetComponent<VibrateEffect>().enabled = true;
						Camera.main.GetComponent<VibrateEffect>().StartVibrate (transGate.shadowProjector.transform.position);
					}

					if (null != Camera.main.GetComponent<PostProcessingBehaviour> () && null != transGate.sampleProfile) {
						Camera.main.GetComponent<PostProcessingBehaviour> ().enabled = true;
						Camera.main.GetComponent<PostProcessingBehaviour> ().StartPostProcess (transGate.sampleProfile);
					}
				}

				shadowTransState = true;
				startShadowTransProc = false;

				// Forward is zeroed before the trigger so movement input does not carry into the
				// gate animation.
				animator.SetFloat (forwardHash, 0.0f);
				animator.SetTrigger ("shadow gate");

				transGate.shadowProjector.enableDistortEffect = true;

				float delayTime = 0.0f;
				// Gives up waiting after five seconds so the transfer cannot hang if ShadowGate is
				// never called.
				while (!startShadowTransProc) {
					if (delayTime > 5.0f)
						break;
					delayTime += Time.deltaTime;
					yield return null;
				}
				ShadowSwitchEvent evShadowSwitch = new ShadowSwitchEvent ();
				evShadowSwitch.isStart = true;
				evShadowSwitch.switchTrigger = transGate.gameObject;
				TEventManager.GetInstance ().SendEvent (evShadowSwitch);

				if (effectController != null) {
					Vector3 playerForward = Camera.main.transform.forward;
					playerForward.y = 0.0f;
					playerForward.Normalize ();
					Quaternion rot;
					//animator.transform.forward & playerForward is reversed
					if (Vector3.Dot (Vector3.right, -playerForward) < -0.99f) {
						rot = Quaternion.LookRotation (-playerForward);
					rot *= Quaternion.AngleAxis (-90, Vector3.up);
					} else {
						rot = Quaternion.FromToRotation (Vector3.right, -playerForward);
					}
					Vector3 playerEffectPos = transform.position + transform.rotation * effectRelPos;
					effectController.StartParticles (TransferEffectController.EffectType.RealityFadeIn, playerEffectPos, rot);

					Vector3 shadowEffectPos = playerEffectPos;
					if (GetShadowEffectPosition (transGate, 0.1f, ref shadowEffectPos))
						effectController.StartParticles (TransferEffectController.EffectType.ShadowFadeIn, shadowEffectPos, rot);
				}
				// With a shadow caster the body fades where it stands; without one the player also
				// walks to the gate while fading.
				if (shadowCasterObj != null) {
					yield return TransShadowFadeOut ();
				} else {
					yield return TeleportAndTransShadowFadeOut (transGate.transform.position, transGate.maxTransferDist);
				}
				Camera.main.cullingMask &= ~(1<<LayerMask.NameToLayer("girl"));

				if (transGate.transGateType == ShadowTransGateType.Teleport) {
					yield return TeleportToDestTransGate (transGate as TeleportShadowTransGate);
				} else if (transGate.transGateType == ShadowTransGateType.Normal) {
					yield return SetShadowTransDirection (transGate as NormalShadowTransGate, true);
				}
				// Only the material path has a separate shadow fade-in; with a shadow caster the
				// separator line stays at 0.
				if (shadowCasterObj == null) {
					SetShadowCastingMode (ShadowCastingMode.ShadowsOnly);
					yield return TransShadowFadeIn ();
				}

				if (effectController != null) {
					effectController.StopParticles (TransferEffectController.EffectType.RealityFadeIn);
					effectController.StopParticles (TransferEffectController.EffectType.ShadowFadeIn);
				}

				bindShadowTransGate = transGate;
				SetShadowState (true);

				evShadowSwitch.isStart = false;
				evShadowSwitch.switchTrigger = transGate.gameObject;
				TEventManager.GetInstance ().SendEvent (evShadowSwitch);

				delayTime = 0.0f;
				// Waits for Idle, for at most five seconds, before switching off the distortion
				// and ending the transfer.
				while (delayTime < 5.0f) {
					AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
					if (stateInfo.IsName ("Idle"))
						break;
					delayTime += Time.deltaTime;
					yield return null;
				}
				transGate.shadowProjector.enableDistortEffect = false;
				shadowTransState = false;
				transGate.transGateState = ShadowGateEffectState.Activate;
				shadowPath = GetShadowPathGameObj (transGate);
				if (shadowPath) {
					moveMode = MoveMode.ShadowMode;
				}
				// A teleport gate prefers its destination's end state and falls back to its own;
				// other gates use their own.
				if (transGate.transGateType == ShadowTransGateType.Teleport) {
					TeleportShadowTransGate teleTransGate = transGate as TeleportShadowTransGate;
					if (teleTransGate.teleportTransObj && teleTransGate.teleportTransObj.playMaker && !string.IsNullOrEmpty (teleTransGate.teleportTransObj.endTransState))
						teleTransGate.teleportTransObj.playMaker.SetState (teleTransGate.teleportTransObj.endTransState);
					else if (teleTransGate.playMaker && !string.IsNullOrEmpty (teleTransGate.endTransState))
						teleTransGate.playMaker.SetState (transGate.endTransState);
				} else {
					if (transGate.playMaker && !string.IsNullOrEmpty (transGate.endTransState))
						transGate.playMaker.SetState (transGate.endTransState);
				}
				transGate.inShadowTransState = false;
			}
		}

		/// <summary>
		/// Shadow-gate switch back to normal form. It has the same gate-animation wait as
		/// TransToShadow, but only the material path fades out and walks to the gate. The "girl"
		/// layer is shown before the particles and TransShadowFadeIn, and camera effects,
		/// distortion and projector bindings are released only after the player reaches Idle or
		/// five seconds pass.
		/// </summary>
		private IEnumerator TransFromShadow (ShadowTransGate transGate) {
			if (TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType)) {
				transGate.inShadowTransState = true;
				if (transGate.playMaker && !string.IsNullOrEmpty (transGate.startTransState))
					transGate.playMaker.SetState (transGate.startTransState);

				shadowTransState = true;
				startShadowTransProc = false;

				animator.SetFloat (forwardHash, 0.0f);
				animator.SetTrigger ("shadow gate");

				transGate.shadowProjector.enableDistortEffect = true;

				float delayTime = 0.0f;
				while (!startShadowTransProc) {
					if (delayTime > 5.0f)
						break;
					delayTime += Time.deltaTime;
					yield return null;
				}
				ShadowSwitchEvent evShadowSwitch = new ShadowSwitchEvent ();
				evShadowSwitch.isStart = true;
				evShadowSwitch.switchTrigger = transGate.gameObject;
				TEventManager.GetInstance ().SendEvent (evShadowSwitch);

				if (shadowCasterObj == null) {
					yield return TeleportAndTransShadowFadeOut (transGate.transform.position, transGate.maxTransferDist);
					// Casting off keeps the faded shadow from showing while the player is moved.
					SetShadowCastingMode (ShadowCastingMode.Off);
				}
				if (transGate.transGateType == ShadowTransGateType.Teleport) {
					yield return TeleportToDestTransGate (transGate as TeleportShadowTransGate);
				} else if (transGate.transGateType == ShadowTransGateType.Normal) {
					yield return SetShadowTransDirection (transGate as NormalShadowTransGate, false);
				}
				Camera.main.cullingMask |= 1<<LayerMask.NameToLayer("girl");
				if (effectController != null) {
					Vector3 playerForward = Camera.main.transform.forward;
					playerForward.y = 0.0f;
					playerForward.Normalize ();
					Quaternion rot;
					//animator.transform.forward & playerForward is reversed
					if (Vector3.Dot (Vector3.right, -playerForward) < -0.99f) {
						rot = Quaternion.LookRotation (-playerForward);
					rot *= Quaternion.AngleAxis (-90, Vector3.up);
					} else {
						rot = Quaternion.FromToRotation (Vector3.right, -playerForward);
					}
					Vector3 playerEffectPos = transform.position + transform.rotation * effectRelPos;
					effectController.StartParticles (TransferEffectController.EffectType.RealityFadeOut, playerEffectPos, rot);

					Vector3 shadowEffectPos = playerEffectPos;
					if (GetShadowEffectPosition (transGate, 0.1f, ref shadowEffectPos))
						effectController.StartParticles (TransferEffectController.EffectType.ShadowFadeOut, shadowEffectPos, rot);
				}

				yield return TransShadowFadeIn ();
				if (effectController) {
					effectController.StopParticles (TransferEffectController.EffectType.RealityFadeOut);
					effectController.StopParticles (TransferEffectController.EffectType.ShadowFadeOut);
				}

				SetShadowState (false);
				bindShadowTransGate = null;
				evShadowSwitch.isStart = false;
				evShadowSwitch.switchTrigger = transGate.gameObject;
				TEventManager.GetInstance ().SendEvent (evShadowSwitch);

				delayTime = 0.0f;
				while (delayTime < 5.0f) {
					AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo (0);
					if (stateInfo.IsName ("Idle"))
						break;
					delayTime += Time.deltaTime;
					yield return null;
				}
				transGate.shadowProjector.enableDistortEffect = false;

				// Ends the vibration and post-processing started when the player entered shadow
				// form.
				if (null != Camera.main.GetComponent<VibrateEffect>()) {
					Camera.main.GetComponent<VibrateEffect>().EndVibrate ();
				}
				if (null != Camera.main.GetComponent<PostProcessingBehaviour> ())
					Camera.main.GetComponent<PostProcessingBehaviour> ().EndPostProcess ();

				shadowTransState = false;
				transGate.transGateState = ShadowGateEffectState.Activate;
				shadowPath = null;
				animator.SetFloat (walkSpeedHash, 0.0f);
				moveMode = MoveMode.NormalMode;

				// Unbinds the projector and camera material only when a shadow caster was bound on
				// entry.
				if ((transGate.shadowProjector != null) && shadowCasterObj) {
					transGate.shadowProjector.enableShadowProjector = false;
					transGate.shadowProjector.bindShadowCasterObj = null;

					CameraMaterialChange cameraMaterialChange = Camera.main.GetComponent<CameraMaterialChange>();
					if (cameraMaterialChange)
						cameraMaterialChange.shadowCastObj = null;
				}

				if (transGate.transGateType == ShadowTransGateType.Teleport) {
					TeleportShadowTransGate teleTransGate = transGate as TeleportShadowTransGate;
					if (teleTransGate.teleportTransObj && teleTransGate.teleportTransObj.playMaker && !string.IsNullOrEmpty (teleTransGate.teleportTransObj.endTransState))
						teleTransGate.teleportTransObj.playMaker.SetState (teleTransGate.teleportTransObj.endTransState);
					else if (teleTransGate.playMaker && !string.IsNullOrEmpty (teleTransGate.endTransState))
						teleTransGate.playMaker.SetState (transGate.endTransState);
				} else {
					if (transGate.playMaker && !string.IsNullOrEmpty (transGate.endTransState))
						transGate.playMaker.SetState (transGate.endTransState);
				}
				transGate.inShadowTransState = false;
			}
		}

		/// <summary>
		/// Entry point for a shadow gate: it ignores a null gate or a transfer already in progress,
		/// and starts the direction that the current state allows only if the gate supports it.
		/// </summary>
		protected void StartTransferShadowProcess (ShadowTransGate transGate) {
			if (transGate && !shadowTransState) {
				if (!shadowState) {
					if (transGate.CheckShadowTransTypeSupport (TransferType.TransToShadow))
						StartCoroutine (TransToShadow (transGate));
				} else {
					if (transGate.CheckShadowTransTypeSupport (TransferType.TransFromShadow))
						StartCoroutine (TransFromShadow (transGate));
				}
			}
		}

		/// <summary>
		/// StartParticals and StopParticals reach every ParticleSystem under the given object,
		/// nested children included.
		/// </summary>
		private void StartParticals (GameObject particals) {
			ParticleSystem[] ps = particals.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < ps.Length; ++i) {
				ps [i].Play ();
			}
		}
		private void StopParticals (GameObject particals) {
			ParticleSystem[] ps = particals.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < ps.Length; ++i) {
				ps [i].Stop ();
			}
		}
		/// <summary>
		/// Applies the mode to every cached renderer; the fades switch between Off, ShadowsOnly and
		/// On to hide or show the body and its shadow.
		/// </summary>
		public void SetShadowCastingMode (ShadowCastingMode shadowCastMode) {
			for (int i = 0; i < meshRenderers.Length; ++i) {
				meshRenderers [i].shadowCastingMode = shadowCastMode;
			}
		}
		public void EnableRenderer (bool bEnable) {
			for (int i = 0; i < meshRenderers.Length; ++i) {
				meshRenderers [i].enabled = bEnable;
			}
		}

		/// <summary>
		/// Releases the wait at the start of either ShadowTransGate coroutine; it is ignored when
		/// the input type check fails.
		/// </summary>
		public void ShadowGate () {
			if (TPrefabSingleton<TInputManager>.GetInstance ().CheckInputControllerType (TPrefabSingleton<TInputManager>.instance.inputType)) {
				startShadowTransProc = true;
			}
		}

		/// <summary>
		/// Swaps every renderer to alphaBlendMat, then lowers "_Opacity" linearly from fadeStart to
		/// 0 over duration, e.g. fadeStart 1 and duration 2 give 0.75 after half a second. The
		/// final write pins it at exactly 0.
		/// </summary>
		private IEnumerator FadeOutProgress (float duration) {
			for (int i = 0; i < meshRenderers.Length; ++i) {
				meshRenderers [i].material = alphaBlendMat;
			}
			float t = 0.0f;
			while (t < duration) {
				t += Time.deltaTime;
				for (int i = 0; i < meshRenderers.Length; ++i) {
					meshRenderers [i].material.SetFloat ("_Opacity", fadeStart * (1 - t / duration));
				}
				yield return new WaitForEndOfFrame ();
			}
			for (int i = 0; i < meshRenderers.Length; ++i) {
				meshRenderers [i].material.SetFloat ("_Opacity", 0);
			}
		}
		/// <summary>
		/// The fade currently running; a new fade request stops it first, so fade-in and fade-out
		/// never run at the same time.
		/// </summary>
		private IEnumerator fadeInOutCoroutine;

		void OnFadeOutPlayer (TGameObjEvent eventData) {
			FadeOutPlayerEvent fadeOutEvent = eventData as FadeOutPlayerEvent;

			if (null != fadeInOutCoroutine)
				StopCoroutine (fadeInOutCoroutine);
			fadeInOutCoroutine = FadeOutProgress (fadeOutEvent.duration);
			StartCoroutine (fadeInOutCoroutine);
		}

		/// <summary>
		/// Raises "_Opacity" from 0 to fadeStart on whatever materials are assigned, then puts back
		/// the materials cached in Start, replacing the alpha-blend instances.
		/// </summary>
		private IEnumerator FadeInProgress (float duration) {
			float t = 0.0f;
			while (t < duration) {
				t += Time.deltaTime;
				for (int i = 0; i < meshRenderers.Length; ++i) {
					meshRenderers [i].material.SetFloat ("_Opacity", fadeStart * (t / duration));
				}
				yield return new WaitForEndOfFrame ();
			}
			for (int i = 0; i < meshRenderers.Length; ++i) {
				meshRenderers [i].material.SetFloat ("_Opacity", fadeStart);
			}
			for (int i = 0; i < meshRenderers.Length; ++i) {
				meshRenderers [i].material = originalMats [i];
			}
		}

		void OnFadeInPlayer (TGameObjEvent eventData) {
			FadeInPlayerEvent fadeInEvent = eventData as FadeInPlayerEvent;

			if (null != fadeInOutCoroutine)
				StopCoroutine (fadeInOutCoroutine);
			fadeInOutCoroutine = FadeInProgress (fadeInEvent.duration);
			StartCoroutine (fadeInOutCoroutine);
		}
    }
}
