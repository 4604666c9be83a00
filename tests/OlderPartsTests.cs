/*
 * Exercises the older TOSSystem/TOSGame components by building the scene objects they look up by
 * hand, then driving them with Host and PlayScene input. OldBag builds the
 * SystemManager/UIManager/CommonUICanvas hierarchy and returns the UIManager for the two bag
 * tests, which add items, open the bag and read sounds from TestScenes.Log and states from a
 * PlayMakerFSM. The other tests take CrossPlatformInput's mouse-as-touch phases frame by frame,
 * check DataManager's per-scene records and a JSON round trip through TDataSerialization, and
 * follow CameraControl's states while it trails a NavMeshAgent.
 */
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using TOSGame;
using TOSSystem;
using TOSSystem.Serialization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The older TOSSystem/TOSGame parts placed in a scene as they stand.
    [Collection("Engine")]
    public class OlderPartsTests
    {
        public OlderPartsTests()
        {
            TestScenes.Fresh();
        }

        /// <summary>
        /// SetParent with false keeps the local layout; a null parent leaves the object at the
        /// root, which the ItemButton template relies on.
        /// </summary>
        static GameObject Ui(string name, Transform parent, Vector2 size)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.GetComponent<RectTransform>().sizeDelta = size;
            return go;
        }

        // SystemManager/UIManager/CommonUICanvas with the Bag switch, the Bag_Mask/Bag_Content column and Back, as the old scenes held them.
        static UIManager OldBag()
        {
            GameObject cam = new GameObject("Main Camera");
            // Tagged MainCamera so Camera.main finds it.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            GameObject system = new GameObject("SystemManager");
            system.AddComponent<SystemManager>();
            GameObject ui = new GameObject("UIManager");
            ui.transform.SetParent(system.transform, false);
            // UIManager stays inactive while its children are built; Unity defers Awake on an
            // inactive object, so UIManager wakes only after m_ItemButtonPrefab and SoundTarget
            // are set.
            ui.SetActive(false);
            Transform canvas = Ui("CommonUICanvas", ui.transform, new Vector2(1920f, 1080f)).transform;
            canvas.gameObject.AddComponent<Canvas>();
            GameObject bag = Ui("Bag", canvas, new Vector2(100f, 100f));
            bag.AddComponent<Button>();
            bag.AddComponent<Spine.Unity.SkeletonGraphic>();
            GameObject mask = Ui("Bag_Mask", canvas, new Vector2(100f, 750f));
            mask.AddComponent<Image>();
            mask.AddComponent<Mask>();
            Ui("Bag_Content", mask.transform, new Vector2(100f, 100f)).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -750f);
            Ui("Back", canvas, new Vector2(100f, 100f)).AddComponent<Button>();
            // The item template: a button with an Image child. Items added with AddItemButton then
            // show up in Bag_Content under their item name.
            GameObject button = Ui("ItemButton", null, new Vector2(100f, 100f));
            Ui("Image", button.transform, new Vector2(100f, 100f)).AddComponent<Image>();
            UIManager manager = ui.AddComponent<UIManager>();
            manager.m_ItemButtonPrefab = button;
            manager.SoundTarget = new GameObject("BagSound");
            ui.SetActive(true);
            return manager;
        }

        [Fact]
        public void OldBagTakesAnItemOntoItsTargetWithTheGamepad()
        {
            UIManager bag = OldBag();
            // The door's art fills the view; its item target accepts "Key" once its UIItemTargetEvent has fired.
            GameObject door = new GameObject("Door");
            door.transform.position = new Vector3(0f, 0f, -20f);
            door.SetActive(false);
            UIItemTarget target = door.AddComponent<UIItemTarget>();
            target.targetName = "Key";
            target.playMakerFSM = door.AddComponent<PlayMakerFSM>();
            InteractObjectEx thing = door.AddComponent<InteractObjectEx>();
            UIItemTargetEvent activate = door.AddComponent<UIItemTargetEvent>();
            activate.isActive = true;
            door.SetActive(true);
            // The 100 by 100 DoorArt box lies between the door at z -20 and the item at z 5, and
            // routes hits through InteractObjProxy to the door's InteractObjectEx.
            PlayScene.Box("DoorArt", new Vector3(0f, 0f, 10f), new Vector3(100f, 100f, 1f), "Untagged", false).AddComponent<InteractObjProxy>().interactObject = thing;
            Host.Step();
            // The event is sent only after a step, once the door's components have started.
            activate.SendEvent();

            Texture2D tex = new Texture2D(64, 64);
            // Log captures everything printed while the item is added and 1.2 s pass; the item
            // ends at the column's origin, and ui_Button_on plays on BagSound.
            string added = TestScenes.Log(() => { bag.AddItemButton("Key", tex, tex, new Vector3(0f, 0f, 5f)); Host.Run(1.2f); });
            Transform column = bag.transform.Find("CommonUICanvas/Bag_Mask/Bag_Content");
            Assert.Contains("PostEvent ui_Button_on on BagSound", added);
            Assert.Equal(Vector2.zero, column.Find("Key").GetComponent<RectTransform>().anchoredPosition);

            string opened = TestScenes.Log(() => { PlayScene.Press("Backpack"); Host.Run(1f); });
            Assert.Contains("PostEvent ui_Openbag on BagSound", opened);
            Assert.True(bag.isOpened);
            // An open bag also puts the input manager into UI operate mode.
            Assert.True(TInputManager.instance.uiOperateMode);

            // The first Interact selects the item and the second gives it to the target: its FSM
            // enters ItemToTarget and the item leaves the column.
            PlayScene.Press("Interact");
            Host.Run(0.3f);
            PlayScene.Press("Interact");
            Assert.Equal(TOSFsmEvent.ItemToTarget, target.playMakerFSM.ActiveStateName);
            Assert.Null(column.Find("Key"));

            // After ShowBack with the target's FSM, Back returns that FSM to TOS START and plays
            // ui_Cancel; clicking the Bag switch then closes the bag and leaves UI operate mode.
            bag.ShowBack(target.playMakerFSM);
            string back = TestScenes.Log(() => Host.Click(GameObject.Find("SystemManager/UIManager/CommonUICanvas/Back")));
            Assert.Equal("TOS START", target.playMakerFSM.ActiveStateName);
            Assert.Contains("PostEvent ui_Cancel on BagSound", back);
            Host.Click(GameObject.Find("SystemManager/UIManager/CommonUICanvas/Bag"));
            Host.Run(0.5f);
            Assert.False(bag.isOpened);
            Assert.False(TInputManager.instance.uiOperateMode);
        }

        // A mouse press on an item of the opened older bag selects it (SystemManager reads the touches once a frame).
        [Fact]
        public void MousePressOnAnOldBagItemSelectsIt()
        {
            UIManager bag = OldBag();
            bag.AddItemButton("Key", new Texture2D(64, 64) { name = "Key" }, new Texture2D(64, 64) { name = "KeySelected" }, new Vector3(0f, 0f, 5f));
            Host.Run(1.2f);
            Host.Click(GameObject.Find("SystemManager/UIManager/CommonUICanvas/Bag"));
            Host.Run(1f);
            Transform key = bag.transform.Find("CommonUICanvas/Bag_Mask/Bag_Content/Key");
            // The key's screen point comes from its world position with a null camera, which fits
            // the default screen-space overlay canvas.
            Host.SetMousePosition(RectTransformUtility.WorldToScreenPoint(null, key.position));
            Host.SetMouseButton(0, true);
            // Holding the left button for 0.1 s gives SystemManager frames in which to read the
            // press; the selected texture, named KeySelected, becomes the Image sprite.
            Host.Run(0.1f);
            Assert.Equal("KeySelected", key.Find("Image").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void MouseBecomesOneFakeTouchThroughItsPhases()
        {
            // One mouse over four frames: press at (100,200), drag to (130,200), hold still,
            // release at (130,210). Each frame yields a single touch with phase Began, Moved,
            // Stationary, then Ended. deltaPosition is the move since the previous frame: (0,0),
            // (30,0), (0,0), (0,10).
            Vector2[] at = { new Vector2(100f, 200f), new Vector2(130f, 200f), new Vector2(130f, 200f), new Vector2(130f, 210f) };
            bool[] held = { true, true, true, false };
            TouchPhase[] phases = { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary, TouchPhase.Ended };
            for (int i = 0; i < at.Length; i++)
            {
                Host.SetMousePosition(at[i]);
                Host.SetMouseButton(0, held[i]);
                Host.Step();
                // ImmediateGetTouches after each step refreshes that frame's touches before they
                // are read.
                CrossPlatformInput.ImmediateGetTouches();
                Touch touch = CrossPlatformInput.GetTouches().Single();
                Assert.Equal(phases[i], touch.phase);
                Assert.Equal(at[i], touch.position);
                Assert.Equal(i == 0 ? Vector2.zero : at[i] - at[i - 1], touch.deltaPosition);
            }
            // One frame after the release there is no touch left, while GetLastTouches still holds
            // the Ended one.
            Host.Step();
            CrossPlatformInput.ImmediateGetTouches();
            Assert.Equal(0, CrossPlatformInput.touchCount);
            Assert.Equal(TouchPhase.Ended, CrossPlatformInput.GetLastTouches().Single().phase);
        }

        [Fact]
        public void OldSaveServiceKeepsOneRecordPerSceneAndJsonHelperRoundTrips()
        {
            DataManager data = new GameObject("DataManager").AddComponent<DataManager>();
            // Attic is set twice but keeps one record, the later one with index 3 and position
            // (-1,0,5); OrderBy keeps the check independent of list order.
            data.SetSceneData(new SceneData { sceneName = "Attic", sceneIndex = 2, position = new Vector3(1f, 2f, 3f) });
            data.SetSceneData(new SceneData { sceneName = "Book", sceneIndex = 4 });
            data.SetSceneData(new SceneData { sceneName = "Attic", sceneIndex = 3, position = new Vector3(-1f, 0f, 5f) });
            Assert.Equal(new[] { "Attic", "Book" }, data.GetSceneDataList().Select(d => d.sceneName).OrderBy(n => n));
            SceneData attic = data.GetDataWithScenename("Attic");
            Assert.Equal(3, attic.sceneIndex);
            Assert.Equal(new Vector3(-1f, 0f, 5f), attic.position);
            Assert.Null(data.GetDataWithScenename("Theater"));

            // The header goes to JSON text and back with its unlocked scene list and current scene
            // intact.
            TDataSerialization<TSceneDataUnlockHeader> json = Singleton<TDataSerialization<TSceneDataUnlockHeader>>.instance;
            TSceneDataUnlockHeader header = new TSceneDataUnlockHeader { version = "1.0", curSceneName = "Attic" };
            header.AddUnlockSceneName("Attic");
            string text = json.ToJson(header);
            TSceneDataUnlockHeader back = json.FromJson(text);
            Assert.Equal(new[] { "Attic" }, back.unlockSceneNames);
            Assert.Equal("Attic", back.curSceneName);
        }

        [Fact]
        public void LaggingCameraLocksThenLeadsTheAgentThenSettlesOnItsDestination()
        {
            // The agent moves at 2 units per second toward (10,0,0); the rig starts at offset
            // (0,5,-10) from it.
            NavMeshAgent girl = new GameObject("Girl").AddComponent<NavMeshAgent>();
            girl.speed = 2f;
            GameObject rig = new GameObject("CameraRig");
            rig.transform.position = new Vector3(0f, 5f, -10f);
            CameraControl control = rig.AddComponent<CameraControl>();
            control.target = girl;
            control.radius = 2f;
            control.outRadiusAccTime = 1f;
            control.steerTargetTime = 0.5f;
            Host.Step();
            girl.SetDestination(new Vector3(10f, 0f, 0f));
            // CameraControl's StateManager is read from the rig after the first step.
            StateManager states = rig.GetComponent<StateManager>();

            Host.Run(0.3f);
            Assert.True(states.IsInState<CameraControlInRadius>());
            // While in its radius the camera follows the agent plus offset, lagging at most one
            // frame's travel, speed × FrameTime.
            Assert.True(Vector3.Distance(girl.transform.position + new Vector3(0f, 5f, -10f), rig.transform.position) <= girl.speed * Host.FrameTime + 1e-4f);
            Host.Run(1.2f);
            Assert.True(states.IsInState<CameraControlAccToRadius>());
            // After 1.5 s in total it has switched to CameraControlAccToRadius and is more than 1
            // unit off the offset point.
            Assert.True(Vector3.Distance(rig.transform.position, girl.transform.position + new Vector3(0f, 5f, -10f)) > 1f);
            // 4 s more gives the agent, at 2 units per second, time for its 10 units; the camera
            // settles at (10,5,-10) within 1e-3.
            Host.Run(4f);
            Assert.True(states.IsInState<CameraControlReachDes>());
            Assert.True(Vector3.Distance(new Vector3(10f, 5f, -10f), rig.transform.position) < 1e-3f);
        }
    }
}
