using System;
using System.IO;
using System.Reflection;
using Assets.Scripts.Common;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    // Plays the host's part for tests: a fresh engine and save folder, the start scenes, and level scenes built as their scene files would hold them.
    public static class TestScenes
    {
        // A fresh world: engine reset, the global bootstrap forgotten, an empty save folder, the start scenes registered.
        public static void Fresh()
        {
            Host.Reset();
            // Forgetting TGlobal lets the bootstrap build it again in the new scene.
            typeof(Singleton<TGlobal>).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (Type t in typeof(TBoot).Assembly.GetTypes())    // a quit in an earlier test leaves the singletons "quitting"
            {
                Type b = t.BaseType;
                if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(TPrefabSingleton<>))
                {
                    b = b.BaseType;     // TPrefabSingleton<T> keeps its state in TMonoSingleton<T>
                }
                // Open generic types are skipped because their static fields cannot be set without
                // type arguments.
                if (b != null && b.IsGenericType && !b.ContainsGenericParameters && b.GetGenericTypeDefinition() == typeof(TMonoSingleton<>))
                {
                    b.GetField("m_ApplicationQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                    b.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);   // nor one made by OnDestroy/OnDisable during the reset
                }
            }
            typeof(AppPauseUtil).GetField("m_Paused", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);   // nor a pause
            // A new folder for each call keeps tests from reading each other's saves.
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Host.PersistentDataPath);
            StartScenes.Register();
        }

        // Runs `play` and answers what the game printed meanwhile (log lines, Wwise calls).
        public static string Log(Action play)
        {
            TextWriter org = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            // Console.Out is restored even when play throws, so later output is not captured into
            // a dead writer.
            try { play(); }
            finally { Console.SetOut(org); }
            return log.ToString();
        }

        // Loads the title scene and runs its first frames.
        public static void Start()
        {
            SceneManager.LoadScene("MainEntrance");
            Host.Run(0.1f);
        }

        // Registers and loads a level scene named as the game names it (so the bootstrap adds the play UI), built by `build` after the BootObj, camera and sound objects.
        public static void Level(string name, Action build)
        {
            Host.RegisterScene(name, () =>
            {
                // The common objects come first so `build` can rely on BootObj, the camera and the
                // sound objects.
                StartScenes.BuildCommon();
                build();
            });
            SceneManager.LoadScene(name);
            Host.Run(0.1f);
        }
    }
}
