// Stand-in for UnityEngine: Host, the test/host controls of the stand-in engine (scenes, frame loop, input, paths, screen).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        public static float FrameTime = 1f / 60f;
        public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-host", "persistent");
        public static string StreamingAssetsPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-host", "StreamingAssets");
        public static string ResourcesPath = "Resources";
        public static int ScreenWidth = 1920, ScreenHeight = 1080;
        public static bool QuitRequested;

        internal static event Action FrameEnd;
        internal static event Action FixedStep;
        // Products with static state clear it here (called at the end of Reset).
        internal static event Action Resetting;
        static float s_FixedAccumulator;

        public static void RegisterScene(string name, Action build)
        {
            int i = SceneManager.s_Registered.FindIndex(r => r.name == name);
            if (i >= 0) SceneManager.s_Registered[i] = (name, build); else SceneManager.s_Registered.Add((name, build));
        }

        /// <summary>Runs one frame: scene loads asked for, fixed steps, Start, Update, coroutines, LateUpdate, FrameEnd, EngineTick, end-of-frame coroutines, Destroy.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.NextFrame();
            SceneManager.ProcessPending();
            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_InFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Engine.RunPhase("FixedUpdate");
                FixedStep?.Invoke();
                Engine.RunCoroutines(typeof(WaitForFixedUpdate));
                Time.s_InFixed = false;
            }
            Engine.RunStarts();
            Engine.RunPhase("Update");
            Engine.RunCoroutines(null);
            Engine.RunPhase("LateUpdate");
            FrameEnd?.Invoke();
            Engine.TickComponents();
            Engine.RunCoroutines(typeof(WaitForEndOfFrame));
            Engine.FlushDestroy(false);
        }
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Step();
        }
        /// <summary>Destroys everything and clears scenes, time, input, prefab cache and loop state.</summary>
        public static void Reset()
        {
            Engine.ResetAll();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            Resetting?.Invoke();
        }

        public static void SetKey(KeyCode key, bool down) { if (down) Input.s_NextKeys.Add(key); else Input.s_NextKeys.Remove(key); }
        public static void SetButton(string name, bool down) { if (down) Input.s_NextButtons.Add(name); else Input.s_NextButtons.Remove(name); }
        public static void SetAxis(string name, float value) { Input.s_NextAxes[name] = value; }
        public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }
        public static void SetMouseButton(int button, bool down) { Input.s_NextMouse[button] = down; }
        public static void SetJoystickNames(string[] names) { Input.s_Joysticks = names ?? new string[0]; }
    }
}
