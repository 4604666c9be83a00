/*
 * Plain data for the player's options, including separate fullscreen and window sizes, quality,
 * brightness, volume, language, hints, input and last chapter. Choices are held as ints and bools.
 */
namespace Assets.Scripts.Common
{
    public class GameOptionSetData
    {
        public string version;
        public int fullscreenWidth;
        public int fullscreenHeight;
        public int windowWidth;
        public int windowHeight;
        public bool fullScreen;
        public int qualityLevel;
        public bool vSyncMode;
        public int brightness;
        public int audioVolume;
        public int gameLanguage;
        public bool enableObjectHints;
        public int mouseSensitivity;
        public bool joystickVibration;
        public int inputType;       // 0 = Keyboard, 1 = Joystick
        public bool acceptTermsService;
        public int lastSelectChapter;
    }
}
