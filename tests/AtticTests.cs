/*
 * Builds each Attic puzzle as a small GameObject tree under an inactive root, activates it, then
 * plays it through joystick or keyboard input, host clicks, PlayMaker actions and Host.Run time
 * steps. The tests check lights, positions, highlights, dispatch flags and the FSM states entered
 * or events sent. Each builder returns a holder of the objects a test inspects. Scenes that need
 * the level are built inside TestScenes.Level("Attic", ...), and the photo and light-string
 * builders run without it. Globals must run before a picker or order puzzle is built, so the
 * PlayMaker global variables are in place when those components start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Attric.GameLogic;
using Assets.Scripts.Game.Attric.PlayMaker;
using Assets.Scripts.Game.Common.GameLogic;
using HutongGames.PlayMaker;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static Game.Tests.PlayScene;
using static Game.Tests.PuzzleFrameworkTests;
using Input = Assets.Scripts.Common.TInputManager.InputType;

namespace Game.Tests
{
    // The Attic puzzles, each in a scene built as the Attic scene holds it, driven by host input and the PlayMaker actions.
    [Collection("Engine")]
    public class AtticTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so Fresh runs before every test.
        /// The "Engine" collection keeps these tests from running in parallel with the others in
        /// that collection.
        /// </summary>
        public AtticTests()
        {
            TestScenes.Fresh();
        }

        // ---- scene building (objects are made under an inactive root and woken together, as a scene load does) ----

        // Adds a component by class name (the panel classes are internal to the game).
        static Component Add(GameObject go, string type)
        {
            // Searches every type in the game assembly, which it reaches through AtticPuzzle01,
            // and takes the first type whose simple name matches. First throws
            // InvalidOperationException when no type has that name. When two namespaces hold the
            // same name, whichever type is listed first wins.
            return go.AddComponent(typeof(AtticPuzzle01).Assembly.GetTypes().First(t => t.Name == type));
        }

        // A clickable panel button: collider, highlight, interact hint and FSM.
        static GameObject Button(string name, GameObject parent, float x, float y = 0)
        {
            var b = Go(name, parent, x, y, 5);
            b.AddComponent<BoxCollider>();
            b.AddComponent<HighlightController>();
            b.AddComponent<InteractHintController>();
            b.AddComponent<PlayMakerFSM>();
            return b;
        }

        static void Globals(int frameStatus, bool iconVisible, bool highlightVisible = true)
        {
            // Assigns whole new arrays, so any global int or bool set up earlier is dropped. Later
            // steps change these values by looking them up by name with FindFsmInt and
            // FindFsmBool.
            FsmVariables.GlobalVariables.IntVariables = new[] { new FsmInt("Frame Status") { Value = frameStatus } };
            FsmVariables.GlobalVariables.BoolVariables = new[] { new FsmBool("Icon Visible") { Value = iconVisible }, new FsmBool("Highlight Visible") { Value = highlightVisible } };
        }

        // ---- input as the player gives it ----

        static void Interact() { PuzzleFrameworkTests.Press("Interact"); }

        /// <summary>
        /// Throws NullReferenceException if go has no HighlightableObject. It is called only on the
        /// icon objects that Button builds.
        /// </summary>
        static bool Highlighted(GameObject go) { return go.GetComponent<HighlightableObject>().constantlyHighlighted; }

        // ---- light path and its gamepad panel ----

        sealed class Puzzle01
        {
            public AtticPuzzle01 puzzle;
            public GameObject[] nodes, lamps;
            public GameObject action, girl;
            public PlayMakerFSM segments;
            /// <summary>
            /// Filled in build order (Leaf, Lightning, Moon, Action), so dispatches[3] belongs to
            /// the action button.
            /// </summary>
            public List<PlayMakerDispatch> dispatches = new List<PlayMakerDispatch>();

            /// <summary>
            /// A node counts as lit when its Light child is itself active, whatever the node's own
            /// active state.
            /// </summary>
            public bool Lit(int node) { return nodes[node].transform.Find("Light").gameObject.activeSelf; }
        }

        // Nodes N0 (origin) .. N4 (pass), N3 a trap; routes N0-N1 (1), N0-N3 (2), N1-N2, N2-N4, N3-N4. Lamps: leaf lights N1+N2, lightning N4, moon N3.
        static Puzzle01 BuildPuzzle01()
        {
            var p = new Puzzle01();
            var root = Go("AtticPuzzle01");
            root.SetActive(false);
            var nodes = Go("Nodes", root);
            // Each row holds the x value and the third position argument of one node. N3 is the
            // only node off the x line, at (0, 0, 1), and N4 ends the line at x 3.
            float[,] at = { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 0, 1 }, { 3, 0 } };
            p.nodes = Enumerable.Range(0, 5).Select(i =>
            {
                var n = Go("N" + i, nodes, at[i, 0], 0, at[i, 1]);
                Go("Light", n).AddComponent<Light>();
                return n;
            }).ToArray();
            p.girl = Go("Girl", root);
            p.segments = Go("Segments", root).AddComponent<PlayMakerFSM>();
            var panel = Go("Panel", root);
            // Each panel button gets an Icon child made by Button, and that icon carries the
            // collider and highlight. The dispatch points its colliderTarget at the icon and its
            // playmakerTarget at the outer button, which is why the tests check highlights on
            // GetChild(0).
            Func<string, float, float, GameObject> button = (name, x, y) =>
            {
                var b = Go(name, panel, x, y, 5);
                var icon = Button(name + "Icon", b, 0);
                Add(icon, "InteractButtonController");
                b.AddComponent<PlayMakerFSM>();
                var d = b.AddComponent<PlayMakerDispatch>();
                d.colliderTarget = icon;
                d.playmakerTarget = b;
                d.isActive = true;
                p.dispatches.Add(d);
                Add(b, "InteractButtonOperator");
                return b;
            };
            // Leaf, Lightning and Moon sit left to right at x -1, 0 and 1, with Action below at y
            // -1. The stick moves in the first test travel across this layout.
            p.lamps = new[] { button("Leaf", -1, 0), button("Lightning", 0, 0), button("Moon", 1, 0) };
            p.action = button("Action", 0, -1);
            // The panel operator is wired to its four buttons by field name through Set.
            var op = Add(panel, "AtticPuzzle01ButtonOperator");
            Set(op, "leafButton", p.lamps[0]);
            Set(op, "lightningButton", p.lamps[1]);
            Set(op, "moonButton", p.lamps[2]);
            Set(op, "actionButton", p.action);
            p.puzzle = root.AddComponent<AtticPuzzle01>();
            p.puzzle.parent = nodes;
            p.puzzle.originNode = p.nodes[0];
            p.puzzle.passNode = p.nodes[4];
            // N3 is the only trap. Lighting it and walking onto it is how the first test makes the
            // girl die.
            p.puzzle.trapNodes = new List<GameObject> { p.nodes[3] };
            p.puzzle.target = p.girl;
            // Only N0 is listed. The second test turns N0 off and expects Move to light it again,
            // so this list is what a reset restores.
            p.puzzle.initialStateOnGameOjects = new List<GameObject> { p.nodes[0] };
            p.puzzle.segmentPlayMaker = p.segments;
            p.puzzle.dispatchList = p.dispatches;
            // Rows are (from, to, weight). N0-N1 weighs 1 and N0-N3 weighs 2, so when both N1 and
            // N3 are lit the walk takes N1 first: N0-N1, N1-N2, N2-N4. When only N3 and N4 are
            // lit, N0-N3 is taken.
            int[,] routes = { { 0, 1, 1 }, { 0, 3, 2 }, { 1, 2, 1 }, { 2, 4, 1 }, { 3, 4, 1 } };
            p.puzzle.routeDataList = Enumerable.Range(0, 5).Select(i => new AtticPuzzle01.RouteData
            { from = p.nodes[routes[i, 0]], to = p.nodes[routes[i, 1]], weight = routes[i, 2] }).ToList();
            // Activating the root wakes every component together, after all their fields have been
            // set.
            root.SetActive(true);
            return p;
        }

        // The buttons' FSM graphs: "TOS START" on a lamp toggles its nodes' lights, on the action button starts the walk.
        static void PressSelected(Puzzle01 p, GameObject expected)
        {
            Interact();
            // The Interact press must put the selected button's FSM into TOS START. No graph
            // transitions are built, so the state is set back to Idle here, and the code below
            // does that state's work.
            Assert.Equal("TOS START", State(expected).ActiveStateName);
            State(expected).SetState("Idle");
            // Lamp i toggles the lights of these nodes: Leaf toggles N1 and N2, Lightning N4, Moon
            // N3. An expected object that is not a lamp (the action button) gives index -1 and
            // starts the walk with Move instead.
            int[][] lampNodes = { new[] { 1, 2 }, new[] { 4 }, new[] { 3 } };
            int lamp = Array.IndexOf(p.lamps, expected);
            if (lamp < 0)
                p.puzzle.Move();
            else
                foreach (int n in lampNodes[lamp])
                    p.nodes[n].transform.Find("Light").gameObject.SetActive(!p.Lit(n));
        }

        [Fact]
        public void LightPathDiesOnTrapResetsThenWalksLitNodesToPass()
        {
            Puzzle01 p = null;
            // p is assigned inside the callback, so it can be used only after Level returns.
            TestScenes.Level("Attic", () => p = BuildPuzzle01());
            UseInput(Input.Joystick);
            Assert.True(Highlighted(p.lamps[0].transform.GetChild(0).gameObject));

            Stick("JHorizontal", 1f);                       // leaf -> moon
            Assert.True(Highlighted(p.lamps[2].transform.GetChild(0).gameObject));
            Assert.False(Highlighted(p.lamps[0].transform.GetChild(0).gameObject));
            PressSelected(p, p.lamps[2]);                   // moon lights the trap N3
            Stick("JHorizontal", -1f);                      // moon -> lightning
            PressSelected(p, p.lamps[1]);                   // N4
            Stick("JVertical", 1f);                         // down to the action button
            PressSelected(p, p.action);
            // 2.5 s lets the walk reach the trap and lets the death reset finish. With only N3 and
            // N4 lit, N0-N3 is the only segment entered.
            Host.Run(2.5f);
            Assert.Equal(new[] { "N0-N3" }, p.segments.EnteredStates);
            Assert.False(p.Lit(3));                         // died on N3: lights and girl back at the start, buttons usable again
            // Assert.Equal uses Vector3.Equals, which compares each component exactly rather than
            // with the approximate ==. The girl must therefore sit exactly on N0.
            Assert.Equal(p.nodes[0].transform.position, p.girl.transform.position);
            Assert.All(p.dispatches, d => Assert.True(d.isActive));

            Stick("JVertical", -1f);                        // up to the lightning lamp
            PressSelected(p, p.lamps[1]);
            Stick("JVertical", -1f);                        // lightning -> leaf
            PressSelected(p, p.lamps[0]);
            Stick("JHorizontal", 1f);
            PressSelected(p, p.lamps[2]);                   // N3 lit again, but N1 weighs less
            Stick("JVertical", 1f);
            PressSelected(p, p.action);
            // 1.5 s into the second walk, every dispatch is off, so the buttons take no input
            // while she walks. They come back on once she reaches N4.
            Host.Run(1.5f);
            Assert.All(p.dispatches, d => Assert.False(d.isActive));
            Host.Run(2f);
            // EnteredStates still holds N0-N3 from the first run, so the list shows both walks in
            // order.
            Assert.Equal(new[] { "N0-N3", "N0-N1", "N1-N2", "N2-N4" }, p.segments.EnteredStates);
            Assert.Equal(p.nodes[4].transform.position, p.girl.transform.position);
            Assert.All(p.dispatches, d => Assert.True(d.isActive));
        }

        [Fact]
        public void PanelIgnoresTheButtonWhileAnyDispatchIsInactiveAndMoveDiesOnAnUnlitStart()
        {
            Puzzle01 p = null;
            TestScenes.Level("Attic", () => p = BuildPuzzle01());
            UseInput(Input.Joystick);
            // dispatches[3] is the action button's. While any dispatch is inactive the panel
            // ignores Interact, so the selected Leaf FSM enters no state.
            p.dispatches[3].isActive = false;
            Interact();
            Assert.Empty(State(p.lamps[0]).EnteredStates);

            p.dispatches[3].isActive = true;
            // With N0 unlit, N1 lit and the girl moved off the path, Move finds no lit start. It
            // must then reset instead of walking any segment.
            p.nodes[0].transform.Find("Light").gameObject.SetActive(false);
            p.nodes[1].transform.Find("Light").gameObject.SetActive(true);
            p.girl.transform.position = Vector3.one;
            p.puzzle.Move();
            Host.Run(1.5f);
            Assert.Empty(p.segments.EnteredStates);
            Assert.True(p.Lit(0));
            Assert.False(p.Lit(1));
            // N0 is built at (0, 0, 0), so the reset puts the girl back there exactly.
            Assert.Equal(Vector3.zero, p.girl.transform.position);
            Assert.All(p.dispatches, d => Assert.True(d.isActive));
        }
    

        // ---- photo frames ----

        sealed class Photos
        {
            public PhotoFrameEffects effects;
            public PhotoFrameEffect[] frames;
            public PlayMakerFSM audio;
            public PlayMakerDispatch dispatch;

            /// <summary>
            /// Gives the index of the first frame whose sketch girl is active, or -1 when none is,
            /// as before StartGame and after success.
            /// </summary>
            public int Showing() { return Array.FindIndex(frames, f => f.sketchPlayer.activeSelf); }
        }

        // Frame1 (start) -> Frame2 -> Frame3 (success) -> Frame4, each rendering its sketch girl; `lit` frames start without a light shelter.
        static Photos BuildPhotos(params int[] lit)
        {
            var p = new Photos();
            var root = Go("PhotoFrames");
            root.SetActive(false);
            // The tests read this FSM's active state, MissionComplete or MissionFailed, through
            // State(p.effects.gameObject).
            root.AddComponent<PlayMakerFSM>();
            p.audio = Go("PhotoAudio", root).AddComponent<PlayMakerFSM>();
            var lamp = Button("Lamp", root, 0);
            p.dispatch = lamp.AddComponent<PlayMakerDispatch>();
            // One lamp object is both the collider target and the PlayMaker target of the only
            // dispatch that the frames switch.
            p.dispatch.colliderTarget = p.dispatch.playmakerTarget = lamp;
            p.frames = Enumerable.Range(1, 4).Select(i =>
            {
                // Frames sit 3 units apart along x, at 3, 6, 9 and 12.
                var f = Go("Frame" + i, root, i * 3).AddComponent<PhotoFrameEffect>();
                f.sketchCamera = Go("SketchCamera", f.gameObject).AddComponent<Camera>();
                f.sketchPlayer = Go("SketchPlayer", f.gameObject);
                f.sketchPlayer.AddComponent<SkeletonAnimation>();
                f.photoEffectRenderer = Go("Photo", f.gameObject).AddComponent<MeshRenderer>();
                f.photoEffectRenderer.sharedMaterial = new Material(Shader.Find("cartoon/photo"));
                f.fadeEffectRenderer = Go("Fade", f.gameObject).AddComponent<MeshRenderer>();
                f.fadeEffectRenderer.sharedMaterial = new Material(Shader.Find("cartoon/ramp_frame"));
                f.lightShelter = Go("LightShelter", f.gameObject);
                f.rootWayPoints = Go("WayPoints", f.gameObject).transform;
                // Three waypoints at -0.1, 0 and 0.1. The enter route runs from the first waypoint
                // to the middle one, and the leave route from the middle one to the last.
                var w = new[] { -0.1f, 0f, 0.1f }.Select(x => Go("W", f.rootWayPoints.gameObject, x).transform).ToArray();
                f.enterRoutes = Go("Enter", f.gameObject).AddComponent<PhotoMoveRoute>();
                f.enterRoutes.wayPoints = new[] { w[0], w[1] };
                var leave = Go("Leave", f.gameObject).AddComponent<PhotoLeaveRoute>();
                leave.wayPoints = new[] { w[1], w[2] };
                f.leaveRoutes = new[] { leave };
                return f;
            }).ToArray();
            // Chains Frame1 to Frame2 to Frame3 to Frame4 through each frame's single leave route.
            // Frame4 gets an empty array, so no route leads out of it.
            for (int i = 0; i < 3; i++)
                p.frames[i].leaveRoutes[0].nextPhotoFrame = p.frames[i + 1];
            p.frames[3].leaveRoutes = new PhotoLeaveRoute[0];
            p.effects = root.AddComponent<PhotoFrameEffects>();
            p.effects.startPhotoFrame = p.frames[0];
            p.effects.succeedPhotoFrame = p.frames[2];
            p.effects.audioController = p.audio.gameObject;
            p.effects.dispatchList = new List<PlayMakerDispatch> { p.dispatch };
            // lit holds frame numbers counted from 1. BuildPhotos(2, 3, 4) picks frames[1],
            // frames[2] and frames[3].
            p.effects.resetLightOnPhotoFrames = lit.Select(i => p.frames[i - 1]).ToArray();
            root.SetActive(true);
            // 0.1 s lets the new components start before a test reads them.
            Host.Run(0.1f);
            return p;
        }

        [Fact]
        public void GirlWalksFrameToFrameToTheSuccessFrame()
        {
            // Frames 2, 3 and 4 start uncovered, so nothing blocks the walk from Frame1 to the
            // success frame.
            var p = BuildPhotos(2, 3, 4);
            Assert.Equal(-1, p.Showing());
            p.effects.StartGame();                          // the FSM's call when the puzzle starts
            Host.Run(0.2f);
            Assert.Equal(0, p.Showing());
            Assert.False(p.dispatch.isActive);              // buttons off while she walks
            // 3.4 s covers all three stage changes. Afterwards no sketch girl is shown in any
            // frame.
            Host.Run(3.4f);
            Assert.Equal("MissionComplete", State(p.effects.gameObject).ActiveStateName);
            Assert.Equal(new[] { "StageChangedState1", "StageChangedState2", "StageChangedState3" }, p.audio.EnteredStates);
            Assert.Equal(-1, p.Showing());
        }

        [Fact]
        public void GirlWaitsForAnUncoveredFrameAndFallsBackToTheStartWhenHerFrameIsCovered()
        {
            // Only Frame2 starts uncovered, so Frame3 keeps its shelter and she cannot go on.
            var p = BuildPhotos(2);
            p.effects.StartGame();
            Host.Run(2.5f);
            Assert.Equal(1, p.Showing());                   // Frame3 is covered: she stays in Frame2
            Assert.True(p.dispatch.isActive);
            p.frames[1].EnableLightShelterState(true);      // a lamp covers her frame
            Host.Run(1.5f);
            // Index 2 is the third audio state. It comes after the two stage changes for Frame1
            // and Frame2.
            Assert.Equal("DisappearState", p.audio.EnteredStates[2]);
            Assert.Equal(0, p.Showing());
            Assert.Equal("MissionFailed", State(p.effects.gameObject).ActiveStateName);
            // Frame2, which was listed as lit, is uncovered again, while Frame3 is covered again.
            Assert.False(p.frames[1].CheckShelterState());  // shelters back to their start state
            Assert.True(p.frames[2].CheckShelterState());
        }
    

        // ---- frame/book picker ----

        // Three picture frames and the book, each a button with an FSM; the frame status and icon globals say which is offered.
        static GameObject[] BuildPicker()
        {
            var root = Go("AtticFrame");
            root.SetActive(false);
            var items = new[] { "Frame1", "Frame2", "Frame3", "Book" }.Select((n, i) =>
            {
                // Items sit at x -3, -1, 1 and 3 (i * 2 - 3).
                var b = Button(n, root, i * 2 - 3);
                Add(b, "AtticFrameButtonController");
                return b;
            }).ToArray();
            var picker = root.AddComponent<AtticFrame>();
            // Only the first three items go into frameObjects. The book is kept apart and starts
            // inactive, so it is offered only after a test activates it.
            picker.frameObjects = items.Take(3).ToArray();
            picker.bookObject = items[3];
            items[3].SetActive(false);
            root.SetActive(true);
            return items;
        }

        [Fact]
        public void PickerSendsTheClickToTheChosenFrameOrBook()
        {
            GameObject[] items = null;
            // The globals are set before the level is built, so the picker finds Frame Status 2
            // and Icon Visible true as it starts.
            Globals(2, true);
            TestScenes.Level("Attic", () => items = BuildPicker());
            UseInput(Input.Keyboard);
            Click(items[0]);                                // the mouse picks any frame it hits
            Assert.Equal(new[] { "BUTTON CLICKED" }, State(items[0]).SentEvents);

            UseInput(Input.Joystick);
            // Frame Status 3 selects items[2] for the joystick. After 0.1 s that item is
            // highlighted and shows its hint.
            FsmVariables.GlobalVariables.FindFsmInt("Frame Status").Value = 3;
            Host.Run(0.1f);
            Assert.True(items[2].GetComponent<HighlightController>().CheckHighLightObjectEnable());
            Assert.True(items[2].GetComponent<InteractHintController>().showHint);
            Interact();
            Assert.Equal(new[] { "BUTTON CLICKED" }, State(items[2]).SentEvents);

            items[3].SetActive(true);                       // the book is offered instead
            Host.Run(0.1f);
            Interact();
            Assert.Equal(new[] { "BUTTON CLICKED" }, State(items[3]).SentEvents);
            // Frame2 was never offered or clicked, so it sent no event.
            Assert.Empty(State(items[1]).SentEvents);
        }

        [Fact]
        public void NoFrameStatusMeansNoPick()
        {
            GameObject[] items = null;
            // Frame Status 0 offers no frame. Neither the mouse click on Frame2 nor the joystick
            // Interact sends BUTTON CLICKED anywhere.
            Globals(0, true);
            TestScenes.Level("Attic", () => items = BuildPicker());
            UseInput(Input.Keyboard);
            Click(items[1]);
            UseInput(Input.Joystick);
            Interact();
            Assert.All(items, i => Assert.Empty(State(i).SentEvents));
        }
    

        // ---- three buttons in order ----

        // Buttons A, B, C; the right order is B, C, A (orderList = the steps at which each is right).
        static AtticPuzzle02 BuildPuzzle02()
        {
            var root = Go("AtticPuzzle02");
            root.SetActive(false);
            int[] step = { 2, 0, 1 };
            var targets = new[] { "A", "B", "C" }.Select((n, i) =>
            {
                var b = Button(n, root, i * 2 - 2);
                // Each controller's button field is given the button object it sits on.
                Set(Add(b, "AtticPuzzle02ButtonController"), "button", b);
                return new AtticPuzzle02.AtticPuzzle02Data { gameobject = b, orderList = new List<int> { step[i] } };
            }).ToList();
            var puzzle = Go("Puzzle", root).AddComponent<AtticPuzzle02>();   // made after the buttons, so it starts after them
            puzzle.targets = targets;
            puzzle.playmaker = Go("Puzzle02Fsm", root).AddComponent<PlayMakerFSM>();
            root.SetActive(true);
            return puzzle;
        }

        static GameObject Target(AtticPuzzle02 p, int i) { return p.targets[i].gameobject; }

        [Fact]
        public void RightOrderPassesAndAWrongPressResets()
        {
            AtticPuzzle02 p = null;
            // Highlight Visible keeps the default true from Globals, so joystick selection
            // highlights the buttons.
            Globals(0, false);
            TestScenes.Level("Attic", () => p = BuildPuzzle02());
            UseInput(Input.Joystick);
            Assert.True(Highlighted(Target(p, 0)));
            Stick("JHorizontal", 1f);                       // A -> B
            Interact();
            Assert.True(p.isRight);
            Stick("JHorizontal", -1f);                      // B -> C
            Interact();
            Stick("JVertical", 1f);                        // C -> A
            Assert.True(Highlighted(Target(p, 0)));
            Interact();
            Assert.True(p.isRight);
            // index counts right presses, so it is 3 after B, C and A.
            Assert.Equal(3, p.index);
            // Each right press enters AtticPuzzle02_ followed by its step number on the puzzle
            // FSM.
            Assert.Equal(new[] { "AtticPuzzle02_0", "AtticPuzzle02_1", "AtticPuzzle02_2" }, p.playmaker.EnteredStates);
            Assert.Equal(new[] { "BUTTON CLICKED" }, State(Target(p, 1)).SentEvents);

            p.index = 0;                                    // the FSM's restart
            Stick("JHorizontal", 1f);
            Interact();                                     // B right
            Stick("JHorizontal", -1f);
            Stick("JVertical", 1f);
            Interact();                                     // A wrong at step 1
            Assert.False(p.isRight);
            // index falls back to 0, while the FSM ends in AtticPuzzle02_1, the state for the step
            // where the wrong press came.
            Assert.Equal(0, p.index);
            Assert.Equal("AtticPuzzle02_1", p.playmaker.ActiveStateName);
        }

        [Fact]
        public void MouseClicksCountAndButtonsSleepWithoutTheHighlightGlobal()
        {
            AtticPuzzle02 p = null;
            Globals(0, false);
            TestScenes.Level("Attic", () => p = BuildPuzzle02());
            UseInput(Input.Keyboard);
            // Mouse clicks count like Interact. B then C makes index 2, and a second C is wrong at
            // step 2, which resets index to 0.
            Click(Target(p, 1));
            Click(Target(p, 2));
            Assert.Equal(2, p.index);
            Click(Target(p, 2));
            Assert.Equal(0, p.index);

            // With Highlight Visible false, the joystick Interact reaches no button. The three
            // states the clicks entered remain the only ones.
            FsmVariables.GlobalVariables.FindFsmBool("Highlight Visible").Value = false;
            UseInput(Input.Joystick);
            Interact();
            Assert.Equal(3, p.playmaker.EnteredStates.Count);
        }
    

        // ---- girl, cat and bat moved by sticks ----

        sealed class Puzzle03
        {
            public AtticPuzzle03 puzzle;
            public GameObject girl, cat, bat;
            public GameObject[] grid, fx;

            /// <summary>
            /// Looks up the role's cell with IndexOfRole, keyed by the role's instance ID.
            /// </summary>
            public int Cell(GameObject role) { return puzzle.IndexOfRole(role.GetInstanceID()); }
            /// <summary>
            /// GetChild(1) is the Spine child, because Role creates Sprite first and Spine second.
            /// </summary>
            public string Anim(GameObject role) { return role.transform.GetChild(1).GetComponent<SkeletonAnimation>().AnimationName; }
        }

        static GameObject Role(string name, GameObject parent, bool girl)
        {
            var role = Go(name, parent);
            var sprite = Go("Sprite", role);
            sprite.AddComponent<SpriteRenderer>();
            sprite.AddComponent<Animator>();
            Go("Spine", role).AddComponent<SkeletonAnimation>();
            if (girl)
            {
                var hug = Go("GirlWithCat", role);
                hug.AddComponent<SpriteRenderer>();
                hug.AddComponent<Animator>();
                // The hug sprite starts inactive. The first stick test expects the girl's
                // animation to become girl_hug_cat_idle once the cat joins her.
                hug.SetActive(false);
            }
            return role;
        }

        // Cells 0..4; girl at 0, cat at 2, bat at 4. Stick pair k (left/right) moves role k by -1/+1.
        // Section 0: girl and cat meet at cell 1 (fail: cat in cell 0, bat on the girl). Section 1: the girl reaches cell 3 (fail: the bat touches her).
        static Puzzle03 BuildPuzzle03()
        {
            var p = new Puzzle03();
            var root = Go("AtticPuzzle03");
            root.SetActive(false);
            // Cells lie one unit apart at x 0 to 4.
            p.grid = Enumerable.Range(0, 5).Select(i => Go("Cell" + i, root, i)).ToArray();
            p.girl = Role("Girl", root, true);
            p.cat = Role("Cat", root, false);
            p.bat = Role("Bat", root, false);
            var roles = new[] { p.girl, p.cat, p.bat };
            // Six sticks in a row at y 2, one left/right pair for each role.
            var sticks = Enumerable.Range(0, 6).Select(i =>
            {
                var b = Button("Stick" + i, root, i, 2);
                Set(Add(b, "AtticPuzzle02ButtonController"), "button", b);
                return b;
            }).ToArray();
            // One effect object per stick. The tests expect only the pushed stick's effect to be
            // active during a move, and none afterwards.
            p.fx = Enumerable.Range(0, 6).Select(i => Go("Fx" + i, root)).ToArray();
            Func<AtticPuzzle03.AtticPuzzle03ConditionType, int, GameObject[], AtticPuzzle03.AtticPuzzle03Condition> cond = (type, index, r) =>
                new AtticPuzzle03.AtticPuzzle03Condition { type = type, index = index, roles = r.ToList() };
            var fixedPos = AtticPuzzle03.AtticPuzzle03ConditionType.FixedPosition;
            var same = AtticPuzzle03.AtticPuzzle03ConditionType.SamePosition;
            var puzzle = p.puzzle = root.AddComponent<AtticPuzzle03>();
            puzzle.gridList = p.grid.ToList();
            puzzle.roleData = new[] { 0, 2, 4 }.Select((c, i) => new AtticPuzzle03.AtticPuzzle03Data { role = roles[i], grid = p.grid[c] }).ToList();
            // Nine entries pair every stick pair with every role. Entry i uses pair i / 3 and role
            // i % 3, and has step 1 only where the two match, so pair k moves only role k. For i =
            // 4 this gives sticks 2 and 3, the cat, step 1. For i = 5 it gives the same sticks,
            // the bat, step 0.
            puzzle.stickData = Enumerable.Range(0, 9).Select(i => new AtticPuzzle03.AtticPuzzle03StickData
            { leftStick = sticks[i / 3 * 2], rightStick = sticks[i / 3 * 2 + 1], role = roles[i % 3], step = i / 3 == i % 3 ? 1 : 0 }).ToList();
            puzzle.sectionCondition = new List<AtticPuzzle03.AtticPuzzle03SuccessAndFailureCondition>
            {
                new AtticPuzzle03.AtticPuzzle03SuccessAndFailureCondition
                {
                    successCondition = new[] { cond(fixedPos, 1, new[] { p.girl, p.cat }) }.ToList(),
                    failureCondition = new[] { cond(fixedPos, 0, new[] { p.cat }), cond(same, 0, new[] { p.girl, p.bat }) }.ToList()
                },
                new AtticPuzzle03.AtticPuzzle03SuccessAndFailureCondition
                {
                    successCondition = new[] { cond(fixedPos, 3, new[] { p.girl }) }.ToList(),
                    failureCondition = new[] { cond(AtticPuzzle03.AtticPuzzle03ConditionType.Intersect, 0, new[] { p.girl, p.bat }) }.ToList()
                }
            };
            puzzle.fxArr = p.fx;
            puzzle.playmaker = Go("Puzzle03Fsm", root).AddComponent<PlayMakerFSM>();
            root.SetActive(true);
            return p;
        }

        // The stick FSMs: select stick `index` (TSwitchButton), then push it (TMoveRole), and let the move play out.
        static void MoveStick(Puzzle03 p, int index, float wait = 2.5f)
        {
            var owner = p.puzzle.playmaker;
            // Both actions run with the puzzle's own FSM as owner. buttonIndex picks the stick,
            // and -1 selects none.
            PlayMakerActionTests.Act(new TSwitchButton { puzzleObj = p.puzzle.gameObject, buttonIndex = index }, owner);
            PlayMakerActionTests.Act(new TMoveRole { puzzleObj = p.puzzle.gameObject }, owner);
            // The default 2.5 s lets a move and its animations finish before the next call.
            Host.Run(wait);
        }

        [Fact]
        public void SticksMoveGirlAndCatTogetherThenTheGirlToHerCell()
        {
            Puzzle03 p = null;
            TestScenes.Level("Attic", () => p = BuildPuzzle03());
            // Read to check that back navigation is off during a jump and on again afterwards.
            var back = TMonoSingleton<TUIManager>.instance.uibackManager;
            MoveStick(p, -1, 0.1f);                         // no stick selected: nobody moves
            Assert.Equal(0, p.Cell(p.girl));
            // Stick 1 is pair 0's right stick, so the girl goes +1. After 0.3 s she is still
            // mid-jump.
            MoveStick(p, 1, 0.3f);                          // girl right
            Assert.False(back.activeBackButton);            // no going back mid-jump
            Assert.True(p.fx[1].activeSelf && !p.fx[0].activeSelf);
            Assert.Contains("BUTTON SELECTED", State(p.puzzle.gameObject.transform.Find("Stick1").gameObject).SentEvents);
            // Another 2 s lets the jump finish.
            Host.Run(2f);
            Assert.True(back.activeBackButton);
            Assert.Equal(1, p.Cell(p.girl));
            Assert.Equal(p.grid[1].transform.position, p.girl.transform.position);
            // Stick 2 is pair 1's left stick, so the cat goes from cell 2 to 1, onto the girl.
            // That meets section 0's success condition.
            MoveStick(p, 2);                                // cat left: they meet
            Assert.Equal("AtticPuzzle03_Success", p.puzzle.playmaker.ActiveStateName);
            Assert.Equal(1, p.puzzle.section);
            Assert.False(p.cat.activeSelf);                 // the girl carries the cat
            Assert.Equal("girl_hug_cat_idle", p.Anim(p.girl));
            // Two more pushes take the girl from cell 1 to 3, section 1's success cell.
            MoveStick(p, 1);
            MoveStick(p, 1);
            Assert.Equal(3, p.Cell(p.girl));
            Assert.Equal(new[] { "AtticPuzzle03_Success", "AtticPuzzle03_Success" }, p.puzzle.playmaker.EnteredStates);
            Assert.Equal(2, p.puzzle.section);
            Assert.All(p.fx, f => Assert.False(f.activeSelf));
        }

        [Fact]
        public void CatInTheCornerFailsAndTheResetStartsSectionZeroAgain()
        {
            Puzzle03 p = null;
            TestScenes.Level("Attic", () => p = BuildPuzzle03());
            MoveStick(p, 0, 0.1f);                          // girl left at the edge: everyone shakes, nobody moves
            Assert.Equal("Girl_v", p.Anim(p.girl));
            Assert.Equal("bianfu_v", p.Anim(p.bat));
            Assert.Equal(0, p.Cell(p.girl));
            // Two left pushes bring the cat from cell 2 to 0, which is section 0's failure.
            MoveStick(p, 2);
            MoveStick(p, 2);
            Assert.Equal("AtticPuzzle03_Failure", p.puzzle.playmaker.ActiveStateName);
            p.puzzle.ResetData();                           // the failure state's reset
            Assert.Equal(0, p.puzzle.section);
            Assert.Equal(2, p.Cell(p.cat));
            Assert.Equal(p.grid[2].transform.position, p.cat.transform.position);
            // After the reset the girl is back at cell 0, so girl right and cat left meet at cell
            // 1 again.
            MoveStick(p, 1);
            MoveStick(p, 2);
            Assert.Equal("AtticPuzzle03_Success", p.puzzle.playmaker.ActiveStateName);
        }

        [Fact]
        public void TheBatAttacksWhenItMeetsTheGirlOnACellOrOnTheWay()
        {
            Puzzle03 p = null;
            TestScenes.Level("Attic", () => p = BuildPuzzle03());
            // Stick 4 is pair 2's left stick. The bat goes 4 to 3 to 2 to 1 to 0, reaching the
            // girl's cell on the fourth push.
            for (int i = 0; i < 4; i++)
                MoveStick(p, 4);                            // the bat walks onto the girl's cell
            // The attack state is entered before the failure.
            Assert.Equal(new[] { "AtticPuzzle03_Attack", "AtticPuzzle03_Failure" }, p.puzzle.playmaker.EnteredStates);
            Assert.Equal("bianfu_hit2", p.Anim(p.bat));

            p.puzzle.ResetData();
            // Girl and cat meet at cell 1, starting section 1. The bat then goes 4 to 3 to 2, and
            // the girl jumps from 1 to 2 onto it.
            MoveStick(p, 1);
            MoveStick(p, 2);                                // section 1
            MoveStick(p, 4);
            MoveStick(p, 4);                                // bat to cell 2
            MoveStick(p, 1);                                // the girl jumps into it
            Assert.Equal("AtticPuzzle03_Failure", p.puzzle.playmaker.ActiveStateName);
            // ^2 indexes from the end: the second-to-last state entered, just before the failure.
            Assert.Equal("AtticPuzzle03_Attack", p.puzzle.playmaker.EnteredStates[^2]);
        }
    

        // ---- light strings ----

        // "Lights" holds two path groups of three bulbs; each bulb's first child renders it with the string shader (_Change_Color, _red).
        static LightsBlink BuildLights()
        {
            var root = Go("Lights");
            root.SetActive(false);
            var paths = Enumerable.Range(1, 2).Select(g =>
            {
                var path = Go("Path" + g, root);
                for (int i = 0; i < 3; i++)
                {
                    // Each bulb's Mesh is its only child, which Bulb reaches with GetChild(0).
                    // _red starts black.
                    var mesh = Go("Mesh", Go("Bulb" + i, path)).AddComponent<MeshRenderer>();
                    mesh.sharedMaterial = new Material(Shader.Find("cartoon/lights"));
                    mesh.sharedMaterial.SetColor("_red", Color.black);
                }
                return path;
            }).ToArray();
            var blink = root.AddComponent<LightsBlink>();
            // Each group holds one path: group 1 is Path1 and group 2 is Path2.
            blink.pathGroup1 = new[] { paths[0] };
            blink.pathGroup2 = new[] { paths[1] };
            blink.smallDuration = 0.2f;
            blink.life = 1f;
            blink.restTime = 0.5f;
            blink.breathLife = 2f;
            blink.breathRestTime = 0.5f;
            root.SetActive(true);
            return blink;
        }

        static Material Bulb(LightsBlink b, int path, int i) { return b.transform.GetChild(path).GetChild(i).GetChild(0).GetComponent<MeshRenderer>().material; }

        static float[] Glow(LightsBlink b)
        {
            // Returns six values, Path1's bulbs 0 to 2 and then Path2's. i / 3 picks the path and
            // i % 3 the bulb, so index 4 is Path2's Bulb1.
            return Enumerable.Range(0, 6).Select(i => Bulb(b, i / 3, i % 3).GetFloat("_Change_Color")).ToArray();
        }

        static void Style(LightsBlink b, int style)
        {
            // Adds a new PlayMakerFSM as owner on every call. The toggle steps later use
            // GetComponent, which gets one of them.
            PlayMakerActionTests.Act(new TLightsStyle { lightController = b.gameObject, style = style }, b.gameObject.AddComponent<PlayMakerFSM>());
        }

        [Fact]
        public void LightStringsBreatheBlinkShineAndAGroupTogglesItsColour()
        {
            var lights = BuildLights();
            Style(lights, 1);                               // breathing first, as a restored save does
            Host.Run(0.5f);
            Assert.All(Glow(lights), g => Assert.InRange(g, 0.45f, 0.55f));
            Style(lights, 2);
            Host.Run(0.5f);
            // Style 2 keeps every bulb fully lit.
            Assert.All(Glow(lights), g => Assert.Equal(1f, g));
            Style(lights, 0);                               // a wave: each bulb starts 0.2 s after the one before, the rest stay lit
            Host.Run(0.3f);
            float[] wave = Glow(lights);
            // At 0.3 s bulb 0 has run longest, so it glows more than bulb 1, which started 0.2 s
            // later and sits between 0 and 1. Bulb 2 and Path2's last bulb are still at 1.
            Assert.True(wave[0] > wave[1] && wave[1] > 0f && wave[1] < 1f && wave[2] == 1f && wave[5] == 1f);

            // Group 2 is Path2. Turning it on gives its bulbs the on colour in _red, while Path1
            // stays black.
            var toggle = new TToggleLightgroup { parentNode = lights.gameObject, group = 2, on = true };
            PlayMakerActionTests.Act(toggle, lights.GetComponent<PlayMakerFSM>());
            Assert.Equal(new Color(0.7647059f, 0.5019608f, 0.02745098f), Bulb(lights, 1, 2).GetColor("_red"));
            Assert.Equal(Color.black, Bulb(lights, 0, 0).GetColor("_red"));
            // Turning the group off gives the off colour, not black.
            PlayMakerActionTests.Act(new TToggleLightgroup { parentNode = lights.gameObject, group = 2, on = false }, lights.GetComponent<PlayMakerFSM>());
            Assert.Equal(new Color(0.21176471f, 0.20784314f, 0.20392157f), Bulb(lights, 1, 0).GetColor("_red"));
        }
    }
}
