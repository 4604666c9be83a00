/*
 * Drives the game's menus end to end, one fresh scene set per test. Each test reaches the title or
 * a level through TestScenes, then acts only through Host input: clicks on named UI objects,
 * gamepad buttons and axes, or the Escape key. It reads the outcome from TUIManager, the active
 * scene and Time.timeScale. The helpers build on each other: Title feeds New Game and
 * LevelWithGamepad, Click and Shown look up active UI objects by name, and Press and Stick release
 * their input before returning so the next input starts from rest. Title and Click are internal so
 * OptionsTests can reuse them.
 */
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Menu pages driven as a player would: clicks on the page items, gamepad through Host buttons/axes.
    [Collection("Engine")]
    public class MenuTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from TestScenes.Fresh();
        /// the shared Engine collection keeps these tests from running in parallel on the same
        /// engine state.
        /// </summary>
        public MenuTests()
        {
            TestScenes.Fresh();
        }

        /// <summary>
        /// Expression-bodied, so each access reads the singleton again and follows whatever
        /// TUIManager instance exists after a scene load.
        /// </summary>
        internal static TUIManager UI => TMonoSingleton<TUIManager>.instance;

        // The title scene up to its menu (accepting the terms when they are shown, through the saving-icon notice).
        internal static void Title()
        {
            TestScenes.Start();
            // A null result means the terms page is not up, and the click is skipped.
            GameObject accept = Host.FindUI("Accept");
            if (accept != null)
            {
                // The click goes to the Text child of Accept, not to Accept itself.
                Host.Click(accept.transform.Find("Text").gameObject);
            }
            // The run happens on both paths, so either way the title ends at the same point.
            Host.Run(8f);
        }

        /// <summary>
        /// Fails with the object's name when no active object has it, instead of passing null to
        /// Host.Click; the step after the click lets the menu react before the caller checks
        /// anything.
        /// </summary>
        internal static void Click(string name)
        {
            GameObject go = Host.FindUI(name);
            Assert.True(go != null, "no active UI object " + name);
            Host.Click(go);
            Host.Step();
        }

        /// <summary>
        /// One full down-then-up cycle, 0.2 s each way, so two Press calls in a row are two
        /// separate presses rather than one long hold.
        /// </summary>
        static void Press(string button)
        {
            Host.SetButton(button, true);
            Host.Run(0.2f);
            Host.SetButton(button, false);
            Host.Run(0.2f);
        }

        /// <summary>
        /// A short push of 0.1 s, then back to 0 with 0.3 s of rest; the tests count each call as
        /// one step of the selection, e.g. three calls move three rows.
        /// </summary>
        static void Stick(string axis, float value)
        {
            Host.SetAxis(axis, value);
            Host.Run(0.1f);
            Host.SetAxis(axis, 0f);
            Host.Run(0.3f);
        }

        /// <summary>
        /// Key down for one step and up for the next, so each call is a single Escape press.
        /// </summary>
        static void Escape()
        {
            Host.SetKey(KeyCode.Escape, true);
            Host.Step();
            Host.SetKey(KeyCode.Escape, false);
            Host.Step();
        }

        /// <summary>
        /// A page counts as shown when an active UI object with its name can be found.
        /// </summary>
        internal static bool Shown(string page) => Host.FindUI(page) != null;

        // A level scene a second in, its pause menu opened with Escape.
        static void PausedLevel(string scene)
        {
            // The empty callback adds no extra setup to the level.
            TestScenes.Level(scene, () => { });
            Host.Run(1f);
            Escape();
        }

        // The pause menu closed and time running again.
        static void AssertResumed()
        {
            // The menu root must be inactive, and timeScale must be back to exactly 1 after the
            // pause set it to 0.
            Assert.False(UI.menuManager.menu.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }

        // The level that New Game reached from the title, a gamepad plugged in and chosen and kept in the options (so the Start button and stick drive the menu).
        static void LevelWithGamepad()
        {
            // The gamepad is listed before Title so it is present from the title's first frame.
            Host.SetJoystickNames(new[] { "Pad" });
            Title();
            Click("New Game");
            Host.Run(12f);
            // inputType 1 is the gamepad choice; the unplug test below expects it to fall back to
            // 0 together with InputType.Keyboard.
            UI.gameOptionSet.inputType = 1;
            UI.gameOptionSet.Save();      // as the settings page keeps it
            Host.Run(1.2f);
        }

        [Fact]
        public void NewGameWithoutSaveLoadsTheFirstSceneThroughTLoadingAndFadesIn()
        {
            // The handler is attached before Title so every load is seen; |= keeps the flag true
            // once TLoading has appeared.
            bool visitedLoading = false;
            SceneManager.sceneLoaded += (s, m) => visitedLoading |= s.name == "TLoading";
            Title();

            Click("New Game");
            Host.Run(12f);

            Assert.True(visitedLoading);
            Assert.Equal("Attic", SceneManager.GetActiveScene().name);
            // The inactive load background shows the fade-in has finished; the input manager is
            // active and the entrance menu flag is cleared.
            Assert.False(UI.loadManager.backgroundImage.gameObject.activeSelf);
            Assert.True(TPrefabSingleton<TInputManager>.instance.gameObject.activeSelf);
            Assert.False(UI.menuManager.menu.activeSelf);
            Assert.False(UI.menuManager.isEntranceMenu);
        }

        // In the level that New Game reached from the title, Escape pauses and shows the pause menu; Resume closes it.
        [Fact]
        public void PauseMenuPausesAndResumeClosesIt()
        {
            Title();
            Click("New Game");
            Host.Run(12f);
            // Escape alone opens the pause page LevelChapter and sets timeScale to 0.
            Escape();

            Assert.True(Shown("LevelChapter"));
            Assert.Equal(0f, Time.timeScale);

            Click("Resume");

            AssertResumed();
        }

        [Fact]
        public void RestartChapterAsksThenReloadsTheLevel()
        {
            LevelWithGamepad();
            // With the gamepad chosen, Start opens the pause menu.
            Press("Start");
            Assert.True(Shown("LevelChapter"));

            // Two stick steps reach the restart row, and Interact opens the confirmation alert.
            Stick("JVertical", 1f);
            Stick("JVertical", 1f);
            Press("Interact");
            Assert.True(Shown("LevelAlert"));

            // One step right moves the alert to its confirming answer; nextSceneName then names
            // the level being restarted, Attic.
            Stick("JHorizontal", 1f);
            Press("Interact");

            Assert.Equal("Attic", UI.nextSceneName);
        }

        [Fact]
        public void AlertAnswersAgainAfterTheSceneChange()
        {
            PausedLevel("Passageway");
            Click("RestartChapter");
            Click("Yes");
            Host.Run(12f);

            // The second alert comes from the reloaded level and must still react to Yes.
            Escape();
            Click("BackToMenu");
            Click("Yes");

            Assert.Equal("MainEntrance", UI.nextSceneName);
        }

        [Fact]
        public void DisconnectedGamepadShowsTheDialogUntilReconnectedAndConfirmed()
        {
            LevelWithGamepad();

            // With no joystick names left, the dialog shows and time stops, but it offers no Yes
            // button until a gamepad is listed again; Interact on that button then resumes.
            Host.SetJoystickNames(new string[0]);
            Host.Run(1.2f);
            Assert.True(Shown("LevelDialog"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Null(Host.FindUI("Yes"));

            Host.SetJoystickNames(new[] { "Pad" });
            Host.Run(1.2f);
            Assert.NotNull(Host.FindUI("Yes"));
            Press("Interact");

            AssertResumed();
        }

        [Fact]
        public void SettingsPagesApplyBrightnessVolumeAndLanguage()
        {
            Title();
            Click("Settings");
            Click("Video");
            Click("Brightness");
            Click("Brightness8");
            Assert.Equal(8, UI.gameOptionSet.brightness);
            // Brightness 8 gives gamma 0.8 + 0.04 × 8 = 1.12, compared to 3 decimals.
            Assert.Equal(0.8f + 0.04f * 8, Camera.main.GetComponent<GammaCorrectionEffect>().gamma, 3);
            Click("VsyncOff");
            Assert.False(UI.gameOptionSet.vSyncMode);
            Click("Back");

            Click("Audio");
            Click("Volume");
            Click("Volume3");
            Assert.Equal(3, UI.gameOptionSet.audioVolume);
            Click("Back");

            Click("GamePlay");
            Click("Language");
            // One step right ends on language 1, and the Back label switches to the matching
            // TInternationalization.Back entry.
            Click("LanguageRight");
            Assert.Equal(1, UI.SystemLanguage);
            Assert.Equal(TInternationalization.Back[1], Host.FindUI("Back").GetComponent<Text>().text);
        }

        [Fact]
        public void RestoreDefaultsAsksThenResets()
        {
            Title();
            // Brightness is set to 9 directly so the reset has something to change; Yes brings it
            // back to 5 and leaves the settings page shown.
            UI.gameOptionSet.brightness = 9;
            Click("Settings");
            Click("ResetToDefaults");
            Assert.True(Shown("LevelAlert"));
            Click("Yes");

            Assert.Equal(5, UI.gameOptionSet.brightness);
            Assert.True(Shown("LevelSettings"));
        }

        [Fact]
        public void CreditsPlayTheVideoToTheEndThenReturn()
        {
            Title();
            Click("Settings");
            Click("Credits");
            // After 1 s the credits video is playing; 3 s more reaches its end, and the page
            // returns to LevelSettings on its own.
            Host.Run(1f);
            Assert.True(Host.FindUI("Video").GetComponent<UnityEngine.Video.VideoPlayer>().isPlaying);

            Host.Run(3f);

            Assert.True(Shown("LevelSettings"));
        }

        [Fact]
        public void GamepadFallsBackToKeyboardOnTheTitleWhenUnplugged()
        {
            Host.SetJoystickNames(new[] { "Pad" });
            Title();
            Click("Settings");
            Click("GamePlay");
            Click("ControlDevice");
            // The Controller choice is made on the pages, and leaving with Back applies it within
            // 0.5 s.
            Click("Controller");
            Click("Back");
            Host.Run(0.5f);
            Assert.Equal(TInputManager.InputType.Joystick, TPrefabSingleton<TInputManager>.instance.inputType);

            // Removing all joysticks while still on the title sets the kept choice back to 0 and
            // the input manager to Keyboard.
            Host.SetJoystickNames(new string[0]);
            Host.Run(1.5f);

            Assert.Equal(0, UI.gameOptionSet.inputType);
            Assert.Equal(TInputManager.InputType.Keyboard, TPrefabSingleton<TInputManager>.instance.inputType);
        }

        [Fact]
        public void ChapterSelectMovesByStickAndStartsTheChosenChapterAfterAsking()
        {
            Host.SetJoystickNames(new[] { "Pad" });
            Title();
            // Saving two start scenes unlocks Attic and Passageway; Book stays hidden because
            // nothing saved it.
            TPrefabSingleton<TSceneDataManager>.instance.SaveStartSceneName("Attic");
            TPrefabSingleton<TSceneDataManager>.instance.SaveStartSceneName("Passageway");
            // The entrance page is opened directly and given a step before Select Chapter is
            // clicked.
            UI.menuManager.SetLevelEntranceActive(true, true);
            Host.Step();
            Click("Select Chapter");
            // The gamepad is chosen only after the page is open; ApplyInputType(true) applies it
            // at once.
            UI.gameOptionSet.inputType = 1;
            UI.gameOptionSet.ApplyInputType(true);
            Host.Run(0.5f);
            Assert.True(Shown("Attic") && Shown("Passageway") && !Shown("Book"));

            // The first step right moves from Attic to Passageway; after Interact, the second step
            // moves the alert to its confirming answer. lastSelectChapter 1 is Passageway's
            // position after Attic.
            Stick("JHorizontal", 1f);
            Press("Interact");
            Assert.True(Shown("LevelAlert"));
            Stick("JHorizontal", 1f);
            Press("Interact");

            Assert.Equal("Passageway", UI.nextSceneName);
            Assert.Equal(1, UI.gameOptionSet.lastSelectChapter);
        }

        [Fact]
        public void ChapterBackRunsOnceHoweverOftenThePageWasOpened()
        {
            Title();
            TPrefabSingleton<TSceneDataManager>.instance.SaveStartSceneName("Attic");
            // Three rounds of opening the checkpoint page and returning to the entrance, then a
            // fourth opening. If each opening added a Back handler, BackToEntrance would be logged
            // four times; the single match required below allows only one.
            for (int i = 0; i < 3; i++)
            {
                UI.menuManager.SetLevelCheckpointActive(true);
                Host.Step();
                UI.menuManager.SetLevelEntranceActive(true);
            }
            UI.menuManager.SetLevelCheckpointActive(true);
            Host.Step();
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(TestScenes.Log(() => Click("Back")), "BackToEntrance"));
        }


        // Each pause-menu item asks, then Yes does it (a save point is loaded where the header says; none: the game goes on).
        [Theory]
        [InlineData("LoadCheckpoint", "Passageway", "Passageway", false)]
        [InlineData("LoadCheckpoint", null, "Attic", false)]
        [InlineData("BackToMenu", null, "MainEntrance", false)]
        [InlineData("Quit", null, "Attic", true)]
        public void PauseMenuItemsAskThenLoadOrQuit(string item, string saved, string scene, bool quits)
        {
            bool visitedLoading = false;
            SceneManager.sceneLoaded += (s, m) => visitedLoading |= s.name == "TLoading";
            TestScenes.Level("Attic", () => { });
            // The saved header points the checkpoint at scene saved with key Door and the current
            // header version; without it LoadCheckpoint stays in Attic.
            if (saved != null)
            {
                TPrefabSingleton<TSceneDataManager>.instance.SaveUnlockHeaderData(new TSceneDataUnlockHeader { version = TSceneDataManager.headerDataVersion, curSceneName = saved, curKeyName = "Door" }, TSceneDataManager.unlockHeaderName);
            }
            Host.Run(1f);
            Escape();
            Click(item);
            Assert.True(Shown("LevelAlert"));
            Click("Yes");
            Host.Run(12f);

            // Only a scene change passes through TLoading; staying in Attic leaves the alert
            // shown, as when Quit only requests quitting.
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(saved != null, UI.savePointName == "Door");
            Assert.Equal(quits, Host.QuitRequested);
            Assert.Equal(scene != "Attic", visitedLoading);
            Assert.Equal(scene == "Attic", Shown("LevelAlert"));
        }

        // The video page (resolution, window mode) changes Screen and the kept options.
        [Fact]
        public void VideoPageInALevelChangesTheScreenAndKeepsIt()
        {
            PausedLevel("Attic");
            Click("Options");
            Click("Video");
            Click("Resolution");
            // One step left sets 1920×1080, and Windowed clears fullScreen; both take effect once
            // Back is clicked and a step runs.
            Click("ResolutionLeft");
            Click("DisplayMode");
            Click("Windowed");
            Click("Back");
            Host.Step();
            Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
            // The kept options are read back from the "gameoption" file under version "1.3.4" and
            // must hold the same width and window mode.
            GameOptionSetData kept = TPrefabSingleton<TSceneDataManager>.instance.LoadGameOptionSetData("gameoption", "1.3.4");
            Assert.Equal((1920, false), (kept.windowWidth, kept.fullScreen));
        }

        // The settings sub-pages by gamepad: vertical stick moves the row, horizontal changes its value, Interact on Back or Return goes back.
        [Fact]
        public void SettingsSubPagesFollowTheGamepad()
        {
            LevelWithGamepad();
            Press("Start");
            // From the pause menu, three steps reach Options; Interact opens LevelSceneSettings,
            // and a second Interact opens its first row, Video.
            for (int i = 0; i < 3; i++) Stick("JVertical", 1f);
            Press("Interact");
            Assert.True(Shown("LevelSceneSettings"));
            Press("Interact");
            Assert.True(Shown("LevelVideo"));
            // Three rows down is brightness; one step left lowers it from the default 5 to 4.
            for (int i = 0; i < 3; i++) Stick("JVertical", 1f);
            Stick("JHorizontal", -1f);
            Assert.Equal(4, UI.gameOptionSet.brightness);
            Press("Return");
            Assert.True(Shown("LevelSceneSettings"));

            // Two rows down is GamePlay. On it, one row down and right turns the interaction hints
            // off, and the next row's Interact returns to the settings page.
            Stick("JVertical", 1f);
            Stick("JVertical", 1f);
            Press("Interact");
            Assert.True(Shown("LevelSceneGamePlay"));
            Stick("JVertical", 1f);
            Stick("JHorizontal", 1f);
            Stick("JVertical", 1f);
            Press("Interact");
            Assert.True(Shown("LevelSceneSettings"));
            Assert.False(UI.showInterectHints);
            // Return from the settings page goes up one level, to the pause page.
            Press("Return");
            Assert.True(Shown("LevelChapter"));
        }

        // On the title the gameplay page's device row, moved by the stick, gives the input back to the keyboard; then Escape goes back.
        [Fact]
        public void TitleGamePlayPageSwitchesTheDeviceByGamepad()
        {
            Host.SetJoystickNames(new[] { "Pad" });
            Title();
            UI.gameOptionSet.inputType = 1;
            UI.gameOptionSet.Save();
            Host.Run(0.5f);
            // On the title, stick steps with Interact reach Settings and then its GamePlay page.
            Stick("JVertical", 1f);
            Press("Interact");
            Stick("JVertical", 1f);
            Stick("JVertical", 1f);
            Press("Interact");
            Assert.True(Shown("LevelGamePlay"));
            // Two rows down is the device row; left sets the keyboard, and the 0.2 s after Return
            // lets the switch apply.
            Stick("JVertical", 1f);
            Stick("JVertical", 1f);
            Stick("JHorizontal", -1f);
            Press("Return");
            Host.Run(0.2f);

            Assert.Equal(0, UI.gameOptionSet.inputType);
            Assert.Equal(TInputManager.InputType.Keyboard, TPrefabSingleton<TInputManager>.instance.inputType);
            Assert.True(Shown("LevelSettings"));
            // Escape then goes back from LevelSettings to the entrance page.
            Escape();
            Assert.True(Shown("LevelEntrance"));
        }
    }
}
