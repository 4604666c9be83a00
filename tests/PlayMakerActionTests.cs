/*
 * Drives the game's PlayMaker actions outside a running state graph. Each test builds an "Attic"
 * level whose "Director" object carries a PlayMakerFSM, then binds a new action to that FSM. It
 * calls OnEnter and steps the host frame by frame, calling OnUpdate until the action reports
 * Finished or a time limit runs out. Act and Update return the simulated seconds, so the tests
 * check how long an action ran as well as its effects on the scene, the UI managers, input
 * enabling and the FSM's sent events and entered states. The shared "Engine" collection keeps
 * these tests from running in parallel with other tests in that collection.
 */
using System;
using System.IO;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Common.PlayMaker;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Game.Tests.PuzzleFrameworkTests;
using Input = Assets.Scripts.Common.TInputManager.InputType;

namespace Game.Tests
{
    // The FSM actions, run as PlayMaker runs them: fields set, OnEnter, then OnUpdate each frame until Finish.
    [Collection("Engine")]
    public class PlayMakerActionTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test starts from freshly reset
        /// scenes.
        /// </summary>
        public PlayMakerActionTests()
        {
            TestScenes.Fresh();
        }

        // Enters the action on the FSM and updates it each frame until it finishes or `limit` seconds pass; answers the seconds it ran.
        internal static float Act(FsmStateAction action, PlayMakerFSM fsm, float limit = 10f)
        {
            // Binds the action to the FSM's inner Fsm before OnEnter, as PlayMaker does when a
            // state starts; Owner() targets and exit events resolve against this FSM.
            action.Fsm = fsm.Fsm;
            action.OnEnter();
            return Update(action, limit);
        }

        /// <summary>
        /// Steps the host before each OnUpdate, so every update sees an advanced frame. The limit
        /// is tested before stepping, so t can pass the limit by less than one frame: with 0.02 s
        /// frames and a limit of 0.05, three frames run and 0.06 comes back. A zero limit or an
        /// already finished action runs no frame and returns 0.
        /// </summary>
        static float Update(FsmStateAction action, float limit)
        {
            float t = 0f;
            while (!action.Finished && t < limit)
            {
                Host.Step();
                t += Host.FrameTime;
                action.OnUpdate();
            }
            return t;
        }

        /// <summary>
        /// An empty FsmOwnerDefault uses its default owner option, so the action targets the FSM's
        /// own game object, here "Director".
        /// </summary>
        static FsmOwnerDefault Owner() { return new FsmOwnerDefault(); }

        /// <summary>
        /// Loads "Attic" and, inside the level's build callback, creates the "Director" FSM and
        /// then runs build, which may be null. The local fsm is only set once Level has run the
        /// callback.
        /// </summary>
        static PlayMakerFSM LevelWith(Action build = null)
        {
            PlayMakerFSM fsm = null;
            TestScenes.Level("Attic", () =>
            {
                fsm = Fsm(Go("Director"));
                build?.Invoke();
            });
            return fsm;
        }

        /// <summary>
        /// Adds a director that does not play on awake, with an empty timeline of the given fixed
        /// length; wrap becomes its extrapolation mode.
        /// </summary>
        static PlayableDirector Timeline(GameObject go, float seconds, DirectorWrapMode wrap = DirectorWrapMode.None)
        {
            var director = go.AddComponent<PlayableDirector>();
            director.playOnAwake = false;
            director.extrapolationMode = wrap;
            director.playableAsset = new TimelineAsset { fixedDuration = seconds };
            return director;
        }

