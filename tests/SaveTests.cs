using System;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Common.PlayMaker;
using Assets.Scripts.TOSCommon;
using Example;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Checkpoint save and Continue: the Attic saved at a puzzle's save point, then restored by a new run's "Continue".
    [Collection("Engine")]
    public class SaveTests
    {
        /// <summary>
        /// Each test starts from a fresh engine. Streaming assets are placed under the persistent
        /// data folder so that a test can write a shipped save-point record where the game reads
        /// it.
        /// </summary>
        public SaveTests()
        {
            TestScenes.Fresh();
            Host.StreamingAssetsPath = Path.Combine(Host.PersistentDataPath, "StreamingAssets");
        }

        // The Attic as its scene file holds it: the scene-data table first (all of a scene exists when the BootObj wakes), the common
        // objects, a lamp, a door with its FSM, two linked puzzles and their manager, the girl; the table names the saved objects.
        static GameObject s_Lamp, s_Door;
        static PuzzleCommon s_First, s_Second;
        static PlayerMoveCommonController s_Girl;

        static void RegisterAttic()
        {
            Host.RegisterScene("Attic", () =>
            {
                TSceneData data = new GameObject("SceneData").AddComponent<TSceneData>();
                StartScenes.BuildCommon();
                s_Lamp = new GameObject("Lamp");
                s_Door = new GameObject("Door");
                PlayMakerFSM fsm = s_Door.AddComponent<PlayMakerFSM>();
                fsm.FsmName = "DoorFSM";
                FsmVariables vars = fsm.FsmVariables;
                vars.FloatVariables = new[] { new FsmFloat("angle") { Value = 0f } };
                vars.IntVariables = new[] { new FsmInt("tries") { Value = 0 } };
                vars.StringVariables = new[] { new FsmString("note") { Value = "" } };
                vars.GameObjectVariables = new[] { new FsmGameObject("light") };
                // The door starts "Closed", so reading "Opened" after a Continue shows that the
                // state came from the save and not from the scene file.
                fsm.SetState("Closed");
                s_First = Puzzle("Puzzle1");
                s_Second = Puzzle("Puzzle2");
                PuzzlesManager manager = new GameObject("PuzzlesManager").AddComponent<PuzzlesManager>();
                // Only the first puzzle starts with the level. The second one waits on the link
                // until the first is complete.
                manager.startPuzzles = new[] { s_First };
                manager.puzzleLinks = new[] { new PuzzleLink { curPuzzle = s_Second, reqPuzzles = new[] { s_First } } };
                s_Girl = PlayScene.Girl<PlayerMoveCommonController>(Vector3.zero);
                // The order of this list matters: the lamp comes first, and the save's
                // gameObjectUnitList[0] is read back as the lamp.
                data.sceneGameObjects = new[] { s_Lamp, s_Door, s_First.gameObject, s_Second.gameObject };
                data.character = s_Girl.gameObject;
                data.mainCamera = Camera.main.gameObject;
            });
        }

        static PuzzleCommon Puzzle(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<PlayMakerFSM>().FsmName = name;
            PuzzleCommon puzzle = go.AddComponent<PuzzleCommon>();
            puzzle.initStateName = "Solve";
            return puzzle;
        }

        static TSceneDataManager Data { get { return TPrefabSingleton<TSceneDataManager>.instance; } }
        static string SaveFile(string name) { return Path.Combine(Host.PersistentDataPath, name + ".dat"); }

        // From the title, as the menu does it: "New game" / "Continue" send a LoadSceneEvent; the fade and TLoading bring the level.
        static void LoadFromTitle(string sceneName)
        {
            RegisterAttic();
            TestScenes.Start();
            // "Continue" is not a scene name. It asks for whatever scene and save point the save
            // header holds.
            TEventManager.instance.SendEvent(new LoadSceneEvent { sceneName = sceneName });
            // Ten seconds of game time let the fade and the level load finish before anything is
            // checked.
            Host.Run(10f);
        }

        // Plays the Attic from a new game, changes what a save keeps, then saves at "P1" (puzzle completed or TSaveSceneData).
        static void PlayAndSave(bool byAction)
        {
            LoadFromTitle("Attic");
            Assert.Equal("Attic", SceneManager.GetActiveScene().name);
            Assert.True(s_First.CheckStartedState());
            // Every change below moves a value away from what the scene builder set (active lamp,
            // door at the origin, FSM variables 0, "" and null). A restore therefore has to bring
            // each value back from the save.
            s_Lamp.SetActive(false);
            s_Door.transform.position = new Vector3(1f, 2f, 3f);
            s_Door.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            PlayMakerFSM fsm = s_Door.GetComponent<PlayMakerFSM>();
            fsm.SetState("Opened");
            fsm.FsmVariables.FloatVariables[0].Value = 75f;
            fsm.FsmVariables.IntVariables[0].Value = 3;
            fsm.FsmVariables.StringVariables[0].Value = "ajar";
            // The GameObject variable points to a saved object, so restoring it means resolving a
            // reference and not just copying a value.
            fsm.FsmVariables.GameObjectVariables[0].Value = s_Lamp;
            s_Girl.transform.position = new Vector3(4f, 0f, -2f);
            Camera.main.transform.position = new Vector3(0f, 5f, -7f);
            foreach (string item in new[] { "Key", "Candle" })
            {
                // With isSync false the item is added by the action alone. The 2.5 s after each
                // item let the bag settle, and "Key" must be added before "Candle" because the
                // order is asserted.
                TAddItemToBag add = new TAddItemToBag { gameObject = new FsmOwnerDefault(), itemName = item, textureName = "Item" + item, isSync = false };
                add.Fsm = fsm.Fsm;
                add.OnEnter();
                Host.Run(2.5f);
            }
            if (byAction)
            {
                TSaveSceneData save = new TSaveSceneData { savePointName = "P1" };
                save.Fsm = fsm.Fsm;
                save.OnEnter();
                // The action finishes as soon as it is entered. It does not wait for the file to
                // be written.
                Assert.True(save.Finished);
            }
            else
            {
                s_First.CompletePuzzle("P1");
            }
            // The saving indicator is already shown at the point the save is triggered.
            Assert.True(TUIManager.instance.canvas.transform.Find("UISaving").GetComponent<Image>().enabled);
            // The write is awaited on the wall clock, for at most 5000 ms. The file existing is
            // not enough on its own, so the service must also have left its write process before
            // the file is read.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(SaveFile("savedata02")) && !TSceneDataSerializationService.instance.inWriteProcess, 5000));
            Host.Run(1.5f);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SavePointWritesHeaderAndSceneData(bool byAction)
        {
            PlayAndSave(byAction);

            TSceneDataUnlockHeader header = Data.LoadUnlockHeaderData(TSceneDataManager.unlockHeaderName);
            Assert.Equal(("Attic", "P1"), (header.curSceneName, header.curKeyName));
            Assert.Equal(new[] { "Attic" }, header.unlockSceneNames);
            Assert.Equal("Attic", Data.LastUnlockSceneName());
            TSceneDataEntity saved = Data.Open();
            // A fresh save carries the version the game currently reports. The version test below
            // relies on this.
            Assert.Equal(TUIManager.instance.gameScenes.GetSaveDataVersion(), saved.version);
            Assert.False(saved.puzzleUnit.gameObjectUnitList[0].isActive);
            Assert.Equal(new[] { "Key", "Candle" }, saved.puzzleUnit.bagManUnit.bagItemList.Select(i => i.itemName));
            Assert.DoesNotContain("Attic", File.ReadAllText(SaveFile("savedata01")));   // DES-encrypted on disk
            Assert.Equal(!byAction, s_Second.CheckStartedState());                     // the linked puzzle starts once the save is done
        }

        // A new run on the same save folder: "Continue" loads the Attic at P1 and restores it instead of starting the first puzzles.
        [Fact]
        public void ContinueRestoresTheSavePoint()
        {
            PlayAndSave(false);
            // Fresh replaces the persistent data folder, so the old folder is put back to keep the
            // save for the new run.
            string folder = Host.PersistentDataPath;
            TestScenes.Fresh();
            Host.PersistentDataPath = folder;

            LoadFromTitle("Continue");

            Assert.Equal(("Attic", "P1"), (SceneManager.GetActiveScene().name, TUIManager.instance.savePointName));
            // After a Continue, the restore takes the place of starting the level's first puzzles.
            Assert.False(s_First.CheckStartedState());
            Assert.False(s_Lamp.activeSelf);
            Assert.Equal(new Vector3(1f, 2f, 3f), s_Door.transform.position);
            // The angle goes through a quaternion and back, so it is compared to 3 decimal places.
            Assert.Equal(90f, s_Door.transform.rotation.eulerAngles.y, 3);
            PlayMakerFSM fsm = s_Door.GetComponent<PlayMakerFSM>();
            Assert.Equal("Opened", fsm.ActiveStateName);
            FsmVariables vars = fsm.FsmVariables;
            // s_Lamp now holds the lamp built by the new load. The saved GameObject reference must
            // therefore map onto the new object.
            Assert.Equal((75f, 3, "ajar", s_Lamp), (vars.FloatVariables[0].Value, vars.IntVariables[0].Value, vars.StringVariables[0].Value, vars.GameObjectVariables[0].Value));
            Assert.Equal(new Vector3(4f, 0f, -2f), s_Girl.transform.position);
            Assert.Equal(new Vector3(0f, 5f, -7f), Camera.main.transform.position);
            TUIBagManager bag = TUIManager.instance.uibagManager;
            // The bag's order is the order of bagContent's children.
            Assert.Equal(new[] { "Key", "Candle" }, Enumerable.Range(0, bag.ItemCount()).Select(i => bag.bagContent.transform.GetChild(i).name));
            // The load counter is back to zero once the Continue has finished.
            Assert.Equal(0u, Data.inLoadProcess);
            Assert.Equal("Attic", Data.LastUnlockSceneName());
        }

        // A save of another version: the save is deleted and the shipped record of its save point ("<scene>_<key>", streaming assets,
        // compressed) is restored and saved again; with no shipped record the level starts from its first puzzles.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ContinueWithASaveOfAnotherVersion(bool shipped)
        {
            PlayAndSave(false);
            TSceneDataSerializationService service = TSceneDataSerializationService.instance;
            TSceneDataEntity entity = service.ReadSceneData("savedata02", true, true, false);
            string version = entity.version;
            if (shipped)
            {
                // The shipped record is copied from the save before its version is changed, so
                // restoring it puts the current version back on disk.
                service.WriteSceneData("Attic_P1", entity, true, true, true, true);
            }
            // This version string differs from the current one, which makes the save read as
            // belonging to another version.
            entity.version = "0.9.00000";
            service.WriteSceneData("savedata02", entity, true, true, false);
            string folder = Host.PersistentDataPath;
            TestScenes.Fresh();
            Host.PersistentDataPath = folder;
            // Fresh reset the streaming assets path as well, so it is pointed back to where the
            // shipped record was written.
            Host.StreamingAssetsPath = Path.Combine(folder, "StreamingAssets");

            LoadFromTitle("Continue");

            Assert.Equal("Attic", SceneManager.GetActiveScene().name);
            Assert.Equal(!shipped, s_First.CheckStartedState());
            Assert.Equal(shipped ? new Vector3(1f, 2f, 3f) : Vector3.zero, s_Door.transform.position);
            // With a shipped record, the save is written again under the current version. Without
            // one, no save is left to open.
            Assert.Equal(shipped ? version : null, Data.Open()?.version);
        }

        // "Continue" with no save: the title stays, no scene named "Continue" is asked for.
        [Fact]
        public void ContinueWithoutSaveStaysOnTheTitle()
        {
            LoadFromTitle("Continue");

            Assert.Equal("MainEntrance", SceneManager.GetActiveScene().name);
            // The title keeps its scene, and "Continue" is never passed on as a level name.
            Assert.NotEqual("Continue", TUIManager.instance.nextSceneName);
            Assert.Null(Data.LastUnlockSceneName());
        }

        // The header's SHA-256 is checked when reading with isCrypt: missing file and tampered file read as no save.
        [Fact]
        public void HashCheckRefusesTamperedFile()
        {
            TSceneDataSerializationService service = TSceneDataSerializationService.instance;
            // No file has been written yet, so the read returns null.
            Assert.Null(service.ReadUnlockHeadData("header", "1", false, true));
            TSceneDataUnlockHeader header = new TSceneDataUnlockHeader { version = "1", curSceneName = "Attic", curKeyName = "P1" };
            header.AddUnlockSceneName("Attic");
            Assert.True(service.WriteUnlockHeadData("header", header, false, true));
            Assert.Equal("P1", service.ReadUnlockHeadData("header", "1", false, true).curKeyName);

            // Only the key value changes, so the file still reads as a valid header. Just its hash
            // no longer matches.
            File.WriteAllText(SaveFile("header"), File.ReadAllText(SaveFile("header")).Replace("\"P1\"", "\"P9\""));

            // Without the hash check the altered header is still returned. With the check, the
            // same file reads as no save.
            Assert.NotNull(service.ReadUnlockHeadData("header", "1", false, false));
            Assert.Null(service.ReadUnlockHeadData("header", "1", false, true));
        }
    }
}
