/*
 * Checks that options chosen on the settings pages survive a restart. Restart keeps the persistent
 * data folder across a fresh start, registers a gamma listener that fills s_Gamma, sets the
 * joysticks and runs Title again, so startup reads the saved options file.
 */
using Assets.Scripts.Common;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The options file written by the settings pages is read back and applied at the next start.
    [Collection("Engine")]
    public class OptionsTests
    {
        public OptionsTests()
        {
            // The MenuTests constructor is reused only for its fresh-scene setup.
            new MenuTests();
        }

        static TGameOptionSetting Options => TMonoSingleton<TUIManager>.instance.gameOptionSet;

        // Starts the program again on the same save folder (with or without a gamepad plugged in).
        static float s_Gamma;

        /// <summary>
        /// The folder is read before the fresh start and set again after it, so the options written
        /// earlier are found; the listener is registered before Title so the gamma sent at startup
        /// lands in the static s_Gamma.
        /// </summary>
        static void Restart(bool gamepad)
        {
            string folder = Host.PersistentDataPath;
            new MenuTests();
            Host.PersistentDataPath = folder;
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_ChangeGammaValue, e => s_Gamma = ((ChangeGammaValueEvent)e).gammaVal);
            Host.SetJoystickNames(gamepad ? new[] { "Pad" } : new string[0]);
            MenuTests.Title();
        }

        [Fact]
        public void OptionsChosenInTheMenuAreSavedAndAppliedAtTheNextStart()
        {
            MenuTests.Title();
            MenuTests.Click("Settings");
            MenuTests.Click("Video");
            MenuTests.Click("Brightness");
            MenuTests.Click("Brightness8");
            MenuTests.Click("Back");
            MenuTests.Click("GamePlay");
            MenuTests.Click("ObjectHints");
            MenuTests.Click("HintsOff");
            MenuTests.Click("Back");

            Restart(false);

            Assert.Equal(8, Options.brightness);
            Assert.False(Options.enableObjectHints);
            Assert.False(TMonoSingleton<TUIManager>.instance.showInterectHints);
            // Brightness 8 arrives at startup as gamma 0.8 + 0.04 × 8 = 1.12.
            Assert.Equal(0.8f + 0.04f * 8, s_Gamma, 3);
            // The terms accepted in the first run were kept, so they are not asked again.
            Assert.True(Options.acceptTermsService);
        }

        [Theory]
        [InlineData(true, TInputManager.InputType.Joystick)]
        [InlineData(false, TInputManager.InputType.Keyboard)]
        public void SavedGamepadChoiceNeedsAGamepadAtStart(bool plugged, TInputManager.InputType expected)
        {
            Host.SetJoystickNames(new[] { "Pad" });
            MenuTests.Title();
            // The gamepad choice is saved directly; after a restart it holds only when a gamepad
            // is listed, otherwise the input falls back to Keyboard.
            Options.inputType = 1;
            Options.Save();
            Host.Run(0.2f);

            Restart(plugged);

            Assert.Equal(expected, TPrefabSingleton<TInputManager>.instance.inputType);
        }
    }
}
