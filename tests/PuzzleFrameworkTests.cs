/*
 * Tests the puzzle framework by building level objects in code as scene files hold them, then
 * feeding input as a player would. Helpers create objects under an inactive root, add controllers
 * and FSMs, and then activate the root so every component wakes with its fields already set. The
 * input helpers set keys, mouse buttons, gamepad buttons and axes on the Host and run frames so
 * the managers see each change. Tests then check which controls are lit, which FSM states were
 * entered, where dragged items lie and which slot holds them. Go, Fsm, State and UseInput are
 * internal and imported statically by PlayMakerActionTests.
 */
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Common.PlayMaker;
using Assets.Scripts.Game.Theater.GameLogic;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using Input = Assets.Scripts.Common.TInputManager.InputType;

namespace Game.Tests
{
    // The puzzle framework: progression, button panels, tabs, dragging, drag & drop, in level scenes built as the scenes hold them.
    [Collection("Engine")]
    public class PuzzleFrameworkTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test starts from freshly reset
        /// scenes.
        /// </summary>
        public PuzzleFrameworkTests()
        {
            TestScenes.Fresh();
        }

        // ---- scene building (under an inactive root, woken together as a scene load does) ----

        internal static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            // SetParent with worldPositionStays false, followed by localPosition, makes x, y and z
            // relative to the parent; with no parent they are world coordinates.
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        internal static PlayMakerFSM Fsm(GameObject go, string name = "FSM")
        {
            // The default name "FSM" matches the playMakerName that the button and tab set-ups use
            // to find their FSM.
            var fsm = go.AddComponent<PlayMakerFSM>();
            fsm.FsmName = name;
            return fsm;
        }

        // A puzzle control: collider, highlight, button hint and its own FSM.
        static GameObject Control(string name, GameObject parent, float x, float y = 0, float z = 5)
        {
            // Controls default to z = 5; under a parent that value is local.
            var c = Go(name, parent, x, y, z);
            c.AddComponent<BoxCollider>();
            c.AddComponent<HighlightController>();
            c.AddComponent<ButtonHintController>();
            Fsm(c);
            return c;
        }

        static ButtonController AddButton(GameObject go, string state)
        {
            // The button targets its own object's FSM and the state it enters when clicked.
            var b = go.AddComponent<ButtonController>();
            b.playMakerObj = go;
            b.playMakerName = "FSM";
            b.stateName = state;
            return b;
        }

        /// <summary>
        /// GetComponent&lt;BaseController&gt; finds whichever controller subclass each object
        /// carries; an object with none gives null in the array.
        /// </summary>
        static BaseController[] Ctrls(params GameObject[] gos) { return gos.Select(g => g.GetComponent<BaseController>()).ToArray(); }

        static bool Lit(GameObject go) { return go.GetComponent<HighlightController>().highlight; }

        internal static PlayMakerFSM State(GameObject go) { return go.GetComponent<PlayMakerFSM>(); }

        // ---- input as the player gives it ----

        internal static void UseInput(Input type)
        {
            // Switches the input mode and runs 0.2 s so the change is picked up before the next
            // input.
            TPrefabSingleton<TInputManager>.instance.inputType = type;
            Host.Run(0.2f);
        }

        // Gamepad stick pushed for a moment: JVertical +1 is down.
        internal static void Stick(string axis, float value)
        {
            // Holds the axis for 0.1 s and then centres it for 0.1 s, so consecutive calls count
            // as separate pushes.
            Host.SetAxis(axis, value);
            Host.Run(0.1f);
            Host.SetAxis(axis, 0f);
            Host.Run(0.1f);
        }

        internal static void Press(string button)
        {
            // The button is down for exactly one frame, then 0.15 s of frames run with it
            // released, so each call is a single press.
            Host.SetButton(button, true);
            Host.Step();
            Host.SetButton(button, false);
            Host.Run(0.15f);
        }

        static void MouseAt(Vector3 world) { Host.SetMousePosition(Camera.main.WorldToScreenPoint(world)); Host.Run(0.1f); }

        static void Mouse(bool down) { Host.SetMouseButton(0, down); Host.Run(0.1f); }

