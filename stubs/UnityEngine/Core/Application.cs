// Stand-in for UnityEngine: Application, Screen, Display, Cursor, QualitySettings (settings of the host).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        /// <summary>
        /// This stub returns a fixed string, while Unity returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version => "1.0";
        public static void Quit()
        {
            if (Host.QuitRequested) return;
            Host.QuitRequested = true;
            foreach (MonoBehaviour mb in Engine.Behaviours()) Engine.Call(mb, "OnApplicationQuit");
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }


    public static class Screen
    {
        public static int width => Host.ScreenWidth;
        public static int height => Host.ScreenHeight;
        public static bool fullScreen { get; set; } = true;
        static readonly int[,] s_Sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 } };
        public static Resolution[] resolutions => Enumerable.Range(0, s_Sizes.GetLength(0)).Select(i => new Resolution { width = s_Sizes[i, 0], height = s_Sizes[i, 1], refreshRate = 60 }).ToArray();
        public static void SetResolution(int width, int height, bool fullscreen) { Host.ScreenWidth = width; Host.ScreenHeight = height; fullScreen = fullscreen; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Both sizes are fixed here, while Unity reports the native resolution of the monitor.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        internal static Texture2D s_Texture;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { s_Texture = texture; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
