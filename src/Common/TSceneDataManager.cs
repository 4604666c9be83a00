/*
 * Saves and restores the running scene's puzzle state through TSceneDataSerializationService.
 * Alongside the state it keeps an unlock header (current scene, current key, unlocked scene list,
 * header version), a main save record, and per-point records named scene plus underscore plus key.
 * Loads first claim the service's shared inWriteProcess flag. They then read the header or a
 * record, compare versions, and push the stored units back into the objects listed on the scene's
 * TSceneData, rebuilding the recorded nav mesh. Save captures the same units on the calling thread
 * and hands them to a new thread that writes once the flag is free. init must run first so
 * m_SceneData and the active scene name are set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

using Assets.Scripts.Common;
using Assets.Scripts.Common.Components;
using Assets.Scripts.Game.Common.GameLogic;

using HutongGames.PlayMaker;
using DG.Tweening;
using UnityEngine.UI;
using System;



namespace Assets.Scripts.Common
{
    /// <summary>
    /// Prefab-based singleton; its inspector flags and key charts, plus the state set in init,
    /// decide which records are read and written and how.
    /// </summary>
    public class TSceneDataManager : TPrefabSingleton<TSceneDataManager>
    {
        /// <summary>
        /// Version written into the unlock header; any header read with another string is rewritten
        /// with this one, e.g. a stored "1.2.0" header becomes "1.3.1" on the next read that checks
        /// it.
        /// </summary>
        public static string headerDataVersion = "1.3.1";
        /// <summary>
        /// Fixed storage names for the unlock header and the main save record; save-point records
        /// are named from scene and key instead.
        /// </summary>
        public static string unlockHeaderName = "savedata01";
        public static string saveSceneDataName = "savedata02";
        /// <summary>
        /// Scene component found in init; its object, camera, character and nav mesh lists are
        /// walked by index when saving and loading.
        /// </summary>
        private TSceneData m_SceneData = null;
        /// <summary>
        /// Scene used when callers pass no scene name; taken from the UI manager's pending next
        /// scene, else the active Unity scene.
        /// </summary>
        private string m_ActiveSceneName = null;
        public bool debugMode = false;
        public bool enableAutoSave = true;
        /// <summary>
        /// Passed as the compression flag for the main save record; save-point reads in this class
        /// always ask for compression.
        /// </summary>
        public bool compressMode = false;
        /// <summary>
        /// Both crypt flags are overwritten with true by init, whatever the inspector held.
        /// </summary>
        public bool isCrypt = false;
        public bool isEncrypt = false;

        /// <summary>
        /// Per-scene tables that GetSavePointName uses to turn a stored key into the save-point key
        /// to load.
        /// </summary>
        public TSceneKeyNameChart[] sceneKeyCharts = new TSceneKeyNameChart[8];

        /// <summary>
        /// Bit flags: bit 0 (0x1) is set when a load starts and cleared once camera blends are
        /// restored; Save refuses to run while the value is nonzero.
        /// </summary>
        public uint inLoadProcess { get; set; }
        /// <summary>
        /// Nav mesh object assigned from outside; SaveData stores its position in the scene's
        /// navMeshObjects list so Load can rebuild it.
        /// </summary>
        public GameObject navMeshGameObject { get; set; }

        public TSceneData sceneData { get { return m_SceneData; } }
        /// <summary>
        /// Static lock that makes the check-and-set of the service's inWriteProcess flag atomic
        /// between the main thread and save threads.
        /// </summary>
        private static readonly object s_WriteLock = new object();
        /// <summary>
        /// Tries up to 100 times to claim the shared write flag, sleeping 10 ms between tries. It
        /// returns true with the flag already set to true, so the caller owns it and must clear it.
        /// It returns false if the flag stayed busy for about a second.
        /// </summary>
        private bool WaitForWriteComplete()
        {
            int waitT = 0;
            while (waitT < 100)
            {
                waitT++;
                lock (s_WriteLock)
                {
                    if (!TSceneDataSerializationService.instance.inWriteProcess)
                    {
                        TSceneDataSerializationService.instance.inWriteProcess = true;
                        return true;
                    }
                }
                // Sleeping outside the lock lets the thread holding the flag release it meanwhile;
                // the calling thread is blocked for the whole wait.
                Thread.Sleep(10);
            }
            return false;
        }

        //===========================================================
        //public method
        //===========================================================
        public void init()
        {
            // FindObjectOfType returns the first active TSceneData in the loaded scenes, or null
            // if there is none.
            m_SceneData = FindObjectOfType<TSceneData>();

            m_ActiveSceneName = TUIManager.instance.nextSceneName;
            if (string.IsNullOrEmpty(m_ActiveSceneName))
            {
                m_ActiveSceneName = SceneManager.GetActiveScene().name;
            }
            inLoadProcess = 0;
            navMeshGameObject = null;            
            // Unregistering first keeps a repeated init from adding LoadScene twice, which would
            // start two load coroutines per event.
            TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_LoadScene, LoadScene);
            TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_LoadScene, LoadScene);

            // Encryption is turned off only when debugMode is true, and debugMode was just set to
            // false, so both flags end up true.
            debugMode = false;
            isCrypt = true;
            isEncrypt = true;
            if (debugMode)
            {
                isEncrypt = false;
            }
        }

        /// <summary>
        /// Drops scene references so the next init picks up fresh ones; the load event listener
        /// stays registered.
        /// </summary>
        public void destroy()
        {
            m_SceneData = null;
            navMeshGameObject = null;
        }

        /// <summary>
        /// Matches the scene name case-insensitively against sceneKeyCharts and maps the key
        /// through that chart's converters, with key names compared case-sensitively. Example: with
        /// a chart for "forest" mapping "p3" to "p2", ("Forest", "p3") gives "p2" and ("Forest",
        /// "p5") gives "p5". It returns null for an empty key or a scene with no chart.
        /// </summary>
        public string GetSavePointName(string sceneName, string keyName)
        {
            int i, j;
            string process_sceneName = sceneName.ToLower();
            for (i = 0; i < sceneKeyCharts.Length; i++)
            {
                if (process_sceneName != sceneKeyCharts[i].sceneName.ToLower())
                {
                    continue;
                }
                // An empty key on a charted scene yields null, which Load treats as having no save
                // point to fall back to.
                if (string.IsNullOrEmpty(keyName))
                {
                    return null;
                }
                for (j = 0; j < sceneKeyCharts[i].keyNameConverters.Length; j++)
                {
                    if (sceneKeyCharts[i].keyNameConverters[j].orgKeyName == keyName)
                    {
                        return sceneKeyCharts[i].keyNameConverters[j].convKeyName;
                    }
                }
                // The scene matched but no converter did, so the key is used as it is.
                return keyName;
            }
            return null;
        }

        /// <summary>
        /// With waitForWriting it first waits for the write flag and returns false on timeout. It
        /// then releases the flag it just claimed, so the delete itself runs without holding it.
        /// </summary>
        public bool DeleteSaveData(string saveName, bool waitForWriting = false)
        {
            if (waitForWriting)
            {
                if (!WaitForWriteComplete())
                {
                    return false;
                }
                TSceneDataSerializationService.instance.inWriteProcess = false;
            }
            return TSceneDataSerializationService.instance.DeleteSceneData(saveName, isEncrypt, (compressMode), debugMode);
        }

        /// <summary>
        /// Option data is read and written directly through the service, without claiming the
        /// shared write flag.
        /// </summary>
        public GameOptionSetData LoadGameOptionSetData(string gameOptionName, string version)
        {
            return TSceneDataSerializationService.instance.ReadGameOptionSetData(gameOptionName, version, isEncrypt, isCrypt);
        }

        public bool SaveGameOptionSetData(GameOptionSetData gameOptionData, string gameOptionName)
        {
            return TSceneDataSerializationService.instance.WriteGameOptionSetData(gameOptionName, gameOptionData, isEncrypt, isCrypt);
        }

        /// <summary>
        /// Claims the write flag, reads the header, and migrates its version if needed, then
        /// releases the flag. It returns null when the flag stays busy or no header exists.
        /// </summary>
        public TSceneDataUnlockHeader LoadUnlockHeaderData(string unlockHeaderName)
        {
            if (!WaitForWriteComplete())
            {
                Debug.LogError("[LoadUnlockHeaderData][Always in write process]Load Failed");
                return null;
            }
            TSceneDataSerializationService.instance.inWriteProcess = true;
            TSceneDataUnlockHeader unlockHeaderData = TSceneDataSerializationService.instance.ReadUnlockHeadData(unlockHeaderName, headerDataVersion, isEncrypt, isCrypt);
            if (unlockHeaderData != null)
            {
                // An older header is stamped with the current version and written back at once,
                // and the returned object carries the new version.
                if (unlockHeaderData.version != headerDataVersion)
                {
                    unlockHeaderData.version = headerDataVersion;
                    TSceneDataSerializationService.instance.WriteUnlockHeadData(unlockHeaderName, unlockHeaderData, isEncrypt, isCrypt);
                }
            }
            // Released whether or not a header was found, so a missing header does not block later
            // writes.
            TSceneDataSerializationService.instance.inWriteProcess = false;
            return unlockHeaderData;
        }

        public bool SaveUnlockHeaderData(TSceneDataUnlockHeader unlockHeaderData, string unlockHeaderName)
        {
            return TSceneDataSerializationService.instance.WriteUnlockHeadData(unlockHeaderName, unlockHeaderData, isEncrypt, isCrypt);
        }

        /// <summary>
        /// Reads a record under the write flag using the instance's crypt and compression settings;
        /// devMode is passed through to the service. It returns null on a timeout.
        /// </summary>
        public TSceneDataEntity LoadSceneDataEntity(string sceneDataName, bool devMode)
        {
            if (!WaitForWriteComplete())
            {
                Debug.LogError("[LoadSceneDataEntity][Always in write process]Load Failed");
                return null;
            }
            TSceneDataSerializationService.instance.inWriteProcess = true;
            TSceneDataEntity sceneDataEntity = TSceneDataSerializationService.instance.ReadSceneData(sceneDataName, isEncrypt, isCrypt, (compressMode), devMode);
            TSceneDataSerializationService.instance.inWriteProcess = false;
            return sceneDataEntity;
        }

        /// <summary>
        /// Coroutine behind the load-scene event; it waits a frame at a time while a load is active
        /// and the service is writing, then starts the scene load.
        /// </summary>
        IEnumerator StartLoadScene(string sceneName)
        {
            while (inLoadProcess != 0x0 && TSceneDataSerializationService.instance.inWriteProcess)
            {
                yield return null;
            }
            // "Continue" is not a real scene name; it means resume from the position stored in the
            // unlock header.
            if (sceneName == "Continue")
            {
                TSceneDataSerializationService.instance.inWriteProcess = true;
                TSceneDataUnlockHeader headerData = TSceneDataSerializationService.instance.ReadUnlockHeadData(TSceneDataManager.unlockHeaderName, TSceneDataManager.headerDataVersion, isEncrypt, isCrypt);
                var saveDataExists = true;
                if (headerData == null)
                {
                    saveDataExists = false;
                    Debug.LogError("[SaveDataNotExist]" + TSceneDataManager.unlockHeaderName);
                }
                else
                {
                    if (headerData.version != TSceneDataManager.headerDataVersion)
                    {
                        headerData.version = TSceneDataManager.headerDataVersion;
                        TSceneDataSerializationService.instance.WriteUnlockHeadData(TSceneDataManager.unlockHeaderName, headerData, isEncrypt, isCrypt);
                    }
                }
                TSceneDataSerializationService.instance.inWriteProcess = false;
                if (saveDataExists)
                {
                    // Resumes at the scene and key of the last save; 3.0f is passed to the load
                    // manager as given.
                    TUIManager.instance.loadManager.LoadNextScene(headerData.curSceneName, 3.0f, headerData.curKeyName);
                }
            }
            else
            {
                // Any other name is loaded directly, with no save data applied.
                TUIManager.instance.loadManager.LoadNextScene(sceneName);
            }
        }
        /// <summary>
        /// Event handler registered in init; events that are not LoadSceneEvent are ignored, and
        /// the load runs as a coroutine so waiting does not stall a frame.
        /// </summary>
        private void LoadScene(TGameObjEvent eventData)
        {
            LoadSceneEvent newEvent = eventData as LoadSceneEvent;
            if (newEvent != null)
            {
                StartCoroutine(StartLoadScene(newEvent.sceneName));
            }
        }


        /// <summary>
        /// Returns the final entry of the header's unlocked scene list, migrating the header
        /// version on the way. It returns null on a write-flag timeout or when no header exists.
        /// </summary>
        public string LastUnlockSceneName()
        {
            if (!WaitForWriteComplete())
            {
                return null;
            }
            TSceneDataSerializationService.instance.inWriteProcess = true;
            bool headerFinded = false;
            TSceneDataUnlockHeader headerData = null;
            headerData = TSceneDataSerializationService.instance.ReadUnlockHeadData(TSceneDataManager.unlockHeaderName, TSceneDataManager.headerDataVersion, isEncrypt, isCrypt);
            if (headerData != null)
            {
                if (headerData.version != TSceneDataManager.headerDataVersion)
                {
                    headerData.version = TSceneDataManager.headerDataVersion;
                    TSceneDataSerializationService.instance.WriteUnlockHeadData(TSceneDataManager.unlockHeaderName, headerData, isEncrypt, isCrypt);
                }
                headerFinded = true;
            }
            TSceneDataSerializationService.instance.inWriteProcess = false;
            if (headerFinded)
            {
                return headerData.unlockSceneNames[headerData.unlockSceneNames.Count - 1];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the main save record with debugMode as the dev flag, through the same flag
        /// handling as LoadSceneDataEntity.
        /// </summary>
        public TSceneDataEntity Open(string sceneName = null)
        {
            return LoadSceneDataEntity(TSceneDataManager.saveSceneDataName, debugMode);
        }

        /// <summary>
        /// Returns 1 when the active scene is the header's current scene, and 2 when it is only in
        /// the unlocked list. It returns 0 when there is no header, the version differs, or the
        /// scene is in neither.
        /// </summary>
        public int CheckCurrentSceneStatus()
        {            
            TSceneDataUnlockHeader headerData = LoadUnlockHeaderData(unlockHeaderName);
            if(headerData==null || headerData.version != TSceneDataManager.headerDataVersion)
            {
                return 0;
            }
            if (m_ActiveSceneName == headerData.curSceneName)
            {
                return 1;
            }
            foreach (string sceneName in headerData.unlockSceneNames)
            {
                if (sceneName == m_ActiveSceneName)
                {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Switches every driven camera's default and custom blend styles to the given style,
        /// typically Cut so a restored camera snaps instead of blending. It records the previous
        /// styles per camera so RestoreCinemachinBlendStyles can put them back. With no cameras it
        /// returns an empty array.
        /// </summary>
        private CinemachineSetting[] SetCinemachineBlendStyles(Cinemachine.CinemachineBlendDefinition.Style style)
        {
            int i, j;
            CinemachineSetting[] cinemachineSets = new CinemachineSetting[0];
            if (sceneData.drivenCameras.Length > 0)
            {
                cinemachineSets = new CinemachineSetting[sceneData.drivenCameras.Length];
                for (i = 0; i < sceneData.drivenCameras.Length; i++)
                {
                    cinemachineSets[i].drivenCamera = sceneData.drivenCameras[i];
                    if (sceneData.drivenCameras[i] == null)
                    {
                        continue;
                    }
                    cinemachineSets[i].defaultStyle = sceneData.drivenCameras[i].m_DefaultBlend.m_Style;
                    sceneData.drivenCameras[i].m_DefaultBlend.m_Style = style;
                    // Cameras without custom blends leave customStyles null, and the restore step
                    // skips them.
                    if (sceneData.drivenCameras[i].m_CustomBlends == null || sceneData.drivenCameras[i].m_CustomBlends.m_CustomBlends == null || sceneData.drivenCameras[i].m_CustomBlends.m_CustomBlends.Length <= 0)
                    {
                        continue;
                    }
                    cinemachineSets[i].customStyles = new Cinemachine.CinemachineBlendDefinition.Style[sceneData.drivenCameras[i].m_CustomBlends.m_CustomBlends.Length];
                    for (j = 0; j < sceneData.drivenCameras[i].m_CustomBlends.m_CustomBlends.Length; j++)
                    {
                        cinemachineSets[i].customStyles[j] = sceneData.drivenCameras[i].m_CustomBlends.m_CustomBlends[j].m_Blend.m_Style;
                        sceneData.drivenCameras[i].m_CustomBlends.m_CustomBlends[j].m_Blend.m_Style = style;
                    }
                }
            }
            return cinemachineSets;
        }

        /// <summary>
        /// Waits delayFrame frames so the restored camera settles under the temporary style, then
        /// writes back the recorded styles for each non-null camera. It finishes by clearing load
        /// bit 0, which lets Save run again.
        /// </summary>
        IEnumerator RestoreCinemachinBlendStyles(int delayFrame, CinemachineSetting[] cinemachineSets)
        {
            while (delayFrame > 0)
            {
                delayFrame--;
                yield return null;
            }
            for (int i = 0; i < cinemachineSets.Length; i++)
            {
                if (cinemachineSets[i].drivenCamera != null)
                {
                    cinemachineSets[i].drivenCamera.m_DefaultBlend.m_Style = cinemachineSets[i].defaultStyle;
                    if (cinemachineSets[i].customStyles != null)
                    {
                        for (int j = 0; j < cinemachineSets[i].customStyles.Length; j++)
                        {
                            cinemachineSets[i].drivenCamera.m_CustomBlends.m_CustomBlends[j].m_Blend.m_Style = cinemachineSets[i].customStyles[j];
                        }
                    }
                }
            }
            // The mask clears only bit 0 and keeps any other bits, e.g. 0x3 becomes 0x2.
            inLoadProcess &= 0xFFFFFFFE;
        }

        /// <summary>
        /// Restores the scene from a save-point record instead of the main save. It returns true
        /// only when a record with the current save-data version was found and applied. While it
        /// runs, load bit 0 is set and camera blends are forced to Cut.
        /// </summary>
        public bool LoadCompressSavePoint(string key, string sceneName = null)
        {
            if (!WaitForWriteComplete())
            {
                return false;
            }
            TSceneDataSerializationService.instance.inWriteProcess = true;
            inLoadProcess |= 0x1;
            if (sceneName == null)
            {
                sceneName = m_ActiveSceneName;
            }
            CinemachineSetting[] cinemachineSets = SetCinemachineBlendStyles(Cinemachine.CinemachineBlendDefinition.Style.Cut);
            bool reboundStyleUse = false;
            string appVersion = TUIManager.instance.gameScenes.GetSaveDataVersion();
            TSceneDataEntity sceneDataEntity = null;
            // Example: scene "Stage1" with key "A" reads the record "Stage1_A".
            string loadName = sceneName + "_" + key;
            // All four flags are fixed to true here, including compression and the dev flag,
            // regardless of the instance settings.
            sceneDataEntity = TSceneDataSerializationService.instance.ReadSceneData(loadName, true, true, true, true);
            if (sceneDataEntity == null)
            {
            }
            else if (sceneDataEntity.version != appVersion)
            {
                // A record from another save-data version is not applied; it is only logged, and
                // the method returns false.
                Debug.LogError("[LoadCompressSavePoint][VersionMismatch]" + "name: " + loadName + "; appVersion: " + appVersion + "; recordVersion: " + sceneDataEntity.version);
            }
            else
            {
                // The flag is released before restoring, because the restore steps change scene
                // objects rather than files.
                TSceneDataSerializationService.instance.inWriteProcess = false;
                TSceneDataEntity.TSceneDataPuzzleUnit puzzleUnitData = sceneDataEntity.puzzleUnit;
                //environment
                if (puzzleUnitData.environmentUnit != null)
                {
                    puzzleUnitData.environmentUnit.Restore();
                }
                //gameObject
                if (m_SceneData.sceneGameObjects != null && m_SceneData.sceneGameObjects.Length == puzzleUnitData.gameObjectUnitList.Length)
                {
                    for (int i = 0; i < puzzleUnitData.gameObjectUnitList.Length; i++)
                    {
                        if (puzzleUnitData.gameObjectUnitList[i] == null || sceneData.sceneGameObjects[i] == null)
                        {
                            continue;
                        }
                        puzzleUnitData.gameObjectUnitList[i].Restore(sceneData.sceneGameObjects[i]);
                    }
                }
                //navMesh
                int navMeshObjectIndex = puzzleUnitData.navMeshIndex;
                // An index of -1, or one outside the current list, leaves the nav meshes as they
                // are.
                if (navMeshObjectIndex >= 0 && navMeshObjectIndex < m_SceneData.navMeshObjects.Length)
                {
                    var navMesh = m_SceneData.navMeshObjects[navMeshObjectIndex];
                    var surfaces = navMesh.GetComponent<NavMeshSurfacesBuilder>();
                    if (surfaces != null)
                    {
                        // Clearing before building regenerates navigation over the restored object
                        // positions.
                        surfaces.ClearNavigation();
                        surfaces.BuildNavigation();
                    }
                }
                //character
                if (m_SceneData.character)
                {
                    // Character and bag restores run as coroutines and may finish on later frames,
                    // after this method has returned true.
                    StartCoroutine(puzzleUnitData.playerUnit.RestorCoroutine(m_SceneData.character));
                }
                //camera
                if (m_SceneData.mainCamera)
                {
                    puzzleUnitData.mainCamUnit.Restore(m_SceneData.mainCamera);
                }
                //bag man
                StartCoroutine(puzzleUnitData.bagManUnit.RestorCoroutine(TUIManager.instance.uibagManager));
                reboundStyleUse = true;
            }
            // SetCinemachineBlendStyles never returns null, so the blend restore is always
            // scheduled after loadWaitFrameCount frames.
            if (cinemachineSets != null)
            {
                StartCoroutine(RestoreCinemachinBlendStyles(m_SceneData.loadWaitFrameCount, cinemachineSets));
            }
            // When nothing was restored, the whole load value is zeroed at once, so saving is
            // allowed immediately.
            if (!reboundStyleUse)
            {
                TSceneDataSerializationService.instance.inWriteProcess = false;
                inLoadProcess = 0x0;
            }
            return reboundStyleUse;
        }

        /// <summary>
        /// Restores the scene from the main save record, with the header's current save point as a
        /// fallback. It returns true when state was applied. It returns false on a write-flag
        /// timeout, a missing header, or no usable record.
        /// </summary>
        public bool Load(string key, string sceneName = null)
        {
            if (!WaitForWriteComplete())
            {
                return false;
            }
            TManagedHeapUtil.StartGCProfiler("TSceneDataManager.Load");
            TSceneDataSerializationService.instance.inWriteProcess = true;
            inLoadProcess |= 0x1;
            if (sceneName == null)
            {
                sceneName = m_ActiveSceneName;
            }            
            CinemachineSetting[] cinemachineSets = SetCinemachineBlendStyles(Cinemachine.CinemachineBlendDefinition.Style.Cut);
            bool reboundStyleUse = false;
            string appVersion = TUIManager.instance.gameScenes.GetSaveDataVersion();
            TSceneDataEntity sceneDataEntity = null;
            TSceneDataUnlockHeader headerData = null;
            //load headerData
            headerData = TSceneDataSerializationService.instance.ReadUnlockHeadData(unlockHeaderName, headerDataVersion, isEncrypt, isCrypt);
            if (headerData == null)
            {
                //save data not exist
            }
            else
            {
                //check header version
                if (headerData.version != headerDataVersion)
                {
                    headerData.version = headerDataVersion;
                    TSceneDataSerializationService.instance.WriteUnlockHeadData(unlockHeaderName, headerData, isEncrypt, isCrypt);
                }
                //read saveData
                sceneDataEntity = TSceneDataSerializationService.instance.ReadSceneData(saveSceneDataName, isEncrypt, isCrypt, compressMode);
                if (sceneDataEntity == null)
                {
                }
                else if (sceneDataEntity.version != appVersion)
                {
                    //renew save data version
                    TSceneDataSerializationService.instance.DeleteSceneData(saveSceneDataName, isEncrypt, false);

                    string loadName;
                    // Example: header scene "Stage2" with key "k1", converted by the chart to
                    // "k0", reads "Stage2_k0"; an unconverted key is used as it is.
                    string loadPoint = GetSavePointName(headerData.curSceneName, headerData.curKeyName);
                    if (string.IsNullOrEmpty(loadPoint))
                    {
                        //no save record, drop save data
                        sceneDataEntity = null;
                    }
                    else
                    {
                        loadName = headerData.curSceneName + "_" + loadPoint;
                        sceneDataEntity = TSceneDataSerializationService.instance.ReadSceneData(loadName, isEncrypt, isCrypt, true, true);
                        if (sceneDataEntity == null || sceneDataEntity.version != appVersion)
                        {
                            //failed load records, drop save data
                            Debug.LogError("[Load SaveRecord Failed]" + loadName);
                            sceneDataEntity = null;
                        }
                        else
                        {
                            // A valid save-point record is written back as the new main save, so
                            // the next Load finds a current version directly.
                            TSceneDataSerializationService.instance.WriteSceneData(saveSceneDataName, sceneDataEntity, isEncrypt, isCrypt, compressMode);
                        }
                    }
                }
                
            }
            // The flag is released before restoring, since the steps below touch only scene
            // objects.
            TSceneDataSerializationService.instance.inWriteProcess = false;
            if (sceneDataEntity != null)
            {
                // Restore order matches LoadCompressSavePoint: environment, objects, nav mesh,
                // character, camera, then bag.
                TSceneDataEntity.TSceneDataPuzzleUnit puzzleUnitData = sceneDataEntity.puzzleUnit;
                //environment
                if (puzzleUnitData.environmentUnit != null)
                {
                    puzzleUnitData.environmentUnit.Restore();
                }
                //gameObject
                if (m_SceneData.sceneGameObjects != null && m_SceneData.sceneGameObjects.Length == puzzleUnitData.gameObjectUnitList.Length)
                {
                    for (int i = 0; i < puzzleUnitData.gameObjectUnitList.Length; i++)
                    {
                        if (puzzleUnitData.gameObjectUnitList[i] == null || sceneData.sceneGameObjects[i]==null)
                        {
                            continue;
                        }
                        puzzleUnitData.gameObjectUnitList[i].Restore(sceneData.sceneGameObjects[i]);
                    }
                }
                //navMesh
                int navMeshObjectIndex = puzzleUnitData.navMeshIndex;
                if (navMeshObjectIndex >= 0 && navMeshObjectIndex < m_SceneData.navMeshObjects.Length)
                {
                    var navMesh = m_SceneData.navMeshObjects[navMeshObjectIndex];
                    var surfaces = navMesh.GetComponent<NavMeshSurfacesBuilder>();
                    if (surfaces!=null)
                    {
                        surfaces.ClearNavigation();
                        surfaces.BuildNavigation();
                    }
                }
                //character
                if (m_SceneData.character)
                {
                    StartCoroutine(puzzleUnitData.playerUnit.RestorCoroutine(m_SceneData.character));
                }
                //camera
                if (m_SceneData.mainCamera)
                {
                    puzzleUnitData.mainCamUnit.Restore(m_SceneData.mainCamera);
                }
                //bag man
                StartCoroutine(puzzleUnitData.bagManUnit.RestorCoroutine(TUIManager.instance.uibagManager));
                reboundStyleUse = true;
            }
            if (cinemachineSets != null)
            {
                StartCoroutine(RestoreCinemachinBlendStyles(m_SceneData.loadWaitFrameCount, cinemachineSets));
            }
            if (!reboundStyleUse)
            {
                TSceneDataSerializationService.instance.inWriteProcess = false;
                inLoadProcess = 0x0;
            }
            TManagedHeapUtil.StopGCProfiler("TSceneDataManager.Load");
            return reboundStyleUse;
        }

        /// <summary>
        /// Builds a new entity from the live scene, stamped with the app's save-data version, scene
        /// and key. It captures environment, objects, character, camera, bag and nav mesh index,
        /// and only builds the entity without writing it. It must run on the thread that owns the
        /// Unity objects.
        /// </summary>
        private TSceneDataEntity SaveData(string key, string sceneName)
        {
            float curTime = Time.realtimeSinceStartup;
            int i;

            TSceneDataEntity sceneDataEntity = new TSceneDataEntity();
            sceneDataEntity.version = TUIManager.instance.gameScenes.GetSaveDataVersion();
            sceneDataEntity.sceneName = sceneName;
            sceneDataEntity.keyName = key;

            TSceneDataEntity.TSceneDataPuzzleUnit puzzleUnitData = new TSceneDataEntity.TSceneDataPuzzleUnit();
            puzzleUnitData.environmentUnit = new TSceneDataEnvironmentUnit();
            puzzleUnitData.environmentUnit.Extract();
            // Null scene objects leave null slots, keeping later indices aligned with
            // sceneGameObjects so restore can skip them.
            if (m_SceneData.sceneGameObjects.Length > 0)
            {
                puzzleUnitData.gameObjectUnitList = new TSceneDataGameObjectUnit[m_SceneData.sceneGameObjects.Length];
                for (i = 0; i < m_SceneData.sceneGameObjects.Length; i++)
                {
                    if (m_SceneData.sceneGameObjects[i] == null)
                    {
                        continue;
                    }
                    puzzleUnitData.gameObjectUnitList[i] = new TSceneDataGameObjectUnit();
                    puzzleUnitData.gameObjectUnitList[i].Extract(m_SceneData.sceneGameObjects[i]);
                }
            }
            if (m_SceneData.character)
            {
                puzzleUnitData.playerUnit = new TSceneDataCharacterUnit();
                puzzleUnitData.playerUnit.Extract(m_SceneData.character);
            }
            if (m_SceneData.mainCamera)
            {
                puzzleUnitData.mainCamUnit = new TSceneDataMainCameraUnit();
                puzzleUnitData.mainCamUnit.Extract(m_SceneData.mainCamera);
            }
            puzzleUnitData.bagManUnit = new TSceneDataBagManagerUnit();
            puzzleUnitData.bagManUnit.Extract(TUIManager.instance.uibagManager);
            if (navMeshGameObject != null)
            {
                // Stays -1 when navMeshGameObject is not in the scene's list, which restore treats
                // as no rebuild.
                puzzleUnitData.navMeshIndex = -1;
                for (i = 0; i < m_SceneData.navMeshObjects.Length; i++)
                {
                    if (navMeshGameObject == m_SceneData.navMeshObjects[i])
                    {
                        puzzleUnitData.navMeshIndex = i;
                        break;
                    }
                }
            }
            sceneDataEntity.puzzleUnit = puzzleUnitData;            
            // Time taken to capture the state, logged with the object count.
            float deltaTime = Time.realtimeSinceStartup - curTime;
            Debug.Log("[TSceneDataManager.SaveData]"+"dTime: "+deltaTime+"sec; gameObjCount: "+m_SceneData.sceneGameObjects.Length);
            return sceneDataEntity;
        }

        /// <summary>
        /// Marks a scene as unlocked in the header and creates the header if none exists. It
        /// returns false on a write-flag timeout, or the write result otherwise.
        /// </summary>
        public bool SaveStartSceneName(string sceneName = null)
        {
            if (sceneName == null)
            {
                sceneName = m_ActiveSceneName;
            }
            if (!WaitForWriteComplete())
            {
                return false;
            }
            TSceneDataSerializationService.instance.inWriteProcess = true;
            TSceneDataUnlockHeader unlockHeaderData = TSceneDataSerializationService.instance.ReadUnlockHeadData(unlockHeaderName, headerDataVersion, isEncrypt, isCrypt);
            if (unlockHeaderData == null)
            {
                unlockHeaderData = new TSceneDataUnlockHeader();                
            }
            unlockHeaderData.version = headerDataVersion;
            // An existing current position is kept, so calling this on a later scene only adds
            // that scene to the unlocked list.
            if (string.IsNullOrEmpty(unlockHeaderData.curSceneName))
            {
                unlockHeaderData.curSceneName = sceneName;
            }
            if (string.IsNullOrEmpty(unlockHeaderData.curKeyName))
            {
                unlockHeaderData.curKeyName = string.Empty;
            }            
            unlockHeaderData.AddUnlockSceneName(sceneName);
            bool succeeded = TSceneDataSerializationService.instance.WriteUnlockHeadData(unlockHeaderName, unlockHeaderData, isEncrypt, isCrypt);
            TSceneDataSerializationService.instance.inWriteProcess = false;
            return succeeded;
        }

        /// <summary>
        /// Snapshot of the save inputs and flags taken on the calling thread, so the write thread
        /// does not read the manager's fields.
        /// </summary>
        public struct SaveDataThreadParam
        {
            public string sceneName;
            public string keyName;
            public TSceneDataEntity sceneDataEntity;
            public TSceneDataUnlockHeader unlockHeader;
            public bool debugMode;
            public bool isCrypt;
            public bool isEncrypt;
            public bool isCompress;
        }

        /// <summary>
        /// Thread entry for Save; it writes the header and then the main save record while holding
        /// the shared write flag.
        /// </summary>
        private static void SaveDataThread(object param)
        {
            SaveDataThreadParam threadParam;
            try
            {
                // Unboxing fails for any argument that is not a SaveDataThreadParam, and the
                // thread ends after logging.
                threadParam = (SaveDataThreadParam)param;
            }
            catch
            {
                Debug.LogError("[SaveDataThread]Invalid Parameter");
                return;
            }
            try
            {
                string saveName = TSceneDataManager.saveSceneDataName;
                // Unlike WaitForWriteComplete, this retries with no limit, so a pending write
                // waits for the flag instead of giving up.
                while (true)
                {
                    lock (s_WriteLock)
                    {
                        if (!TSceneDataSerializationService.instance.inWriteProcess)
                        {
                            TSceneDataSerializationService.instance.inWriteProcess = true;
                            break;
                        }
                    }
                    Thread.Sleep(10);
                }
                TManagedHeapUtil.StartGCProfiler("TSceneDataManager.SaveDataThread");
                // The header goes first; if the record write then throws, the header already names
                // the new position.
                TSceneDataSerializationService.instance.WriteUnlockHeadData(TSceneDataManager.unlockHeaderName, threadParam.unlockHeader, threadParam.isEncrypt, threadParam.isCrypt);
                TSceneDataSerializationService.instance.WriteSceneData(saveName, threadParam.sceneDataEntity, threadParam.isEncrypt, threadParam.isCrypt, threadParam.isCompress, threadParam.debugMode);
                TManagedHeapUtil.StopGCProfiler("TSceneDataManager.SaveDataThread");
                TSceneDataSerializationService.instance.inWriteProcess = false;
            }
            catch (Exception oEx)
            {
                // Any exception releases the flag so later loads and saves are not blocked; the
                // error is only logged.
                TSceneDataSerializationService.instance.inWriteProcess = false;
                Debug.LogError("[SaveDataThread]" + oEx.Message);
            }
        }

        /// <summary>
        /// Captures the scene on the calling thread and writes it on a new thread. It returns false
        /// while a load is active or when no entity is built. It returns true once the write thread
        /// has started, before the write finishes.
        /// </summary>
        public bool Save(string key,string sceneName = null)
        {
            // Saving is refused while any load bit is set, so a save cannot capture a
            // half-restored scene.
            if (inLoadProcess != 0)
            {
                return false;
            }
            TManagedHeapUtil.StartGCProfiler("TSceneDataManager.Save");
            if (sceneName == null)
            {
                sceneName = m_ActiveSceneName;
            }
            TUIManager.instance.ShowSavingIcon();
            // Reading the header claims and releases the write flag, so this waits for an earlier
            // save thread to finish.
            TSceneDataUnlockHeader headerData = LoadUnlockHeaderData(unlockHeaderName);
            // The same scene and key as the last save write nothing and return true; e.g. two
            // calls in a row with key "p1" write once.
            if (headerData != null && headerData.version == headerDataVersion && headerData.curSceneName == sceneName && headerData.curKeyName == key)
            {
                return true;
            }
            if (headerData == null)
            {
                headerData = new TSceneDataUnlockHeader();
            }
            // State is captured here on the calling thread; only the file writing moves to the new
            // thread.
            TSceneDataEntity sceneDataEntity = SaveData(key, sceneName);
            if (sceneDataEntity != null)
            {
                Debug.Log("puzzleIndex:" + key + "保存成功");
                headerData.version = headerDataVersion;
                headerData.curSceneName = sceneName;
                headerData.curKeyName = key;
                headerData.AddUnlockSceneName(sceneName);
                TManagedHeapUtil.StopGCProfiler("TSceneDataManager.Save");
                SaveDataThreadParam threadParam;
                threadParam.debugMode = debugMode;
                threadParam.isCrypt = isCrypt;
                threadParam.isEncrypt = isEncrypt;
                threadParam.isCompress = compressMode;
                threadParam.sceneName = sceneName;
                threadParam.keyName = key;
                threadParam.unlockHeader = headerData;
                threadParam.sceneDataEntity = sceneDataEntity;
                // A failed write inside the thread is only logged, so this true does not mean the
                // data reached storage.
                Thread t1 = new Thread(SaveDataThread);
                t1.Start(threadParam);
                return true;
            }
            return false;
        }

    }
}
