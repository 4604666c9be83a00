using System.IO;
using System.Linq;
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuTests;

namespace Game.Tests
{
    // The start as Unity runs it - bootstrap, terms of service, saving notice, title menu.
    [Collection("Engine")]
    public class StartTests
    {
        public StartTests()
        {
            TestScenes.Fresh();
        }

        /// <summary>
        /// This gives every Text label under the page, in hierarchy order.
        /// </summary>
        static string[] Texts(string page) => Host.FindUI(page).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        // Clicks a terms button where its label is drawn (the menu item under the named button).
        static void ClickItem(string button)
        {
            Host.Click(Host.FindUI(button).GetComponentInChildren<TMenuItem>().gameObject);
            // The click is handled on the next step.
            Host.Step();
        }

        [Fact]
        public void FirstRunAcceptsTermsThenTitleMenuAndNextRunSkipsTerms()
        {
            TestScenes.Start();
            Assert.Contains("Terms of Service", Texts("LevelTermsService"));
            Assert.False(UI.gameOptionSet.acceptTermsService);

            ClickItem("Accept");
            Assert.True(UI.gameOptionSet.acceptTermsService);
            // Accepting is saved to gameoption.dat, which a later run reads back.
            Assert.True(File.Exists(Path.Combine(Host.PersistentDataPath, "gameoption.dat")));
            Assert.False(Shown("LevelTermsService"));
            Assert.Contains(TInternationalization.SaveAlert[0], Texts("LevelSave"));

            // The save notice dismisses itself within 8 s.
            Host.Run(8);
            Assert.False(Shown("LevelSave"));
            Assert.Equal(new[] { "New Game", "Settings", "Quit Game" }, Texts("LevelEntrance"));

            // a new run on the same save folder
            string folder = Host.PersistentDataPath;
            // Fresh switches to a new empty folder, so the old one is set back to keep the
            // accepted terms. The second start then skips straight to the save notice.
            TestScenes.Fresh();
            Host.PersistentDataPath = folder;
            TestScenes.Start();
            Assert.True(UI.gameOptionSet.acceptTermsService);
            Assert.False(Shown("LevelTermsService"));
            Assert.True(Shown("LevelSave"));
        }

        [Fact]
        public void DeclineQuitsWithoutAccepting()
        {
            TestScenes.Start();
            ClickItem("Decline");
            Assert.True(Host.QuitRequested);
            Assert.False(UI.gameOptionSet.acceptTermsService);
        }

        // TMainEntrance locks the input controller for 3 s: a gamepad press on the terms page is ignored until then.
        [Fact]
        public void GamepadInputIgnoredForThreeSeconds()
        {
            TestScenes.Start();
            UI.gameOptionSet.inputType = 1;
            UI.gameOptionSet.ApplyInputType(true);
            // 0.1 s from Start plus 0.5 s is 0.6 s, still inside the 3 s lock.
            Host.Run(0.5f);
            PlayScene.Press("Interact");
            Assert.False(UI.gameOptionSet.acceptTermsService);

            // 3.1 s in total, so the lock has ended.
            Host.Run(2.5f);
            PlayScene.Press("Interact");
            Assert.True(UI.gameOptionSet.acceptTermsService);
            Assert.True(Shown("LevelSave"));
        }

        // Leaving the title before its 3 s lock ends gives the input control back.
        [Fact]
        public void InputControllerBackWhenTheTitleIsLeftWithinThreeSeconds()
        {
            TestScenes.Start();
            // The title is left after only 0.1 s, and 4 s more passes the point where its lock
            // would have ended.
            TestScenes.Level("Attic", () => { });
            Host.Run(4f);
            Assert.True(TPrefabSingleton<TInputManager>.instance.enableInputController);
        }

        // A level scene (named as in GameScenes) boots with the play UI and no errors.
        [Fact]
        public void LevelSceneBootsWithPlayUI()
        {
            // Any [Error] line logged while the level boots fails the test.
            Assert.DoesNotContain("[Error]", TestScenes.Log(() =>
            {
                TestScenes.Level("Attic", () => { });
                Host.Run(1);
            }));
            Assert.NotNull(UI.uibagManager);
            Assert.NotNull(UI.uibackManager);
            Assert.NotNull(UI.uiHintsManager);
        }
    }
}