        [Fact]
        public void EnterAndExitPuzzleMoveTheStageFsmInAndOut()
        {
            // The stage object is built inactive, so its FSM and StageCommon wake together with
            // both state names already set.
            StageCommon stage = null;
            var fsm = LevelWith(() =>
            {
                var go = Go("Stage");
                go.SetActive(false);
                Fsm(go);
                stage = go.AddComponent<StageCommon>();
                stage.enterStateName = "Enter";
                stage.exitStateName = "Exit";
                go.SetActive(true);
            });
            // Targets the stage explicitly, because the default owner would be the Director.
            var target = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = stage.gameObject };
            Act(new TOSEnterPuzzle { puzzle = target }, fsm);
            Assert.True(stage.CheckStageState());
            Act(new TOSExitPuzzle { puzzle = target }, fsm);
            Assert.False(stage.CheckStageState());
            // The stage's own FSM, not the Director's, entered the two named states, in that
            // order.
            Assert.Equal(new[] { "Enter", "Exit" }, stage.GetComponent<PlayMakerFSM>().EnteredStates);
        }

        [Fact]
        public void RotateAndShakeFinishWithTheirExitEventAndTheGearDiskTurns()
        {
            GameObject gear = null, handle = null;
            CircleDiskController disk = null;
            var fsm = LevelWith(() =>
            {
                var d = Go("Disk");
                d.SetActive(false);
                gear = Go("Gear", d);
                handle = Go("Handle", gear);
                disk = d.AddComponent<CircleDiskController>();
                disk.circleGear = gear;
                disk.handleObject = handle;
                d.SetActive(true);
            });
            // RotateController goes on the Director after the level is built, and one Host.Step
            // runs a frame with it in place before the action uses it.
            fsm.gameObject.AddComponent<RotateController>();
            Host.Step();
            var box = fsm.transform;
            float t = Act(new TOSRotateController { gameObject = Owner(), rotateAngle = 90f, exitEvent = FsmEvent.GetFsmEvent("Rotated") }, fsm);
            // The bounds expect the 90-degree turn to take about one second of frames.
            Assert.InRange(t, 0.95f, 1.1f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), box.rotation) < 0.1f);

            // Records the largest angle away from the 90-degree pose, sampled before every shake
            // frame, so most is the peak swing.
            float most = 0f;
            var shake = new TShakeEffect { gameObject = Owner(), initShakeRange = 10f, shakeCycle = 0.5f, shakeDampTime = 1f, dampDeadRatio = 0.01f, exitEvent = FsmEvent.GetFsmEvent("Shaken") };
            shake.Fsm = fsm.Fsm;
            shake.OnEnter();
            while (!shake.Finished)
            {
                most = Mathf.Max(most, Quaternion.Angle(Quaternion.Euler(0, 90, 0), box.rotation));
                // A limit of one frame time makes Update run exactly one frame, so the loop
                // samples the rotation between frames.
                Update(shake, Host.FrameTime);
            }
            Assert.InRange(most, 5f, 7f);                   // first swing, already damped
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), box.rotation) < 0.1f);
            // Each action sent its exit event to the Director FSM once, the rotate before the
            // shake.
            Assert.Equal(new[] { "Rotated", "Shaken" }, fsm.SentEvents);

            disk.RotateCircleDisk(90f);                         // 60 degrees a second
            // At 60 degrees a second the 90-degree turn needs 1.5 s, so the disk is still turning
            // after 1 s and has stopped by 1.6 s.
            Host.Run(1f);
            Assert.True(disk.CheckRotateProcess());
            Host.Run(0.6f);
            Assert.False(disk.CheckRotateProcess());
            // The gear ends turned 90 degrees about the x axis.
            Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 0), gear.transform.rotation) < 0.1f);
            Assert.True(Quaternion.Angle(Quaternion.identity, handle.transform.rotation) < 0.1f);   // the handle stays upright
        }

        [Fact]
        public void TimelinePlaysUnderTheOverlayToItsEndOrUntilEscapeIsHeld()
        {
            var fsm = LevelWith();
            // Keyboard input is selected so the Escape key held later reaches the action.
            UseInput(Input.Keyboard);
            var ui = TUIManager.instance.uiTimelineManager;
            var hold = ui.Child.transform.Find("Hold").gameObject;
            var director = Timeline(fsm.gameObject, 2f);
            // With no black-screen time, the run time follows the 2 s timeline alone.
            var play = new TTimelinePlay { gameObject = Owner(), cutscene = true, blackScreenDuraction = 0f };
            // The first second runs with the overlay shown and player input off; the rest of the 2
            // s timeline then takes about one more second.
            Act(play, fsm, 1f);
            Assert.True(ui.Child.activeSelf);
            Assert.False(TInputManager.instance.enableInputController);
            Assert.InRange(Update(play, 2f), 0.9f, 1.1f);
            Assert.False(ui.Child.activeSelf);
            Assert.True(TInputManager.instance.enableInputController);

            // Swapping the asset on the same director makes the second run 10 s long, so only a
            // skip can end it within the limits used below.
            director.playableAsset = new TimelineAsset { fixedDuration = 10f };
            play = new TTimelinePlay { gameObject = Owner(), cutscene = true, blackScreenDuraction = 0f };
            Act(play, fsm, 0.5f);
            // Escape goes down after half a second and stays held across the following Update
            // calls.
            Host.SetKey(KeyCode.Escape, true);
            Update(play, 0.5f);
            // After half a second of holding, the hold indicator is shown and its fill is past
            // 0.3.
            Assert.True(hold.activeSelf);
            Assert.True(ui.Child.transform.Find("Hold/Image2").GetComponent<Image>().fillAmount > 0.3f);
            Assert.True(Update(play, 3f) < 3f);                 // skipped long before the 10 s end
            Host.SetKey(KeyCode.Escape, false);
            // After Escape is released, a second of frames turns the overlay mask off and input is
            // back on.
            Host.Run(1f);
            Assert.False(ui.Mask.gameObject.activeSelf);
            Assert.True(TInputManager.instance.enableInputController);
        }

        [Fact]
        public void CutSceneWaitsForItsSceneToReportCompletion()
        {
            var fsm = LevelWith();
            var camera = Camera.main;
            // Loading "CutScene01" will create a "CutSceneFsm" object with its own FSM.
            Host.RegisterScene("CutScene01", () => Fsm(Go("CutSceneFsm")));
            var cut = new TPlayCutScene { cutscene = "CutScene01" };
            // After a second the action is still waiting and the main camera is off, because
            // nothing in the cutscene has reported yet.
            Act(cut, fsm, 1f);
            Assert.False(cut.Finished);
            Assert.False(camera.enabled);
            var sceneFsm = GameObject.Find("CutSceneFsm").GetComponent<PlayMakerFSM>();
            Act(new TCutSceneComplete(), sceneFsm);             // the cutscene's FSM at its end
            // One more short update lets the waiting action see the completion.
            Update(cut, 0.1f);
            Assert.True(cut.Finished);
            Assert.True(camera.enabled);
            // A further 0.1 s removes the cutscene's objects and clears the manager's completion
            // notice for "CutScene01".
            Host.Run(0.1f);
            Assert.Null(GameObject.Find("CutSceneFsm"));
            Assert.False(TPlayMakerManager.instance.ContainNotifictionCutSceneComplete("CutScene01"));
        }

        [Fact]
        public void MoviePlaysToItsEndWithTheTimelineHeldMeanwhile()
        {
            GameObject screen = null;
            var fsm = LevelWith(() =>
            {
                screen = Go("Movie");
                screen.AddComponent<VideoPlayer>();
                screen.AddComponent<SceneMovieController>();
            });
            // A 20 s timeline with Hold extrapolation, already playing before the movie starts.
            var director = Timeline(fsm.gameObject, 20f, DirectorWrapMode.Hold);
            director.Play();
            var movie = new TStartPlayMovie { movieController = screen, videoClip = new VideoClip(), timelineObj = director, waitForEnd = true };
            movie.Fsm = fsm.Fsm;
            movie.OnEnter();
            // After one second the movie has paused the timeline.
            Update(movie, 1f);
            Assert.Equal(PlayState.Paused, director.state);
            // Together with the first second, 1.9 to 2.2 s more puts the end near the clip's
            // length.
            Assert.InRange(Update(movie, 5f), 1.9f, 2.2f);      // the clip is 3 s long
            // Once the movie ends, the timeline plays again.
            Assert.Equal(PlayState.Playing, director.state);
        }

        [Fact]
        public void CameraBlendsToOrthographicOverItsTimeAndAnAlreadyOrthographicCameraFinishesAtOnce()
        {
            // The action drives the CameraProjModeSwitcher on the main camera; without one it
            // finishes at once, as ActionsWithNothingToDriveFinish shows.
            var fsm = LevelWith(() => GameObject.Find("Main Camera").AddComponent<CameraProjModeSwitcher>());
            var camera = Camera.main;
            // The starting perspective matrix is kept so the test can show the blend has already
            // changed the projection midway.
            var perspective = camera.projectionMatrix;
            var blend = new TSwitchCameraProjMode { orthoMode = true, blendTime = 1f };
            Act(blend, fsm, 0.5f);
            Assert.False(blend.Finished);
            Assert.NotEqual(perspective, camera.projectionMatrix);
            // Half a second is already spent, so the 1 s blend needs about half a second more.
            Assert.InRange(Update(blend, 1f), 0.45f, 0.55f);
            Assert.True(camera.orthographic);
            // For a camera that is already orthographic, the same action ends in under 0.02 s.
            Assert.True(Act(new TSwitchCameraProjMode { orthoMode = true, blendTime = 1f }, fsm) < 0.02f);
        }

        [Theory]
        [InlineData(true, false, 0f)]       // play: at once
        [InlineData(true, true, 0f)]        // play and wait: nothing to wait for
        [InlineData(false, false, 0f)]
        [InlineData(false, true, 5f)]       // stop and wait: until the last particles die
        public void ParticlesPlayOrStopAndTheActionFinishes(bool play, bool sync, float seconds)
        {
            var fsm = LevelWith();
            var particles = fsm.gameObject.AddComponent<ParticleSystem>();
            // Half a second of emitting first, so that stopping with sync has live particles to
            // wait for.
            Host.Run(0.5f);
            float t = Act(new TSwitchParticleSystem { ownerGameObject = Owner(), playOrStop = play, sync = sync }, fsm);
            Assert.InRange(t, seconds, seconds + 0.1f);
            // isEmitting matches the requested mode whether or not sync was set.
            Assert.Equal(play, particles.isEmitting);
        }

        [Fact]
        public void ActionsWithNothingToDriveFinish()
        {
            // There is no switcher on the camera and no ParticleSystem on the Director, so both
            // actions end in under 0.02 s.
            var fsm = LevelWith();
            Assert.True(Act(new TSwitchCameraProjMode { orthoMode = true, blendTime = 1f }, fsm) < 0.02f);
            Assert.True(Act(new TSwitchParticleSystem { ownerGameObject = Owner(), playOrStop = false, sync = true }, fsm) < 0.02f);
        }

        [Fact]
        public void SmallActionsDoWhatTheySay()
        {
            GameObject wall = null, buttonPrefab = null;
            UIButtonController uiButton = null;
            var fsm = LevelWith(() =>
            {
                wall = Go("Wall");
                wall.AddComponent<BoxCollider>();
                // The prefab the button controller is given carries a RectTransform, an Image and
                // a Button.
                buttonPrefab = new GameObject("Hint", typeof(RectTransform));
                buttonPrefab.AddComponent<Image>();
                buttonPrefab.AddComponent<Button>();
                // The host is built inactive, so UIButtonController wakes with its name, prefab
                // and target state already set; its FSM is the host's own.
                var host = Go("UIButtonHost");
                host.SetActive(false);
                uiButton = host.AddComponent<UIButtonController>();
                uiButton.buttonName = "HintButton";
                uiButton.buttonPrefab = buttonPrefab;
                uiButton.playMakerObject = host;
                uiButton.playMakerFSMName = "FSM";
                uiButton.clickStateName = "ShowHint";
                Fsm(host);
                host.SetActive(true);
            });
            var hinted = fsm.gameObject.AddComponent<UIHintController>();
            var interact = fsm.gameObject.AddComponent<InteractObjectEx>();
            interact.showByToggle = true;
            // Runs the toggle on and then off, checking the hint after each.
            foreach (bool show in new[] { true, false })
            {
                Act(new TShowHintByToggle { InteractObjectExGameObject = Owner(), isShow = show }, fsm);
                interact.showInteractHint = false;              // the girl walks away: the toggle decides the attention icon
                Assert.Equal(show, hinted.showHint);
            }

            var bag = TUIManager.instance.uibagManager;
            int mask = bag.raycastLayerMask;
            // Layers 8 and 9 give 1<<8 | 1<<9 = 256 + 512 = 0x300; the pop then restores the mask
            // read before the push.
            Act(new TPushUIBagRaycatMask { layerMask = new FsmInt[] { 8, 9 }, invertMask = false }, fsm);
            Assert.Equal(0x300, bag.raycastLayerMask);
            Act(new TPopUIBagRaycatMask(), fsm);
            Assert.Equal(mask, bag.raycastLayerMask);

            bag.OpenBag();
            // The wait covers the bag's opening, expected to take 0.3 to 1.5 s, after which
            // BagState reads 1.
            Assert.InRange(Act(new TWaitForBagAnimationEnd(), fsm), 0.3f, 1.5f);
            Assert.Equal(1, bag.BagState);

            // The button starts hidden; once TShowUIButton shows it, a click moves the host FSM
            // into the click state.
            Assert.False(uiButton.uiButton.gameObject.activeSelf);
            Act(new TShowUIButton { uiButtonController = uiButton.gameObject, showButton = true }, fsm);
            Host.Click(uiButton.uiButton.gameObject);
            Assert.Equal("ShowHint", uiButton.GetComponent<PlayMakerFSM>().ActiveStateName);

            // The list holds a null entry next to the wall, and the wall's collider still ends up
            // disabled.
            Act(new TOSEnableColliderList { gameObjects = new FsmGameObject[] { wall, null }, enableCollider = false }, fsm);
            Assert.False(wall.GetComponent<Collider>().enabled);

            // Captures the incline event the action raises so its mode and angle can be checked.
            SetInclineMoveModeEvent sent = null;
            TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_SetInclineMoveMode, e => sent = (SetInclineMoveModeEvent)e);
            Act(new TSetPlayerInclineMoveMode { inclineMoveMode = true, inclineAngle = 30f }, fsm);
            Assert.True(sent.enableInclineMoveMode);
            Assert.Equal(30f, sent.inclineAngle);

            // The unlock is checked through the log line it writes, which names the index.
            Assert.Contains("achievement 3", TestScenes.Log(() => Act(new TUnlockAchievement { achievementIndex = 3 }, fsm)));
        }

        [Fact]
        public void TouchOnTheColliderStartsTheFsmOnlyWhileActive()
        {
            PlayMakerDispatch dispatch = null;
            var fsm = LevelWith(() =>
            {
                // The lamp is built inactive at z = 5, so PlayMakerDispatch wakes with its
                // collider, the Director target and the touch phase already in place.
                var lamp = Go("Lamp", null, 0, 0, 5);
                lamp.SetActive(false);
                lamp.AddComponent<BoxCollider>();
                dispatch = lamp.AddComponent<PlayMakerDispatch>();
                dispatch.colliderTarget = lamp;
                dispatch.playmakerTarget = GameObject.Find("Director");
                dispatch.touchPhase = TouchPhase.Began;
                lamp.SetActive(true);
            });
            UseInput(Input.Mouse);
            // Puts the mouse over the lamp; tap presses and releases, with 0.1 s of frames after
            // each.
            Host.SetMousePosition(Camera.main.WorldToScreenPoint(dispatch.transform.position));
            Action tap = () => { Host.SetMouseButton(0, true); Host.Run(0.1f); Host.SetMouseButton(0, false); Host.Run(0.1f); };
            tap();
            // With isActive not yet set, the first tap enters no state.
            Assert.Empty(fsm.EnteredStates);
            dispatch.isActive = true;
            tap();
            // Once active, the same tap enters "TOS START" exactly once.
            Assert.Equal(new[] { "TOS START" }, fsm.EnteredStates);
        }
    }
}
