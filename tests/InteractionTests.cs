using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Common.PlayMaker;
using Assets.Scripts.TOSCommon;
using RootMotion.FinalIK;
using TOSSystem;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Interaction: hints, buttons starting the nearest object, FSM-started interactions, bag, hint icons, cursor.
    [Collection("Engine")]
    public class InteractionTests
    {
        public InteractionTests()
        {
            // xUnit builds a new instance for every test, so each test starts from a freshly reset
            // scene.
            TestScenes.Fresh();
        }

        /// <summary>
        /// Throws if the hint has no child of that name or the child has no Image, so a renamed
        /// child fails loudly.
        /// </summary>
        static string Sprite(GameObject hint, string child)
        {
            return hint.transform.Find(child).GetComponent<Image>().sprite.name;
        }

        [Theory]
        [InlineData(InteractHintType.None, false, "Interact")]
        [InlineData(InteractHintType.None, true, "Reserve")]
        [InlineData(InteractHintType.Bag, false, "Backpack")]
        public void NearbyObjectShowsItsHintAndItsButtonStartsIt(InteractHintType type, bool joystickX, string button)
        {
            // Both are assigned inside the scene-setup callback and read only after Attic has
            // returned.
            InteractObjectEx near = null, far = null;
            PlayScene.Attic(() =>
            {
                PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                near = PlayScene.Thing("Chest", new Vector3(0f, 0.5f, 0.6f), type, joystickX);
                far = PlayScene.Thing("Shelf", new Vector3(1f, 0.5f, 3f), InteractHintType.None);
                // The object named "Cut" is found again later by name, so there must be only one
                // object called "Cut" in the scene.
                PlayableDirector director = new GameObject("Cut").AddComponent<PlayableDirector>();
                CinemachineEvent play = near.gameObject.AddComponent<CinemachineEvent>();
                play.playableDirector = director;
                play.operatorType = OperatorType.Play;
                StartInteractTrigger start = near.GetComponent<StartInteractTrigger>();
                // The trigger's own first event is kept and the director Play is appended, so one
                // press must run both the FSM event and the cutscene.
                start.interactEvents = new InteractEvent[] { start.interactEvents[0], play };
            }, TInputManager.InputType.Joystick);
            Host.Run(0.2f);
            GameObject hint = near.GetComponent<InteractHintController>().hintGameObj;
            Assert.True(hint != null && hint.activeSelf);
            // Only the nearest object gets an interact hint; a farther one shows just its
            // attention hint.
            Assert.True(far.GetComponent<UIHintController>().hintGameObj.activeSelf, "attention hint of the farther object");
            Assert.Null(far.GetComponent<InteractHintController>().hintGameObj);

            PlayScene.Press(button);
            Assert.Equal("Use", near.GetComponent<PlayMakerFSM>().ActiveStateName);
            Assert.Equal(PlayState.Playing, GameObject.Find("Cut").GetComponent<PlayableDirector>().state);
            Assert.Same(near.gameObject, TInteractManager.instance.CurrentFirstInterGameObject);
            // An empty state name means the farther object's FSM was never started by the press.
            Assert.Equal("", far.GetComponent<PlayMakerFSM>().ActiveStateName);
        }

        [Theory]
        [InlineData(InteractHintType.None, false, TInputManager.InputType.Joystick, "Button_A", true)]
        [InlineData(InteractHintType.None, true, TInputManager.InputType.Joystick, "Button_X", true)]
        [InlineData(InteractHintType.Bag, false, TInputManager.InputType.Joystick, "Button_Y", true)]
        [InlineData(InteractHintType.Bag, false, TInputManager.InputType.Keyboard, "Button_Y", false)]
        public void HintIconFollowsItsObjectWithTheIconOfItsTypeAndDevice(InteractHintType type, bool joystickX, TInputManager.InputType input, string pad, bool padShown)
        {
            InteractObjectEx thing = null;
            PlayScene.Attic(() =>
            {
                PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                thing = PlayScene.Thing("Chest", new Vector3(0f, 0.5f, 0.6f), type, joystickX);
            }, input);
            Host.Run(0.2f);
            GameObject hint = thing.GetComponent<InteractHintController>().hintGameObj;
            Assert.Equal(pad, Sprite(hint, "Joystick"));
            // The pad icon sprite is set for every device but is only visible while a joystick is
            // the input.
            Assert.Equal(padShown, hint.transform.Find("Joystick").gameObject.activeSelf);
            Assert.Equal(type == InteractHintType.Bag ? "Icon_Bag" : "Icon_Interact", Sprite(hint, "Interact"));

            Vector3 before = hint.transform.localPosition;
            // Moving the object 0.3 to the right must drag the hint to the right in its canvas
            // space on the next frame.
            thing.transform.position += new Vector3(0.3f, 0f, 0f);
            Host.Step();
            Assert.True(hint.transform.localPosition.x > before.x, before + " -> " + hint.transform.localPosition);

            // Switches to the other device than the one the case started with.
            TInputManager.instance.inputType = padShown ? TInputManager.InputType.Keyboard : TInputManager.InputType.Joystick;   // the device switched with the hint showing
            Host.Step();
            Assert.Equal(!padShown, hint.transform.Find("Joystick").gameObject.activeSelf);
        }

        [Fact]
        public void StartInteractHidesPlayerCutsCameraPlaysSoundShowsBackAndWalksHerIntoTheGrab()
        {
            PlayerMoveCommonController girl = null;
            InteractObjectEx lever = null;
            Animator cameras = null;
            PlayScene.Attic(() =>
            {
                girl = PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                // The hand IK controller drives this solver's left-hand effector, so the girl
                // needs one before she grabs.
                girl.gameObject.AddComponent<FullBodyBipedIK>();
                lever = PlayScene.Thing("Lever", new Vector3(0f, 0.5f, 0.6f), InteractHintType.None);
                HandIKController hand = lever.gameObject.AddComponent<HandIKController>();
                hand.destPoint = new GameObject("Dest").transform;
                // At 4 units per second the 2-unit walk to the grab point takes about 0.5 s.
                hand.destPoint.position = new Vector3(2f, 0f, 0f);
                hand.leftHandIKLink = new GameObject("LeftGrip");
                hand.moveSpeedPerSec = 4f;
                cameras = new GameObject("CameraSwitch").AddComponent<Animator>();
            }, TInputManager.InputType.Joystick);
            Host.Run(0.2f);
            // Starts the lever's FSM so the StartInteract below runs on an object already in use.
            PlayScene.Press("Interact");

            string log = TestScenes.Log(() => PlayScene.StartInteract(lever.gameObject, a =>
            {
                a.hidePlayer = true;
                a.cameraSwitch = cameras.gameObject;
                a.parameter = "camera";
                a.cameraIndex = 2;
                a.wwiseKey = "Play_Lever";
            }));
            Assert.False(girl.GetComponentInChildren<MeshRenderer>().enabled);
            Assert.Equal(2, cameras.GetInteger("camera"));
            Assert.Contains("Play_Lever", log);
            Assert.True(TUIManager.instance.uibackManager.isActive);
            Assert.True(girl.isInteractState);
            Assert.True((girl.transform.position - new Vector3(2f, 0f, 0f)).magnitude < 0.1f, "at " + girl.transform.position);
            Assert.Equal(1f, girl.GetComponent<FullBodyBipedIK>().solver.leftHandEffector.positionWeight);

            PlayScene.Press("Return");
            Assert.Equal("TOS START", lever.GetComponent<PlayMakerFSM>().ActiveStateName);

            // Back ends the interaction: she is shown, lets go and walks again; the lever starts again
            Host.Run(1f);
            Assert.True(girl.GetComponentInChildren<MeshRenderer>().enabled);
            Assert.False(girl.isInteractState);
            Assert.Null(TInteractManager.instance.CurrentFirstInterGameObject);
            Assert.Equal(0f, girl.GetComponent<FullBodyBipedIK>().solver.leftHandEffector.positionWeight);
            // Walking left for 1.5 s from x ≈ 2 must bring her below x = 1.5, which proves
            // movement is no longer blocked.
            Host.SetAxis("JHorizontal", -1f);
            Host.Run(1.5f);
            Host.SetAxis("JHorizontal", 0f);
            Assert.True(girl.transform.position.x < 1.5f, "at " + girl.transform.position);
            // Puts the FSM back in a state the interact press can leave, so the second press shows
            // the lever can be used again.
            lever.GetComponent<PlayMakerFSM>().SetState("Idle");
            PlayScene.Press("Interact");
            Assert.Equal("Use", lever.GetComponent<PlayMakerFSM>().ActiveStateName);
        }

        [Fact]
        public void PickUpReachesThePlayerOnTheGameBus()
        {
            PlayerMoveCommonController girl = null;
            PickUpItemController pick = null;
            PlayScene.Attic(() =>
            {
                girl = PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                pick = PlayScene.PickUp(girl.gameObject, new Vector3(0f, 0f, 2f));
            }, TInputManager.InputType.Joystick);
            // Subscribes before the IK starts, so both the start and the end event are captured in
            // order.
            var got = PlayScene.Listen(TGameObjEventType.EventType_IKInteraction);
            pick.SetPlayer(girl.gameObject);
            pick.StartIKProcess();
            Host.Run(2f);
            // Exactly one start followed by one end; a repeated or missing event changes the list.
            Assert.Equal(new[] { true, false }, got.ConvertAll(e => ((IKInteractionEvent)e).isStart));
            // She stops 0.3 short of the pickup at z = 2.
            Assert.True((girl.transform.position - new Vector3(0f, 0f, 1.7f)).magnitude < 0.1f, "at " + girl.transform.position);
        }

        // A door taking the "Key" (state "Unlock") by its common hint, and `item` put in the bag by the FSM action TAddItemToBag.
        static InteractObjectEx BagDoor(string item, TInputManager.InputType input)
        {
            InteractObjectEx door = null;
            PlayScene.Attic(() =>
            {
                PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                door = PlayScene.Thing("Door", new Vector3(0f, 0.5f, 0.6f), InteractHintType.Bag);
                // Components added to an inactive object run their Awake only on reactivation, so
                // all fields are set before it.
                door.gameObject.SetActive(false);
                door.gameObject.AddComponent<TUICommonHintController>();
                TUIItemTarget target = door.gameObject.AddComponent<TUIItemTarget>();
                target.playMakerFSM = door.GetComponent<PlayMakerFSM>();
                target.targetNameAndStateNameList = new List<TUIItemTarget.TargetNameAndStateName>
                    { new TUIItemTarget.TargetNameAndStateName { targetName = "Key", stateName = "Unlock" } };
                door.gameObject.SetActive(true);
            }, input);
            // An empty FsmOwnerDefault points at the FSM's own object. The texture name is the
            // item name in lower case.
            TAddItemToBag add = new TAddItemToBag { gameObject = new HutongGames.PlayMaker.FsmOwnerDefault(), itemName = item, textureName = item.ToLower(), isSync = true };
            // Waits at most 5 s for the synchronous add to finish.
            PlayMakerActionTests.Act(add, door.GetComponent<PlayMakerFSM>(), 5f);
            Assert.True(add.Finished);
            Assert.NotNull(TUIManager.instance.uibagManager.bagContent.transform.Find(item));
            return door;
        }

        [Theory]
        [InlineData("Key", "Unlock")]
        [InlineData("Stone", "")]
        public void ItemAddedToBagIsPlacedOnItsTargetByPadOrSentBack(string item, string expectedState)
        {
            InteractObjectEx door = BagDoor(item, TInputManager.InputType.Joystick);
            TUIBagManager bag = TUIManager.instance.uibagManager;
            // Adding the item opens the bag, so it is closed first to check that the interaction
            // opens it again.
            PlayScene.Press("Return");
            Host.Run(1f);
            Assert.Equal(TBagOpenState.Close, bag.BagState);

            // Held for one frame only, so it acts as a single press.
            Host.SetButton("Backpack", true);
            Host.Step();
            Host.SetButton("Backpack", false);
            PlayScene.StartInteract(door.gameObject, a => a.activateItemName = item);
            Host.Run(1.5f);
            Assert.Equal(TBagOpenState.Open, bag.BagState);
            // Takes the item, moves the selection left onto the door's target, and places it
            // there.
            PlayScene.Press("Interact");
            PlayScene.HoldStick("JHorizontal", -1f);
            PlayScene.Press("Interact");
            Host.Run(0.5f);
            // A rejected item leaves the door in "Use" and goes back into the bag.
            Assert.Equal(expectedState == "" ? "Use" : expectedState, door.GetComponent<PlayMakerFSM>().ActiveStateName);
            Assert.Equal(expectedState == "", bag.bagContent.transform.Find(item) != null);
        }

        static Vector3 UiScreen(GameObject ui)
        {
            return RectTransformUtility.WorldToScreenPoint(TUIManager.instance.uiCamera, ui.transform.position);
        }

        [Theory]
        [InlineData("Key", true, "Unlock")]
        [InlineData("Stone", true, "Use")]
        [InlineData("Key", false, "Use")]
        public void ItemDraggedWithTheMouseOntoItsTargetSetsItsStateElseGoesBack(string item, bool overDoor, string expectedState)
        {
            InteractObjectEx door = BagDoor(item, TInputManager.InputType.Keyboard);
            TUIBagManager bag = TUIManager.instance.uibagManager;
            // A right click away from the bag closes it.
            PlayScene.Click(new Vector3(10f, 10f, 0f), 1);
            Host.Run(1f);
            Assert.Equal(TBagOpenState.Close, bag.BagState);
            Host.Click(door.GetComponent<InteractHintController>().hintGameObj);
            PlayScene.StartInteract(door.gameObject, a => a.activateItemName = item);
            Host.Run(1.5f);
            Assert.Equal(TBagOpenState.Open, bag.BagState);

            GameObject dragged = bag.bagContent.transform.Find(item).gameObject;
            // A miss is dropped at the same corner used to close the bag, away from the door.
            Vector3 from = UiScreen(dragged), to = overDoor ? UiScreen(door.GetComponent<TUICommonHintController>().hintGameObj) : new Vector3(10f, 10f, 0f);
            Host.PointerEnter(dragged);
            Host.SetMousePosition(from);
            Host.SetMouseButton(0, true);
            // Eleven frames with fractions 0, 0.1 … 1.0, so the last position set is exactly `to`;
            // it takes effect in the Run below.
            for (int i = 0; i <= 10; i++) { Host.Step(); Host.SetMousePosition(Vector3.Lerp(from, to, i / 10f)); }
            Host.Run(0.2f);
            // The item must have moved while the button was held, so the drag really started.
            Assert.NotEqual(from, UiScreen(dragged));
            Host.SetMouseButton(0, false);
            Host.Run(1f);
            Assert.Equal(expectedState, door.GetComponent<PlayMakerFSM>().ActiveStateName);
            Assert.Equal(expectedState == "Use", bag.bagContent.transform.Find(item) != null);
            if (expectedState == "Use")
                Assert.Equal(from, UiScreen(dragged));
        }

        // Second-level parts Left, Middle, Right of a shelf, each setting its own name as the shelf's FSM state when used.
        static TSecondInteractObjectManager Shelf(InteractObjectEx shelf, bool middleActive, bool pickMap)
        {
            // Deactivated so the part managers wake only after their lists are filled.
            shelf.gameObject.SetActive(false);
            TSecondInteractObjectManager parts = shelf.gameObject.AddComponent<TSecondInteractObjectManager>();
            parts.secondInteractObjects = new List<TSecondInteractObject>();
            foreach (string name in new[] { "Left", "Middle", "Right" })
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(shelf.transform, false);
                // The parts sit at x = -1, 0 and 1 for Left, Middle and Right.
                go.transform.localPosition = new Vector3(parts.secondInteractObjects.Count - 1f, 1f, 0f);
                TSecondInteractObject part = go.AddComponent<TSecondInteractObject>();
                // Only Middle can be made inactive; Left and Right are always active.
                part.isActive = name != "Middle" || middleActive;
                PlayMakerFSMEvent setState = go.AddComponent<PlayMakerFSMEvent>();
                setState.playMakerFSMObject = shelf.GetComponent<PlayMakerFSM>();
                setState.stateName = name;
                go.AddComponent<StartInteractTrigger>().interactEvents = new InteractEvent[] { setState };
                parts.secondInteractObjects.Add(part);
            }
            if (pickMap)
            {
                // The first key entry maps to Right only, so a vertical stick push selects Right;
                // the other two entries are empty.
                TPickSecondInteractObjectManager map = shelf.gameObject.AddComponent<TPickSecondInteractObjectManager>();
                map.bagSlot = new TPickSecondInteractObjectManager.SecondInteractObjectKeyEntity();
                map.SecondInteractObjectList = new List<TPickSecondInteractObjectManager.SecondInteractObjectKeyEntity>
                {
                    new TPickSecondInteractObjectManager.SecondInteractObjectKeyEntity { DownkeyObjects = new List<TSecondInteractObject> { parts.secondInteractObjects[2] } },
                    new TPickSecondInteractObjectManager.SecondInteractObjectKeyEntity(),
                    new TPickSecondInteractObjectManager.SecondInteractObjectKeyEntity()
                };
            }
            shelf.gameObject.SetActive(true);
            return parts;
        }

        static bool Shown(GameObject hint) { return hint != null && hint.activeSelf; }

        [Theory]
        [InlineData("JHorizontal", 1f, true, false, "Middle")]
        [InlineData("JHorizontal", 1f, false, false, "Right")]
        [InlineData("JVertical", 1f, true, true, "Right")]
        [InlineData(null, 0f, true, false, "Right")]
        public void StickOrFsmSelectsASecondLevelPartAndInteractUsesIt(string axis, float value, bool middleActive, bool pickMap, string expected)
        {
            InteractObjectEx shelf = null;
            TSecondInteractObjectManager parts = null;
            PlayScene.Attic(() =>
            {
                PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                shelf = PlayScene.Thing("Shelf", new Vector3(0f, 0.5f, 0.6f), InteractHintType.None);
                parts = Shelf(shelf, middleActive, pickMap);
            }, TInputManager.InputType.Joystick);
            Host.Run(0.2f);
            PlayScene.Press("Interact");
            PlayScene.StartInteract(shelf.gameObject, a => a.activateSecondIneract = true);
            Host.Step();
            Assert.Same(parts, TInteractManager.instance.currentSecondInteractObjectManager);
            // Before any choice Left shows its interact hint, while Right shows only its plain
            // hint.
            Assert.True(Shown(parts.secondInteractObjects[0].interactHintController.hintGameObj));
            Assert.True(Shown(parts.secondInteractObjects[2].hintController.hintGameObj));

            string log = TestScenes.Log(() =>
            {
                if (axis == null)
                {
                    TSelectActiveSecondInteractObject select = new TSelectActiveSecondInteractObject { Fsm = shelf.GetComponent<PlayMakerFSM>().Fsm };
                    // Reset runs before the fields are filled so it cannot clear them.
                    select.Reset();
                    select.ownerGameObject = new HutongGames.PlayMaker.FsmOwnerDefault();
                    select.secondInteractGameObject = parts.secondInteractObjects[2].gameObject;
                    select.OnEnter();
                }
                else
                {
                    Host.SetAxis(axis, value);
                    Host.Run(0.1f);
                    Host.SetAxis(axis, 0f);
                }
                Host.Run(0.3f);
            });
            TSecondInteractObject chosen = parts.secondInteractObjects.Find(p => p.name == expected);
            Assert.Same(chosen.gameObject, parts.GetSelectedInteractObject());
            Assert.True(Shown(chosen.interactHintController.hintGameObj));
            Assert.False(Shown(chosen.hintController.hintGameObj));
            // The gear sound plays only for stick selection, not for the FSM action.
            Assert.Equal(axis != null, log.Contains("Play_UI_Gear_Move"));

            PlayScene.Press("Interact");
            Assert.Equal(expected, shelf.GetComponent<PlayMakerFSM>().ActiveStateName);

            Host.Run(0.5f);
            // Waits first so the part's use has settled before backing out.
            PlayScene.Press("Return");      // back out: the parts are put away
            Assert.Null(TInteractManager.instance.currentSecondInteractObjectManager);
            Assert.False(Shown(chosen.interactHintController.hintGameObj));
        }

        [Fact]
        public void MouseOverASecondLevelPartSelectsItAndClickingItsIconUsesIt()
        {
            InteractObjectEx shelf = null;
            TSecondInteractObjectManager parts = null;
            PlayScene.Attic(() =>
            {
                PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                shelf = PlayScene.Thing("Shelf", new Vector3(0f, 0.5f, 0.6f), InteractHintType.None);
                parts = Shelf(shelf, true, false);
            }, TInputManager.InputType.Keyboard);
            Host.Run(0.2f);
            Host.Click(shelf.GetComponent<InteractHintController>().hintGameObj);
            Assert.Equal("Use", shelf.GetComponent<PlayMakerFSM>().ActiveStateName);
            PlayScene.StartInteract(shelf.gameObject, a => a.activateSecondIneract = true);
            Host.Step();
            Transform overlays = GameObject.Find("Canvas/HintAndInteractHints").transform;   // per part: its panel, then its icon
            // -1 means no part is selected until the mouse hovers one.
            Assert.Equal(-1, parts.currentSelectIndex);
            Assert.True(parts.secondInteractObjects.TrueForAll(p => Shown(p.hintController.hintGameObj)));

            // With two children per part, index 2k+1 is part k's icon: 3 is Middle, 5 is Right.
            Host.PointerEnter(overlays.GetChild(3).gameObject);
            Host.Step();
            GameObject middleHint = parts.secondInteractObjects[1].interactHintController.hintGameObj;
            Assert.True(Shown(middleHint));
            // The hovered part's interact hint is shown at 1.5 times its size.
            Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), middleHint.transform.localScale);
            Host.PointerEnter(overlays.GetChild(5).gameObject);
            Host.Step();
            // Hovering another part hides the previous part's interact hint.
            Assert.False(Shown(parts.secondInteractObjects[1].interactHintController.hintGameObj));
            Assert.Equal(2, parts.currentSelectIndex);

            Host.Click(overlays.GetChild(5).gameObject);
            Assert.Equal("Right", shelf.GetComponent<PlayMakerFSM>().ActiveStateName);
        }

        [Fact]
        public void CursorChangesOverObjectsAndGroundAndPlaysItsSounds()
        {
            GameObject chest = null;
            PlayScene.Attic(() =>
            {
                chest = PlayScene.Box("Chest", new Vector3(-2f, 0.5f, 3f), Vector3.one, "InteractObject", false);
                // Deactivated so the sound data is complete before the component wakes.
                chest.SetActive(false);
                AudioEffectData sounds = chest.AddComponent<AudioEffectData>();
                sounds.audios = new[] { new AudioConfigData { soundTypes = new[] { AudioEffectType.MouseEnter }, soundObject = chest, soundEventName = "Play_Hover" } };
                chest.SetActive(true);
            }, TInputManager.InputType.Mouse);
            TCursorManager cursor = UnityEngine.Object.FindObjectOfType<TCursorManager>();
            Animator arrow = cursor.target.GetComponent<Animator>();

            Host.SetMousePosition(PlayScene.Screen(chest.transform.position));
            // The log is captured during the frame the cursor enters, where the hover sound is
            // posted.
            string log = TestScenes.Log(() => Host.Step());
            Assert.True(arrow.GetCurrentAnimatorStateInfo(0).IsName("cursor_hand"));
            Assert.Contains("PostEvent Play_Hover", log);

            Host.SetMousePosition(PlayScene.Screen(new Vector3(2f, 0f, 2f)));
            Host.Step();
            Assert.True(arrow.GetCurrentAnimatorStateInfo(0).IsName("cursor_normal"));
            // Clicking on empty ground plays the ground click animation on the click icon.
            PlayScene.Click(PlayScene.Screen(new Vector3(2f, 0f, 2f)));
            Assert.True(cursor.clickIconTarget.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("click_ground"));
        }
    }
}
