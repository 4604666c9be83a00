using System.IO;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The scenes that the start needs, as the game's scene files would hold them.
    public static class StartScenes
    {
        // Points the engine at the project's Resources/ and registers "MainEntrance" (first), "TLoading" and the level scenes (GameScenes activeSceneNames, with what every scene holds).
        public static void Register()
        {
            string dir = System.AppContext.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "Resources")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Host.ResourcesPath = Path.Combine(dir ?? ".", "Resources");
            Host.RegisterScene("MainEntrance", BuildMainEntrance);
            Host.RegisterScene("TLoading", BuildLoading);
            foreach (string level in Resources.Load<TGameScenesManager>("Common/GameScenes").activeSceneNames)
            {
                Host.RegisterScene(level, BuildCommon);
            }
        }

        // Every scene starts with its BootObj, main camera and sound key relationship.
        public static void BuildCommon()
        {
            new GameObject("BootObj").AddComponent<TBoot>();
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            new GameObject("SoundRelationship").AddComponent<TSoundRelationship>();
        }

        static void BuildMainEntrance()
        {
            BuildCommon();
            new GameObject("MainEntrance").AddComponent<TMainEntrance>();
        }

        static void BuildLoading()
        {
            var canvas = new GameObject("LoadingCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var loading = new GameObject("TLoading");
            loading.SetActive(false);
            var component = loading.AddComponent<TLoading>();
            component.maskImage = Image(canvas, "Mask");
            component.backgroundImage = Image(canvas, "Background");
            loading.SetActive(true);
        }

        static Image Image(GameObject canvas, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvas.transform, false);
            return go.AddComponent<Image>();
        }
    }
}
