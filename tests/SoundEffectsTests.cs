/*
 * Tests the sound layer and several visual effects by building small scenes through the test host,
 * advancing simulated time and checking either the captured console log or component state. Every
 * test starts from TestScenes.Fresh, so engine state, singletons and the save folder do not carry
 * over between tests. The xUnit collection attribute keeps these tests from running in parallel
 * with other tests in the "Engine" collection. Sound checks read "[Wwise]" lines captured by
 * TestScenes.Log, while effect checks read material properties, transforms and active flags after
 * Host.Run or Host.Step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Common;
using Assets.Scripts.Common.GameLogic;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // Sound keys and banks and the small effects.
    [Collection("Engine")]
    public class SoundEffectsTests
    {
        public SoundEffectsTests()
        {
            // xUnit creates a new instance for each test, so this reset runs before every test in
            // the class.
            TestScenes.Fresh();
        }

        // Runs the host and answers what the game printed meanwhile (log lines, Wwise calls).
        static TSoundObjectCollection.GameObjectForWiseName Key(string key, GameObject on, bool aware)
        {
            // The key doubles as the Wwise event name, so PlayForKey("Play_Door_Open") posts the
            // event of that name. An entry with a null gameobjct, like Play_Wind, is later
            // expected to post on DefaultListenerChildGameObject.
            return new TSoundObjectCollection.GameObjectForWiseName { key = key, eventName = new AK.Wwise.Event { Name = key }, gameobjct = on, environmentAware = aware };
        }

        // The Attic scene as its file holds it: BootObj, camera, and a SoundRelationship with the scene's bank and key collection.
        static void AtticWithSounds()
        {
            Host.RegisterScene("Attic", () =>
            {
                new GameObject("BootObj").AddComponent<TBoot>();
                GameObject cam = new GameObject("Main Camera");
                cam.tag = "MainCamera";
                cam.AddComponent<Camera>();
                GameObject sound = new GameObject("SoundRelationship");
                // The object stays inactive while components are added, so
                // TSoundRelationship.Awake runs only at SetActive(true), after the banks and the
                // key collection have been assigned.
                sound.SetActive(false);
                TSoundRelationship relationship = sound.AddComponent<TSoundRelationship>();
                // Main is listed here, but the test expects exactly two Main loads, so this
                // scene-level copy must not add a third.
                relationship.AwakeSoundBank = new[] { new AK.Wwise.Bank { name = "Main" }, new AK.Wwise.Bank { name = "Attic" } };
                GameObject keys = new GameObject("AtticKeys");
                keys.transform.SetParent(sound.transform, false);
                GameObject doorObj = new GameObject("Door");
                // The collider-bearing door is later expected to carry an environment-aware
                // AkGameObj and a Rigidbody with gravity off, neither of which is added here.
                doorObj.AddComponent<BoxCollider>();
                keys.AddComponent<TSoundObjectCollection>().relationCollection = new List<TSoundObjectCollection.GameObjectForWiseName>
                {
                    Key("Play_Door_Open", doorObj, true), Key("Play_Wind", null, true)
                };
                sound.SetActive(true);
            });
            SceneManager.LoadScene("Attic");
            // A tenth of a simulated second lets Awake, Start and the bank loads run before the
            // caller inspects the log.
            Host.Run(0.1f);
        }

        [Fact]
        public void SoundKeysPlayTheirEventsAndSceneBanksFollowTheScene()
        {
            string boot = TestScenes.Log(() => AtticWithSounds());
            // Main: once by TUIManager.Awake, once as the sound manager's Global bank; the scene's AwakeSoundBank skips it.
            Assert.Equal(2, boot.Split("[Wwise] LoadBank Main").Length - 1);
            Assert.Contains("[Wwise] LoadBank Attic", boot);

            string played = TestScenes.Log(() =>
            {
                // "openbag" is not in this scene's collection, yet it still posts
                // Play_UI_Bag_Open. Keys therefore resolve beyond the scene's own list.
                TSoundRelationship.instance.PlayForKey("openbag");
                TSoundRelationship.instance.PlayForKey("Play_Door_Open");
                TSoundRelationship.instance.PlayForKey("Play_Wind");
                // An unknown key is expected to log an error line rather than throw, so the later
                // assertions still run.
                TSoundRelationship.instance.PlayForKey("NoSuchKey");
            });
            Assert.Contains("[Wwise] PostEvent Play_UI_Bag_Open on defaultListenerGameObject", played);
            Assert.Contains("[Wwise] PostEvent Play_Door_Open on Door", played);
            Assert.Contains("[Wwise] PostEvent Play_Wind on DefaultListenerChildGameObject", played);
            Assert.Contains("[Error] NoSuchKey 不存在", played);
            GameObject door = GameObject.Find("Door");
            Assert.True(door.GetComponent<AkGameObj>().isEnvironmentAware);
            Assert.False(door.GetComponent<Rigidbody>().useGravity);

            string left = TestScenes.Log(() =>
            {
                // Leaving Attic should unload only the scene bank. Main, the global bank, must
                // stay loaded.
                SceneManager.LoadScene("TLoading");
                Host.Run(0.1f);
            });
            Assert.Contains("[Wwise] UnloadBank Attic", left);
            Assert.DoesNotContain("UnloadBank Main", left);
        }

        [Fact]
        public void SpotLightTurnsTowardsItsTargetAtMostOneDegreeAFrame()
        {
            GameObject target = new GameObject("Girl");
            target.transform.position = new Vector3(10f, 0f, 0f);
            GameObject lamp = new GameObject("Spot");
            lamp.SetActive(false);
            lamp.AddComponent<Light>().type = LightType.Spot;
            FollowSpotLightController follow = lamp.AddComponent<FollowSpotLightController>();
            follow.followObject = target;
            lamp.SetActive(true);

            // At one degree a frame, the 0.5 s run gives about 30 degrees of the 90 needed to face
            // the target at +x. The range allows a degree either way.
            Host.Run(0.5f);
            Assert.InRange(Vector3.Angle(lamp.transform.forward, Vector3.forward), 29f, 31f);
            // The 1.7 s total covers the remaining 60 degrees, so the light ends up facing +x.
            Host.Run(1.2f);
            Assert.True(Vector3.Angle(lamp.transform.forward, Vector3.right) < 0.01f);
            // Moving the target to -z asks for another 90-degree turn, which fits within the 1.6 s
            // that follows.
            target.transform.position = new Vector3(0f, 0f, -10f);
            Host.Run(1.6f);
            Assert.True(Vector3.Angle(lamp.transform.forward, Vector3.back) < 0.01f);
        }

        [Fact]
        public void HighlightFollowsTheFlagWhileEnabled()
        {
            HighlightController ctrl = new GameObject("Lamp").AddComponent<HighlightController>();
            HighlightableObject shown = ctrl.GetComponent<HighlightableObject>();
            ctrl.highlight = true;
            Host.Step();
            Assert.True(shown.constantlyHighlighted);
            // Disabling takes effect immediately, and the next step must not restore the highlight
            // even though the highlight flag is still true.
            ctrl.EnableHighLightObject(false);
            Assert.False(shown.constantlyHighlighted);
            Host.Step();
            Assert.False(shown.constantlyHighlighted);
            ctrl.EnableHighLightObject(true);
            Host.Step();
            Assert.True(shown.constantlyHighlighted);
            // Once re-enabled, the flag drives the highlight again, so clearing it turns the
            // highlight off on the next step.
            ctrl.highlight = false;
            Host.Step();
            Assert.False(shown.constantlyHighlighted);
        }

        static MeshRenderer Mesh(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            MeshRenderer r = go.AddComponent<MeshRenderer>();
            // Each renderer gets its own Material, so tests can compare the per-renderer material
            // instance with sharedMaterial.
            r.sharedMaterial = new Material { name = "Room" };
            return r;
        }

        [Fact]
        public void GreySweepRunsOverTheRoomThenSwitchesItselfOff()
        {
            GameObject room = new GameObject("Room");
            MeshRenderer wall = Mesh("Wall", room.transform), floor = Mesh("Floor", room.transform);
            GameObject effect = new GameObject("Colored2Grey");
            effect.SetActive(false);
            Colored2Grey sweep = effect.AddComponent<Colored2Grey>();
            // At speed 1, _MoverX lies between -1 and 1 after 0.5 s. By 1.1 s it reads exactly -20
            // and the effect object has deactivated itself.
            sweep.speed = 1f;
            sweep.parentNode = room;
            effect.SetActive(true);

            Host.Run(0.5f);
            Assert.InRange(wall.material.GetFloat("_MoverX"), -1f, 1f);
            Assert.True(effect.activeSelf);
            Host.Run(0.6f);
            Assert.Equal(-20f, floor.material.GetFloat("_MoverX"));
            Assert.False(effect.activeSelf);
        }

        [Fact]
        public void TrailStepsThroughItsThreeByThreeSheet()
        {
            GameObject trail = new GameObject("Trail");
            trail.AddComponent<TrailRenderer>().sharedMaterial = new Material { name = "Trail" };
            trail.AddComponent<TrailRendererUvAnim>();
            Material mat = trail.GetComponent<TrailRenderer>().material;
            List<Vector2> frames = new List<Vector2>();
            // The loop records each change of texture offset, up to five changes in 60 steps. A
            // zero offset before the first change is not counted.
            for (int i = 0; i < 60 && frames.Count < 5; i++)
            {
                Host.Step();
                Vector2 uv = mat.GetTextureOffset("_MainTex");
                if (frames.Count == 0 ? uv != Vector2.zero : uv != frames[frames.Count - 1])
                    frames.Add(uv);
            }
            // The x offset steps through 0.333 and 0.666, then wraps to 0 while y jumps to 0.666.
            // Each frame is compared within 1e-4.
            Vector2[] expected = { new Vector2(0.333f, 0f), new Vector2(0.666f, 0f), new Vector2(0f, 0.666f), new Vector2(0.333f, 0.666f), new Vector2(0.666f, 0.666f) };
            for (int i = 0; i < expected.Length; i++)
                Assert.True(Vector2.Distance(expected[i], frames[i]) < 1e-4f, i + ": " + frames[i]);
        }

        [Fact]
        public void CameraLetterboxesReportsResolutionAndFeedsTheShadowCaster()
        {
            // The finally block restores the 1920x1080 screen even if an assertion fails partway
            // through.
            try
            {
                GameObject girl = null;
                TestScenes.Level("Attic", () =>
                {
                    girl = new GameObject("Girl");
                    // The shadow position is zeroed first, so the later check sees only what
                    // CameraMaterialChange writes.
                    Mesh("Body", girl.transform).sharedMaterial.SetVector("_ShadowCameraPos", Vector4.zero);
                    girl.AddComponent<ShadowCasterObject>();
                });
                Assert.Equal(new Rect(0f, 0f, 1f, 1f), Camera.main.rect);
                // The listener is attached before the resize, so the single step should record
                // exactly one ChangeResolution event.
                List<TGameObjEvent> changes = PlayScene.Listen(TGameObjEventType.EventType_ChangeResolution);
                Host.ScreenWidth = 1024;
                Host.ScreenHeight = 768;
                Host.Step();
                Assert.Single(changes);
                // 1024x768 is 4:3. A 16:9 view spanning the full width needs 576 of 768 rows, a
                // height of 0.75, which leaves 0.125 at the top and the bottom.
                Assert.Equal(new Rect(0f, 0.125f, 1f, 0.75f), Camera.main.rect);

                Camera.main.transform.position = new Vector3(1f, 2f, -8f);
                Camera.main.GetComponent<CameraMaterialChange>().shadowCastObj = girl.GetComponent<ShadowCasterObject>();
                Host.Step();
                // The camera position is written with w set to 1 into the renderer's material
                // instance.
                Assert.Equal(new Vector4(1f, 2f, -8f, 1f), girl.GetComponentInChildren<MeshRenderer>().material.GetVector("_ShadowCameraPos"));

                CommandBufferPartShadow part = girl.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<CommandBufferPartShadow>();
                // The borders are expected on sharedMaterial itself, not on a per-renderer copy.
                part.SetMaterialProperty(0.25f, 0.75f);
                Material shared = girl.GetComponentInChildren<MeshRenderer>().sharedMaterial;
                Assert.Equal(0.25f, shared.GetFloat("_LeftBorder"));
                Assert.Equal(0.75f, shared.GetFloat("_RightBorder"));
            }
            finally
            {
                Host.ScreenWidth = 1920;
                Host.ScreenHeight = 1080;
            }
        }
    }
}