        // ---- progression ----

        [Fact]
        public void StartPuzzlesRunAndEachCompletionStartsTheLinksWhoseRequirementsAreDone()
        {
            PuzzleCommon[] p = null;
            // Builds four puzzles A to D under an inactive root, each with an init state named
            // "Init" plus its letter. A is the only start puzzle, B needs A, C needs A and B, and
            // D is in no link.
            TestScenes.Level("Attic", () =>
            {
                var root = Go("Puzzles");
                root.SetActive(false);
                p = "ABCD".Select(n =>
                {
                    var g = Go(n.ToString(), root);
                    Fsm(g);
                    var c = g.AddComponent<PuzzleCommon>();
                    c.initStateName = "Init" + n;
                    return c;
                }).ToArray();
                var m = root.AddComponent<PuzzlesManager>();
                m.startPuzzles = new[] { p[0] };
                m.puzzleLinks = new[]
                {
                    new PuzzleLink { curPuzzle = p[1], reqPuzzles = new[] { p[0] } },
                    new PuzzleLink { curPuzzle = p[2], reqPuzzles = new[] { p[0], p[1] } },
                };
                root.SetActive(true);
            });
            // Activating the root started A at once, while B waits for A.
            Assert.Equal(new[] { "InitA" }, State(p[0].gameObject).EnteredStates);
            Assert.False(p[1].CheckStartedState());

            // Completing A starts B, whose only requirement is now done.
            p[0].CompletePuzzle("");
            Host.Run(0.1f);
            Assert.Equal(new[] { "InitB" }, State(p[1].gameObject).EnteredStates);
            Assert.False(p[2].CheckStartedState());             // C also needs B
            p[1].CompletePuzzle("");
            Host.Run(0.1f);
            Assert.Equal(new[] { "InitC" }, State(p[2].gameObject).EnteredStates);
            Assert.Single(State(p[1].gameObject).EnteredStates); // a started puzzle is not started again

            // D is started only through the action, whose default owner is D's own FSM object.
            PlayMakerActionTests.Act(new TOSStartPuzzle { puzzle = new FsmOwnerDefault() }, State(p[3].gameObject));
            Assert.True(p[3].CheckStartedState());

            PlayMakerActionTests.Act(new TStartLoadNextScene { nextSceneName = "Passageway", fadeOutDuration = 0.5f }, State(p[3].gameObject));
            Host.Run(6f);                                       // fade out, the loading scene, then the next level
            Assert.Equal("Passageway", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        // ---- button panels ----

        static GameObject[] Panel(GameObject root, int count)
        {
            // Button i sits at x = i * 2 - 2, so three buttons stand at -2, 0 and 2; each enters
            // "Clicked" plus its index when clicked.
            return Enumerable.Range(0, count).Select(i =>
            {
                var b = Control("B" + i, root, i * 2 - 2);
                AddButton(b, "Clicked" + i);
                return b;
            }).ToArray();
        }

        [Fact]
        public void PanelHighlightsAndClicksByMouseAndByStickWithWrapAround()
        {
            ButtonControllerManager m = null;
            GameObject[] b = null;
            TestScenes.Level("Attic", () =>
            {
                var root = Go("Panel");
                root.SetActive(false);
                b = Panel(root, 3);
                m = root.AddComponent<ButtonControllerManager>();
                m.controllerList = Ctrls(b);
                root.SetActive(true);
            });
            // The first button is lit as soon as the panel wakes, before its controllers are
            // enabled.
            Assert.True(Lit(b[0]));
            m.enableControllers = true;                         // the puzzle opens its panel
            UseInput(Input.Keyboard);
            // Hovering the mouse over button 2 moves the highlight there from button 0.
            MouseAt(b[2].transform.position);
            Assert.True(Lit(b[2]));
            Assert.False(Lit(b[0]));
            Mouse(true);
            Mouse(false);
            Assert.Equal(new[] { "Clicked2" }, State(b[2]).EnteredStates);

            UseInput(Input.Joystick);
            Stick("JHorizontal", 1f);                           // 2 -> 0
            Assert.True(Lit(b[0]));
            Stick("JHorizontal", -1f);                          // 0 -> 2
            // The second push left moves the highlight from 2 to 1.
            Stick("JHorizontal", -1f);
            Assert.True(Lit(b[1]));
            Press("Interact");
            Assert.Equal(new[] { "Clicked1" }, State(b[1]).EnteredStates);

            m.enableControllers = false;                        // a closed panel ignores the button
            Press("Interact");
            Assert.Single(State(b[1]).EnteredStates);
        }

        [Fact]
        public void ExternalSlotIsSkippedWhileTheBagIsClosedAndHandsTheStickToTheOpenBag()
        {
            GameObject[] b = null;
            TestScenes.Level("Attic", () =>
            {
                var root = Go("Panel");
                root.SetActive(false);
                b = Panel(root, 2);
                // Only the two buttons are listed; the bag takes part in navigation as the
                // manager's external slot.
                root.AddComponent<ButtonManagerWithExternal>().controllerList = Ctrls(b);
                root.SetActive(true);
            });
            var bag = TUIManager.instance.uibagManager;
            foreach (var c in Ctrls(b))
                c.enableSelected = true;                        // the FSM offers both buttons
            UseInput(Input.Joystick);
            Assert.True(Lit(b[0]));                             // a closed bag gives its slot's focus to the first button
            Stick("JHorizontal", 1f);
            Assert.True(Lit(b[1]));
            Stick("JHorizontal", 1f);                           // the closed bag is passed over
            Assert.True(Lit(b[0]));
            Assert.True(bag.isInactiveBag);

            // Opening the bag and waiting 1.5 s for it lets the stick land on it, so a push left
            // from button 0 moves the highlight into the bag.
            bag.OpenBag();
            Host.Run(1.5f);
            Stick("JHorizontal", -1f);
            Assert.False(Lit(b[0]));
            Assert.False(bag.isInactiveBag);                    // the bag has the stick now
            // Interact now goes to the bag, so button 0's FSM enters nothing.
            Press("Interact");
            Assert.Empty(State(b[0]).EnteredStates);
        }

        // ---- tabs ----

        [Fact]
        public void TabsChangeByStickOrClickedHintOnePressedAtATimeAndStatesWaitForTheFsm()
        {
            TabControllerManager m = null;
            GameObject[] t = null;
            TestScenes.Level("Book", () =>
            {
                var root = Go("Tabs");
                root.SetActive(false);
                // The tab root carries its own ButtonHintController beside the tabs' hints.
                root.AddComponent<ButtonHintController>();
                t = Enumerable.Range(0, 3).Select(i =>
                {
                    var g = Control("Tab" + i, root, i * 2 - 2);
                    var c = g.AddComponent<TabController>();
                    c.playMakerObj = g;
                    c.playMakerName = "FSM";
                    c.pressedStateName = "Pressed";
                    c.releasedStateName = "Released";
                    c.selectStateName = "Selected";
                    c.unSelectStateName = "Unselected";
                    c.finishedStateName = "Done";
                    return g;
                }).ToArray();
                m = root.AddComponent<TabControllerManager>();
                m.controllerList = Ctrls(t);
                root.SetActive(true);
            });
            Func<int, bool> pressed = i => t[i].GetComponent<TabController>().pressedState;
            Assert.True(pressed(0));
            Assert.Empty(State(t[0]).EnteredStates);            // the first tab is set quietly

            UseInput(Input.Joystick);
            m.enableControllers = true;                         // the page hands the stick to the tabs
            // Right moves the highlight from tab 0 to tab 1, and Interact presses it.
            Stick("JHorizontal", 1f);
            Press("Interact");
            Assert.True(pressed(1));
            Assert.False(pressed(0));
            Assert.Equal(new[] { "Unselected" }, State(t[0]).EnteredStates);
            Assert.Equal(new[] { "Selected" }, State(t[1]).EnteredStates);   // "Pressed" waits for "Done"
            // Each tab's next state waits until its FSM reaches "Done": then tab 0 enters
            // "Released" and tab 1 enters "Pressed".
            State(t[0]).SetState("Done");
            State(t[1]).SetState("Done");
            Host.Run(0.1f);
            Assert.Equal(new[] { "Unselected", "Done", "Released" }, State(t[0]).EnteredStates);
            Assert.Equal(new[] { "Selected", "Done", "Pressed" }, State(t[1]).EnteredStates);

            Stick("JHorizontal", 1f);                           // tab 2 highlighted, not pressed
            UseInput(Input.Keyboard);
            // With the page controller on and the keyboard in use, clicking tab 2's hint object
            // presses tab 2.
            m.enableTabPageController = true;
            Host.Run(0.1f);
            // Reads the private hintGameObj field of tab 2's hint controller to get the object to
            // click.
            var hint = PlayScene.Field<GameObject>(t[2].GetComponent<ButtonHintController>(), "hintGameObj");
            Host.Click(hint);
            Host.Run(0.1f);
            // Only tab 2 is pressed afterwards; tabs 0 and 1 are released.
            Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(pressed));
        }

        // ---- dragging inside an area ----

        [Fact]
        public void ItemFollowsTheMouseOrTheStickCursorAndStaysInsideItsArea()
        {
            DragItemControllerManager m = null;
            GameObject item = null;
            TestScenes.Level("Book", () =>
            {
                var root = Go("LightStage");
                root.SetActive(false);
                // The area is a 2 x 2 box centred at z = 5, so it spans -1 to 1 in x and y; it
                // sits on layer 2, and the manager's mask of 1 is layer 0 only.
                var area = Go("Area", root, 0, 0, 5);
                area.layer = 2;
                var box = area.AddComponent<BoxCollider>();
                box.size = new Vector3(2, 2, 1);
                item = Control("Lamp", root, 0);
                item.AddComponent<DragItemController>();
                m = root.AddComponent<DragItemControllerManager>();
                m.dragArea = box;
                m.raycastLayerMask = 1;
                m.controllerList = Ctrls(item);
                root.SetActive(true);
            });
            m.enableControllers = true;
            UseInput(Input.Keyboard);
            // Pressing on the lamp and moving the mouse carries it to (0.5, 0.3).
            MouseAt(item.transform.position);
            Mouse(true);
            MouseAt(new Vector3(0.5f, 0.3f, 5));
            Assert.Equal(0.5f, item.transform.position.x, 3);
            Assert.Equal(0.3f, item.transform.position.y, 3);
            // x = 4 is outside the area's -1 to 1 range, so x is held at 1 while y stays at 0.3.
            MouseAt(new Vector3(4, 0.3f, 5));
            Assert.Equal(1f, item.transform.position.x, 3);     // held at the area's edge
            Mouse(false);
            MouseAt(new Vector3(-0.5f, 0, 5));
            Assert.Equal(1f, item.transform.position.x, 3);     // released: no longer follows

            UseInput(Input.Joystick);
            // Interact picks the lamp up for the stick. Holding left moves it steadily, so after
            // 0.2 s it lies between the edges, and after 3 s more it rests at -1 with y unchanged.
            Press("Interact");
            Host.SetAxis("JHorizontal", -1f);
            Host.Run(0.2f);
            float x = item.transform.position.x;
            Assert.InRange(x, -0.99f, 0.99f);
            Host.Run(3f);
            Host.SetAxis("JHorizontal", 0f);
            Assert.Equal(-1f, item.transform.position.x, 3);
            Assert.Equal(0.3f, item.transform.position.y, 3);
            Press("Interact");                                  // put down
            // Pushing right after the lamp is put down leaves x at -1.
            Host.SetAxis("JHorizontal", 1f);
            Host.Run(0.3f);
            Host.SetAxis("JHorizontal", 0f);
            Assert.Equal(-1f, item.transform.position.x, 3);
        }

        // ---- drag and drop into slots ----

        sealed class Drop
        {
            /// <summary>
            /// The built scene's manager, slots, items, confirm button and the root FSM that
            /// receives the pick-up and put-down states.
            /// </summary>
            public DragDropItemControllerManager m;
            public GameObject[] slots, items;
            public GameObject button;
            public PlayMakerFSM fsm;

            /// <summary>
            /// The item a slot is bound to; the tests expect null for a free slot.
            /// </summary>
            public DragDropItemController In(int slot) { return slots[slot].GetComponent<DropSlotController>().bindItemController; }
            public DragDropItemController Item(int i) { return items[i].GetComponent<DragDropItemController>(); }
        }

        // Slots 0-2 in a row (items 0 and 1 start in slots 0 and 1), a confirm button below; stick links: slots down to the button, button up to slot 0.
        static Drop BuildDrop(Input input, bool freeSelect = false)
        {
            var d = new Drop();
            TestScenes.Level("Theater", () =>
            {
                // The root is 4.7 ahead and each child a further 0.3, so slots, items and the
                // button all sit at z = 5 in world space.
                var root = Go("EnergyFill", null, 0, 0, 4.7f);
                root.SetActive(false);
                d.fsm = Fsm(root);
                // Slots go on the "DropZone" layer looked up by name.
                int zone = LayerMask.NameToLayer("DropZone");
                d.slots = Enumerable.Range(0, 3).Select(i =>
                {
                    // Slot i sits at x = i * 2 - 2, that is -2, 0 and 2, and item i starts on top
                    // of slot i.
                    var s = Control("Slot" + i, root, i * 2 - 2, 0, 0.3f);
                    s.layer = zone;
                    s.AddComponent<DropSlotController>();
                    return s;
                }).ToArray();
                d.items = Enumerable.Range(0, 2).Select(i =>
                {
                    var g = Control("Item" + i, root, i * 2 - 2, 0, 0.3f);
                    Go("Fx", g).SetActive(false);
                    // The item's first child "Fx" becomes its fx object, and slot i is set as the
                    // item's orgBindSlot.
                    g.AddComponent<ObjController>().fx = g.transform.GetChild(0).gameObject;
                    g.GetComponent<ObjController>().orgBindSlot = d.slots[i].GetComponent<DropSlotController>();
                    return g;
                }).ToArray();
                d.button = Control("Confirm", root, 0, -2, 0.3f);
                var button = AddButton(d.button, "Confirm");
                foreach (var s in d.slots)
                    Link(s, LinkDirType.Down, button);
                Link(d.button, LinkDirType.Up, d.slots[0].GetComponent<BaseController>());
                d.m = root.AddComponent<DragDropItemControllerManager>();
                d.m.playMaker = d.fsm;
                d.m.raycastLayerMask = 1;
                d.m.dropSlots = d.slots.Select(s => s.GetComponent<DropSlotController>()).ToArray();
                // The manager controls the two items and the button; slots are reached through
                // dropSlots and the links.
                d.m.controllerList = Ctrls(d.items[0], d.items[1], d.button);
                if (freeSelect)
                    root.AddComponent<DragDropItemFreeSelect>();
                root.SetActive(true);
            });
            // Controllers are enabled and the input mode set only after the level has woken.
            d.m.enableControllers = true;
            UseInput(input);
            return d;
        }

        /// <summary>
        /// Adds one link in a single direction to a single controller, with defaultHorizontalShift
        /// set true.
        /// </summary>
        static void Link(GameObject go, LinkDirType dir, BaseController to)
        {
            var link = go.AddComponent<ControllerShiftLinkData>();
            link.defaultHorizontalShift = true;
            link.controllerLinks = new[] { new ControllerShiftLinkData.ControllerLink { type = dir, controllers = new[] { to } } };
        }

        static bool BackActive() { return TUIManager.instance.uibackManager.activeBackButton; }

        /// <summary>
        /// Presses on the item, moves over the slot, releases, and then runs 1.5 s for the item to
        /// settle.
        /// </summary>
        static void MouseDrag(GameObject item, GameObject slot)
        {
            MouseAt(item.transform.position);
            Mouse(true);
            MouseAt(slot.transform.position);
            Assert.False(BackActive());                         // no Back while an item is held
            Mouse(false);
            Host.Run(1.5f);
        }

        static float ScreenX(GameObject go) { return Camera.main.WorldToScreenPoint(go.transform.position).x; }

        /// <summary>
        /// Checks both the slot's binding and the item's position, so an item that is bound but
        /// still moving fails.
        /// </summary>
        static void AssertAt(Drop d, int item, int slot)
        {
            Assert.Same(d.Item(item), d.In(slot));
            Assert.Equal(d.slots[slot].transform.position, d.items[item].transform.position);
        }

        [Fact]
        public void MouseDropsIntoAFreeSlotSwapsTheOccupantHomeAndSendsBadDropsHome()
        {
            var d = BuildDrop(Input.Keyboard);
            // Item 0 moves from slot 0 to free slot 2, leaving slot 0 empty; the FSM enters one
            // pick-up and one put-down.
            MouseDrag(d.items[0], d.slots[2]);
            AssertAt(d, 0, 2);
            Assert.Null(d.In(0));
            Assert.True(BackActive());
            Assert.Equal(new[] { "PickUp", "PutDown" }, d.fsm.EnteredStates);

            MouseDrag(d.items[1], d.slots[2]);                  // slot 2 taken: its item goes home
            AssertAt(d, 1, 2);
            AssertAt(d, 0, 0);
            Assert.False(d.items[0].transform.Find("Fx").gameObject.activeSelf);   // the item sent home leaves drag mode too
            Assert.True(d.items[1].transform.Find("Fx").gameObject.activeSelf);

            MouseDrag(d.items[1], d.slots[0]);                  // item 0's home refuses item 1
            AssertAt(d, 1, 1);
            AssertAt(d, 0, 0);
            // Slot 2 is empty again because item 1 went back to slot 1.
            Assert.Null(d.In(2));
        }

        [Fact]
        public void StickFollowsSlotLinksPicksAndDropsByInteractAndReturnPutsTheItemBack()
        {
            var d = BuildDrop(Input.Joystick);
            // With the stick, item 0 in slot 0 is lit first.
            Assert.True(Lit(d.items[0]));
            Stick("JVertical", 1f);                             // slot 0 down to the button
            Assert.True(Lit(d.button));
            // Up returns to slot 0, and right then reaches item 1 in slot 1.
            Stick("JVertical", -1f);
            Stick("JHorizontal", 1f);                           // slot 1 holds item 1
            Assert.True(Lit(d.items[1]));

            // Interact picks item 1 up, and Back stays off while it is held.
            Press("Interact");
            Assert.False(BackActive());
            Stick("JHorizontal", 1f);                           // held item hovers over free slot 2
            // Screen x values are compared to one decimal place.
            Assert.Equal(ScreenX(d.slots[2]), ScreenX(d.items[1]), 1);
            Stick("JHorizontal", 1f);                           // item 0's home is closed to it: wraps to its own slot
            Assert.Equal(ScreenX(d.slots[1]), ScreenX(d.items[1]), 1);
            // From slot 1 a further push right reaches free slot 2 again, where Interact drops the
            // item.
            Stick("JHorizontal", 1f);
            Press("Interact");
            Host.Run(1.5f);
            AssertAt(d, 1, 2);
            Assert.True(BackActive());

            // Picking the item up again, moving left and pressing Return leaves it in slot 2; the
            // FSM still records a pick-up and a put-down for the cancelled move.
            Press("Interact");
            Stick("JHorizontal", -1f);
            Press("Return");                                    // Back puts it back where it lay
            Host.Run(1.5f);
            AssertAt(d, 1, 2);
            Assert.True(BackActive());
            Assert.Equal(new[] { "PickUp", "PutDown", "PickUp", "PutDown" }, d.fsm.EnteredStates);
        }

        [Fact]
        public void FreeSelectPicksTheFilledSlotInTheStickDirection()
        {
            var d = BuildDrop(Input.Joystick, true);
            Stick("JVertical", -1f);                            // nothing above slot 0
            Assert.True(Lit(d.items[0]));
            // Right from item 0 goes to item 1 in slot 1.
            Stick("JHorizontal", 1f);
            Assert.True(Lit(d.items[1]));
            Stick("JHorizontal", 1f);                           // free slot 2 is not offered
            Assert.True(Lit(d.items[1]));
        }
    }
}
