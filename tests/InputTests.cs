/*
 * Builds the Attic level with a camera, a ground, the girl and interactive objects. Simulated
 * keys, buttons, sticks and mouse are then fed through the host frame by frame, and the tests
 * check which game or UI events fire and how the girl moves. PlayScene uses reflection to write
 * private animator fields and to read controller state. Its input helpers put each press and each
 * release on its own frame. Each test calls TestScenes.Fresh and then PlayScene.Attic, and
 * registers its listeners only after Attic returns, so events sent during setup are not collected.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Common.PlayMaker;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    // Builders of the Attic level as its scene holds the girl and interactive objects (shared by InputTests and InteractionTests).
    public static class PlayScene
    {
        // A field of the object or of its base classes, public or not.
        static FieldInfo FindField(object o, string field)
        {
            // Climbs from the runtime type through each base type, because GetField with these
            // flags does not return private fields declared on a base class. When a name repeats,
            // the most derived declaration wins.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f;
            }
            // A misspelled or renamed field fails the test here with the field's name, instead of
            // returning null.
            throw new MissingFieldException(field);
        }

        public static void Set(object o, string field, object value) { FindField(o, field).SetValue(o, value); }

        /// <summary>
        /// The cast is checked only at run time, so asking for the wrong T throws
        /// InvalidCastException.
        /// </summary>
        public static T Field<T>(object o, string name) { return (T)FindField(o, name).GetValue(o); }

        public static Animator.StateDefinition State(string name, bool loop = true, string next = null, string whenTrue = null)
        {
            // Every state gets a 0.2 s length, and the other arguments pass through as given. For
            // example, State("Idle") is a looping state with no successor and no condition.
            return new Animator.StateDefinition { name = name, loop = loop, next = next, whenTrue = whenTrue, length = 0.2f };
        }

        // The Attic level with a ground, the camera above and behind the origin; input passes its first ignored frames.
        public static void Attic(Action build, TInputManager.InputType input)
        {
            // The camera, the ground and the caller's objects are all made inside the callback
            // that TestScenes.Level receives.
            TestScenes.Level("Attic", () =>
            {
                TInputManager.instance.inputType = input;
                // At (0, 6, -10), pitched 20 degrees down, the camera looks along +z. Points ahead
                // of the origin with positive z therefore land on screen and can be clicked.
                Camera.main.transform.position = new Vector3(0f, 6f, -10f);
                Camera.main.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
                // The ground spans -20 to 20 in x and z, with its top face at y = 0. A click aimed
                // at a world point with y = 0 hits its surface.
                Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), "Untagged", false);
                build();
            });
            // The type is set both inside the build and after Level returns, so it is in place
            // during setup and for the frames run next.
            TInputManager.instance.inputType = input;
            Host.Run(0.3f);
        }

        public static GameObject Box(string name, Vector3 pos, Vector3 size, string tag, bool trigger, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            // The parent is set with worldPositionStays false before the position is assigned, so
            // pos is a world position for children as well.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.position = pos;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return go;
        }

        public static List<TGameObjEvent> Listen(TGameObjEventType type)
        {
            List<TGameObjEvent> got = new List<TGameObjEvent>();
            // The listener is not unregistered and keeps adding to the returned list for the rest
            // of the test.
            TEventManager.instance.RegisterEventListener(type, e => got.Add(e));
            return got;
        }

        // The girl: body collider on a kinematic body, agent, animator (root motion from "Forward"), mesh, timeline proxy.
        public static T Girl<T>(Vector3 pos) where T : PlayerMoveController
        {
            GameObject go = new GameObject("Girl");
            // The object is configured while inactive and activated only at the end, so its
            // components come up with every field already set.
            go.SetActive(false);
            go.tag = "Player";
            go.transform.position = pos;
            go.AddComponent<Rigidbody>().isKinematic = true;
            BoxCollider body = go.AddComponent<BoxCollider>();
            // A 0.4 by 1.6 by 0.4 body centred 0.8 up stands from y = 0 to y = 1.6, resting on the
            // ground's top face.
            body.center = new Vector3(0f, 0.8f, 0f);
            body.size = new Vector3(0.4f, 1.6f, 0.4f);
            go.AddComponent<NavMeshAgent>();
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController();
            // Three states are written into the animator's private state list. TeleportPos names
            // teleportPos as its whenTrue condition, and root motion is taken from Forward with a
            // speed value of 2.
            Set(animator, "m_States", new[] { State("Idle"), State("TeleportPos", true, null, "teleportPos"), State("walk or run") });
            Set(animator, "m_RootMotionParameter", "Forward");
            Set(animator, "m_RootMotionSpeed", 2f);
            GameObject mesh = new GameObject("Mesh");
            mesh.transform.SetParent(go.transform, false);
            mesh.AddComponent<MeshRenderer>().material = new Material();
            T girl = go.AddComponent<T>();
            // SetParent with false keeps the new object's zero local position, so the timeline
            // proxy sits at the girl's origin.
            girl.timelineTrans = new GameObject("TimelineProxy").transform;
            girl.timelineTrans.SetParent(go.transform, false);
            // Only the mouse controller gets a nav leader: a 0.3-unit trigger box three units
            // above the starting point.
            if (girl is PlayerMoveMouseController)
                (girl as PlayerMoveMouseController).navLeaderObject = Box("NavLeader", pos + Vector3.up * 3f, Vector3.one * 0.3f, "Untagged", true);
            go.SetActive(true);
            return girl;
        }

        // An interactive object (tag "InteractObject"): hints, joystick box, interact trigger, start trigger setting `state` on its FSM.
        public static InteractObjectEx Thing(string name, Vector3 pos, InteractHintType type, bool joystickX = false, string state = "Use")
        {
            // The root box is solid and tagged InteractObject, so mouse clicks hit it. The child
            // boxes added below are triggers.
            GameObject go = Box(name, pos, Vector3.one, "InteractObject", false);
            go.SetActive(false);
            PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
            fsm.FsmName = name;
            InteractHintController hint = go.AddComponent<InteractHintController>();
            hint.hintType = type;
            hint.isJoystickX = joystickX;
            go.AddComponent<UIHintController>();
            // The start trigger's only event targets this object's own FSM. The click test later
            // expects the default state, Use.
            PlayMakerFSMEvent setState = go.AddComponent<PlayMakerFSMEvent>();
            setState.playMakerFSMObject = fsm;
            setState.stateName = state;
            go.AddComponent<StartInteractTrigger>().interactEvents = new InteractEvent[] { setState };
            InteractObjectEx thing = go.AddComponent<InteractObjectEx>();
            thing.joystickBoxCollider = Box("JoystickBox", pos, new Vector3(1f, 1f, 1f), "Untagged", true, go.transform).GetComponent<BoxCollider>();
            // The interact trigger is offset one unit toward -z, on the camera side, and is two
            // units tall.
            thing.interactTrigger = Box("InteractTrigger", pos - new Vector3(0f, 0f, 1f), new Vector3(1f, 2f, 1f), "InteractTrigger", true, go.transform);
            // Both child triggers go on Ignore Raycast, which Unity raycasts skip by default, so
            // clicks reach the root box instead of the triggers.
            thing.joystickBoxCollider.gameObject.layer = thing.interactTrigger.layer = LayerMask.NameToLayer("Ignore Raycast");
            thing.enableRMouseClickExit = true;
            go.SetActive(true);
            return thing;
        }

        // An item picked up by the left hand (FinalIK interaction object whose event at 0.3 s calls OnPickUp), the girl given an interaction system.
        public static PickUpItemController PickUp(GameObject girl, Vector3 pos)
        {
            girl.AddComponent<RootMotion.FinalIK.InteractionSystem>();
            GameObject item = new GameObject("Apple");
            item.transform.position = pos;
            PickUpItemController pick = item.AddComponent<PickUpItemController>();
            pick.pickUpItem = item.AddComponent<RootMotion.FinalIK.InteractionObject>();
            // The event's recipient is the item itself, so the PickUpItemController on the same
            // object is the one that receives OnPickUp.
            pick.pickUpItem.events = new[] { new RootMotion.FinalIK.InteractionObject.InteractionEvent { time = 0.3f,
                messages = new[] { new RootMotion.FinalIK.InteractionObject.Message { function = "OnPickUp", recipient = item } } } };
            return pick;
        }

        // Runs the FSM's TStartInteract as PlayMaker runs it (back button bound to the object's FSM) until it finishes.
        public static TStartInteract StartInteract(GameObject owner, Action<TStartInteract> fields = null)
        {
            TStartInteract action = new TStartInteract();
            // Reset runs first. The fields the inspector would normally fill are then given
            // values: new owner targets, canBack on, an empty camera switch and an empty
            // activation item name.
            action.Reset();
            action.gameObject = new HutongGames.PlayMaker.FsmOwnerDefault();
            action.playmakerGameObject = new HutongGames.PlayMaker.FsmOwnerDefault();
            action.canBack = true;
            action.cameraSwitch = new HutongGames.PlayMaker.FsmGameObject();
            action.activateItemName = "";
            action.activateItemTargetObject = new HutongGames.PlayMaker.FsmGameObject();
            // The caller's callback runs after these defaults, so it can override any of them
            // before the action runs.
            fields?.Invoke(action);
            PlayMakerActionTests.Act(action, owner.GetComponent<PlayMakerFSM>());
            return action;
        }

        /// <summary>
        /// Projects through Camera.main, so the result is only meaningful after Attic has placed
        /// the camera.
        /// </summary>
        public static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

        /// <summary>
        /// The button is held for one frame and released on the next, so the press and the release
        /// each get their own frame. Button 1 is the right mouse button.
        /// </summary>
        public static void Click(Vector3 screen, int button = 0)
        {
            Host.SetMousePosition(screen);
            Host.SetMouseButton(button, true);
            Host.Step();
            Host.SetMouseButton(button, false);
            Host.Step();
        }

        public static void Click(GameObject target) { Click(Screen(target.transform.position)); }

        // The stick held for 0.3 s, then let go for a frame.
        public static void HoldStick(string axis, float value)
        {
            Host.SetAxis(axis, value);
            Host.Run(0.3f);
            Host.SetAxis(axis, 0f);
            Host.Step();
        }

        /// <summary>
        /// Uses the same two-frame down-then-up pattern as Click, but with a named button.
        /// </summary>
        public static void Press(string button)
        {
            Host.SetButton(button, true);
            Host.Step();
            Host.SetButton(button, false);
            Host.Step();
        }
    }

    // Input: the host's keys, buttons, sticks and mouse through TInputManager to the game's events and the girl.
    [Collection("Engine")]
    public class InputTests
    {
        public InputTests()
        {
            // xUnit builds a new instance for every test case, so each case starts in a fresh
            // scene.
            TestScenes.Fresh();
        }

        [Fact]
        public void PadButtonsAndStickBecomeGameEventsAndUiEventsInUiMode()
        {
            PlayScene.Attic(() => { }, TInputManager.InputType.Joystick);
            var interact = PlayScene.Listen(TGameObjEventType.EventType_InteractButtonDown);
            var axis = PlayScene.Listen(TGameObjEventType.EventType_DelayJoystickAxis);
            var uiInteract = new List<bool>();
            TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_UI_InteractButton, e => uiInteract.Add(((UIInteractButtonEvent)e).isButtonDown));
            // In play mode, one Interact press raises one game event. The held stick's first
            // delayed axis event reports horizontal 1.
            PlayScene.Press("Interact");
            PlayScene.HoldStick("JHorizontal", 1f);
            Assert.Single(interact);
            Assert.Equal(1f, ((DelayJoystickAxisEvent)axis[0]).horizontal);

            // With UI mode on, the same press adds no game event. Instead it sends a UI event on
            // both press and release, hence true followed by false.
            TInputManager.instance.uiOperateMode = true;
            PlayScene.Press("Interact");
            Assert.Single(interact);
            Assert.Equal(new[] { true, false }, uiInteract);
        }

        [Theory]
        [InlineData(false, TGameObjEventType.EventType_MouseRightButtonClick)]
        [InlineData(true, TGameObjEventType.EventType_UI_MouseRightButtonClick)]
        public void RightClickIsAGameOrUiEventByMode(bool uiMode, TGameObjEventType expected)
        {
            PlayScene.Attic(() => { }, TInputManager.InputType.Keyboard);
            TInputManager.instance.uiOperateMode = uiMode;
            var got = PlayScene.Listen(expected);
            // One right click at an arbitrary screen point. Single shows the mode's event type
            // fired exactly once.
            PlayScene.Click(new Vector3(100f, 100f, 0f), 1);
            Assert.Single(got);
        }

        [Fact]
        public void MouseModeClicksTellGroundObjectGateAndShadowWallApart()
        {
            GameObject thing = null, gate = null, wall = null;
            PlayScene.Attic(() =>
            {
                thing = PlayScene.Box("Chest", new Vector3(-3f, 0.5f, 4f), Vector3.one, "InteractObject", false);
                gate = PlayScene.Box("Gate", new Vector3(3f, 0.5f, 4f), Vector3.one, "ShadowTransGate", false);
                wall = PlayScene.Box("Wall", new Vector3(0f, 2f, 12f), new Vector3(6f, 4f, 0.2f), "Untagged", false);
                wall.AddComponent<ShadowWallClickBoard>().transformPairs = new TransformPair[0];
            }, TInputManager.InputType.Mouse);
            var left = PlayScene.Listen(TGameObjEventType.EventType_MouseLeftButtonClick);
            var ground = PlayScene.Listen(TGameObjEventType.EventType_GroundClick);
            var objects = PlayScene.Listen(TGameObjEventType.EventType_InteractObjClick);
            var gates = PlayScene.Listen(TGameObjEventType.EventType_ShadowTransGateClick);
            var walls = PlayScene.Listen(TGameObjEventType.EventType_ShadowWallClick);

            // The point (1, 0, 2) lies on the ground's top face. The next three clicks aim at the
            // chest, the gate and the wall.
            PlayScene.Click(PlayScene.Screen(new Vector3(1f, 0f, 2f)));
            PlayScene.Click(PlayScene.Screen(thing.transform.position));
            PlayScene.Click(PlayScene.Screen(gate.transform.position));
            PlayScene.Click(PlayScene.Screen(wall.transform.position));

            // Every click raises a left-click event, but each hit also raises only its own typed
            // event. The ground hit comes back within 0.05 of the aimed point, and Single(ground)
            // shows the clicks on tagged objects and on the wall did not also count as ground
            // clicks.
            Assert.Equal(4, left.Count);
            Assert.True((((GroundClickEvent)ground[0]).sourcePosition - new Vector3(1f, 0f, 2f)).magnitude < 0.05f);
            Assert.Same(thing, ((InteractObjClickEvent)objects[0]).interactObject);
            Assert.Same(gate, ((ShadowTransGateClickEvent)gates[0]).shadowTransGate);
            Assert.Same(wall, ((ShadowWallClickEvent)walls[0]).shadowWallObject);
            Assert.Single(ground);
        }

        [Fact]
        public void MouseDragIsOneTouchThroughItsPhases()
        {
            // Even in keyboard mode, holding the left button is reported as a touch.
            PlayScene.Attic(() => { }, TInputManager.InputType.Keyboard);
            var phases = new List<TouchPhase>();
            Vector2 last = Vector2.zero;
            TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_TouchEvent, e => { phases.Add(((TouchEvent)e).touches[0].phase); last = ((TouchEvent)e).touches[0].position; });
            Host.SetMousePosition(new Vector3(100f, 100f, 0f));
            Host.SetMouseButton(0, true);
            Host.Step();
            Host.SetMousePosition(new Vector3(150f, 120f, 0f));
            Host.Step();
            Host.SetMouseButton(0, false);
            // After release, 0.05 s of frames let the Ended phase arrive. The last position must
            // be the drag's end point (150, 120), not its start.
            Host.Run(0.05f);
            Assert.Equal(TouchPhase.Began, phases[0]);
            Assert.Contains(TouchPhase.Moved, phases);
            Assert.Equal(TouchPhase.Ended, phases[phases.Count - 1]);
            Assert.Equal(new Vector2(150f, 120f), last);
        }

        [Fact]
        public void PadConnectAndDisconnectAreReportedOnce()
        {
            PlayScene.Attic(() => { }, TInputManager.InputType.Keyboard);
            var got = new List<bool>();
            TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_JoystickConnected, e => got.Add(((JoystickConnectedEvent)e).joystickConnected));
            // One pad appears, 2.5 s of frames run, the pad list empties, and 1.2 s more run.
            // Exactly one event per change is expected, not one per frame.
            Host.SetJoystickNames(new[] { "Pad" });
            Host.Run(2.5f);
            Host.SetJoystickNames(new string[0]);
            Host.Run(1.2f);
            Assert.Equal(new[] { true, false }, got);
        }

        [Fact]
        public void NoInputIsReadWhileInputIsDisabled()
        {
            PlayScene.Attic(() => { }, TInputManager.InputType.Joystick);
            var interact = PlayScene.Listen(TGameObjEventType.EventType_InteractButtonDown);
            // With enableInputController false, the pressed button raises nothing, and
            // GetAxisValue returns false even while the stick is held at 1.
            TInputManager.instance.enableInputController = false;
            PlayScene.Press("Interact");
            Host.SetAxis("JHorizontal", 1f);
            float h, v;
            Assert.False(TInputManager.instance.GetAxisValue(out h, out v));
            Assert.Empty(interact);
        }

        [Theory]
        [InlineData(TInputManager.InputType.Keyboard, "Vertical", -1f)]
        [InlineData(TInputManager.InputType.Joystick, "JVertical", -1f)]
        public void StickOrKeysWalkTheGirlForward(TInputManager.InputType input, string axis, float value)
        {
            // In both modes, an axis value of -1 means forward, and forward moves the girl toward
            // +z, away from the camera.
            PlayerMoveCommonController girl = null;
            PlayScene.Attic(() => girl = PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero), input);
            Host.SetAxis(axis, value);
            Host.Run(1f);
            // After 1 s she is past z = 0.5 and has drifted less than 0.1 in x.
            Assert.True(girl.transform.position.z > 0.5f, "z " + girl.transform.position.z);
            Assert.True(Mathf.Abs(girl.transform.position.x) < 0.1f);
            // After release she gets one second to settle. Less than 0.05 of further z over the
            // next half second shows she has stopped.
            Host.SetAxis(axis, 0f);
            Host.Run(1f);
            float z = girl.transform.position.z;
            Host.Run(0.5f);
            Assert.True(girl.transform.position.z - z < 0.05f);
        }

        [Fact]
        public void StickTurnsTheGirlAlongANarrowPathAndRotatesOnAnIncline()
        {
            PlayerMoveCommonController girl = null;
            PlayScene.Attic(() =>
            {
                girl = PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                // The trigger box spans z from -2 to 8 and covers the girl at the origin.
                GameObject path = PlayScene.Box("Narrow", new Vector3(0f, 0.5f, 3f), new Vector3(10f, 2f, 10f), "NarrowPathTrigger", true);
                path.SetActive(false);
                NarrowPathWayPoints points = path.AddComponent<NarrowPathWayPoints>();
                points.wayPoints = new[] { new GameObject("A").transform, new GameObject("B").transform };
                // The waypoints run diagonally from (0, 0, 0.5) to (4, 0, 4.5), a 45-degree line.
                // Along it forward.x is about 0.71, which clears the 0.5 check.
                points.wayPoints[0].position = new Vector3(0f, 0f, 0.5f);
                points.wayPoints[1].position = new Vector3(4f, 0f, 4.5f);
                path.SetActive(true);
            }, TInputManager.InputType.Joystick);
            Host.SetAxis("JVertical", -1f);
            Host.Run(1.5f);
            Assert.Equal(MoveMode.NarrowPathMode, PlayScene.Field<MoveMode>(girl, "moveMode"));
            Assert.True(girl.transform.forward.x > 0.5f, "turned along the path: " + girl.transform.forward);

            Host.SetAxis("JVertical", 0f);
            // The stick is released before the incline event is sent directly. Then walkSpeed
            // above 0.5 shows she is walking, and forward.x above 0.9 shows the 90-degree turn.
            TEventManager.instance.SendEvent(new SetInclineMoveModeEvent { enableInclineMoveMode = true, inclineAngle = 90f });
            Host.SetAxis("JVertical", -1f);
            Host.Run(0.5f);
            Assert.True(girl.GetComponent<Animator>().GetFloat("walkSpeed") > 0.5f);
            Assert.True(girl.transform.forward.x > 0.9f, "incline rotates 'up' by 90 degrees: " + girl.transform.forward);
        }

        [Fact]
        public void StickWalksTheGirlAlongTheShadowPathOnly()
        {
            PlayerMoveCommonController girl = null;
            PlayScene.Attic(() =>
            {
                GameObject path = new GameObject("ShadowPath");
                path.SetActive(false);
                ShadowPathWayPoints points = path.AddComponent<ShadowPathWayPoints>();
                points.wayPoints = new[] { new GameObject("A").transform, new GameObject("B").transform };
                // The path runs along x from -5 to 5 at z = 2, passing through the girl's start
                // point at (0, 0, 2).
                points.wayPoints[0].position = new Vector3(-5f, 0f, 2f);
                points.wayPoints[1].position = new Vector3(5f, 0f, 2f);
                points.shadowWall = path.transform;
                path.SetActive(true);
                GameObject gate = new GameObject("Gate");
                gate.SetActive(false);
                gate.AddComponent<ShadowTransGate>().shadowPath = path;
                gate.SetActive(true);
                girl = PlayScene.Girl<PlayerMoveCommonController>(new Vector3(0f, 0f, 2f));
                girl.bindShadowTransGate = gate.GetComponent<ShadowTransGate>();
            }, TInputManager.InputType.Joystick);
            girl.playerShadowState = true;    // in the shadow at her bound gate, as a checkpoint restores her
            // In the shadow, forward input does not move her at all, so her position stays exactly
            // at the start.
            Host.SetAxis("JVertical", -1f);
            Host.Run(1f);
            Assert.Equal(new Vector3(0f, 0f, 2f), girl.transform.position);

            Host.SetAxis("JVertical", 0f);
            // Horizontal input moves her along the path in x, keeps z within 0.01 of 2, and turns
            // her to face her direction of travel.
            Host.SetAxis("JHorizontal", 1f);
            Host.Run(1f);
            Assert.True(girl.transform.position.x > 1f && Mathf.Abs(girl.transform.position.z - 2f) < 0.01f, "at " + girl.transform.position);
            Assert.True(girl.transform.forward.x > 0.99f);
            // The reverse run lasts 2 s, so she passes back over her start and into negative x.
            Host.SetAxis("JHorizontal", -1f);
            Host.Run(2f);
            Assert.True(girl.transform.position.x < 0f && Mathf.Abs(girl.transform.position.z - 2f) < 0.01f, "at " + girl.transform.position);
            Assert.True(girl.transform.forward.x < -0.99f);
        }

        [Fact]
        public void ClickWalksTheGirlToGroundOrObjectStartsItAndRightClickBacksOut()
        {
            PlayerMoveMouseController girl = null;
            InteractObjectEx chest = null;
            PlayScene.Attic(() =>
            {
                girl = PlayScene.Girl<PlayerMoveMouseController>(Vector3.zero);
                // The chest sits ahead and to the left at (-4, 0.5, 6), away from the first walk
                // target.
                chest = PlayScene.Thing("Chest", new Vector3(-4f, 0.5f, 6f), InteractHintType.None);
            }, TInputManager.InputType.Mouse);

            // A ground click at (3, 0, 3) walks her there, and 3 s of frames bring her within 0.2
            // of it.
            PlayScene.Click(PlayScene.Screen(new Vector3(3f, 0f, 3f)));
            Host.Run(3f);
            Assert.True((girl.transform.position - new Vector3(3f, 0f, 3f)).magnitude < 0.2f, "at " + girl.transform.position);

            PlayMakerFSM fsm = chest.GetComponent<PlayMakerFSM>();
            // Clicking the chest walks her to it and starts the interaction, which leaves the FSM
            // in Thing's default state, Use.
            PlayScene.Click(PlayScene.Screen(chest.transform.position));
            Host.Run(4f);
            Assert.Equal("Use", fsm.ActiveStateName);

            // The FSM's TStartInteract is run by hand to put her into the interact state.
            PlayScene.StartInteract(chest.gameObject);
            Assert.True(girl.isInteractState);
            // A right click near the screen corner, with enableRMouseClickExit set, backs out: the
            // FSM moves to TOS START and the UI back manager is no longer active.
            PlayScene.Click(new Vector3(10f, 10f, 0f), 1);
            Assert.Equal("TOS START", fsm.ActiveStateName);
            Assert.False(TUIManager.instance.uibackManager.isActive);
        }
    }
}
