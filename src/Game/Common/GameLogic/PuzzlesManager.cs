/*
 * Drives puzzle progress in a scene. On Start it listens for puzzle-completed and next-scene
 * events. One frame later it either restores a save point or places the player and starts
 * startPuzzles. Each completion can save the scene under its save point name. After any scene load
 * finishes, it then starts every linked puzzle whose required puzzles are all complete. OnDestroy
 * removes both listeners.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// curPuzzle may start once every entry of reqPuzzles is complete; an empty reqPuzzles means it
    /// starts at the next activation pass.
    /// </summary>
    [System.Serializable]
    public class PuzzleLink
    {
        public PuzzleCommon curPuzzle;
        public PuzzleCommon[] reqPuzzles = new PuzzleCommon[0];
    }

    public class PuzzlesManager:MonoBehaviour
    {
        public PuzzleCommon debugPuzzle;
        public PuzzleCommon[] startPuzzles = new PuzzleCommon[0];
        public PuzzleLink[] puzzleLinks = new PuzzleLink[0];
        public Transform initPlayerTrans;

        public string nextSceneName;

        public float gcCollectInterval = 120.0f;
        private float timeCounter = 0.0f;

        /// <summary>
        /// Reused for every player placement request rather than allocated per send.
        /// </summary>
        private GameSetPlayerTransformEvent setTransformEvent = new GameSetPlayerTransformEvent();

        void Start()
        {
            if (TEventManager.instance != null)
            {
                TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_PuzzleCompleted, OnPuzzleCompleted);
                TEventManager.instance.RegisterEventListener(TGameObjEventType.EventType_JumpToNextScene, OnJumpToNextScene);
            }

            // Puzzle start is deferred to a coroutine so save loading and player placement happen
            // after the first frame.
            StartCoroutine(DelayStartPuzzles());
            
            timeCounter = 0.0f;
        }

        void OnDestroy()
        {
            if(TEventManager.instance != null)
            {
                TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_PuzzleCompleted, OnPuzzleCompleted);
                TEventManager.instance.UnRegisterEventListener(TGameObjEventType.EventType_JumpToNextScene, OnJumpToNextScene);
            }
        }

        void Update()
        {
        }

        /// <summary>
        /// Waits at least one frame, and while inLoadProcess is non-zero keeps waiting until
        /// loading ends, so linked puzzles are checked against settled scene state.
        /// </summary>
        IEnumerator DelayActivePuzzles()
        {
            if(TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess == 0u)
            {
                yield return null;
            }
            else
            {
                while(TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess != 0u)
                {
                    yield return null;
                }
            }

            StartActivePuzzles();
        }

        void StartActivePuzzles()
        {
            for (int i = 0; i < puzzleLinks.Length;++i )
            {
                // Links with no puzzle, or whose puzzle is already complete or started, are
                // skipped, so repeated passes never restart a puzzle.
                if (puzzleLinks[i].curPuzzle == null || puzzleLinks[i].curPuzzle.CheckCompleteState() || puzzleLinks[i].curPuzzle.CheckStartedState())
                {
                    continue;
                }

                bool bActive = true;
                // One incomplete prerequisite blocks the link: with reqPuzzles A and B where only
                // A is complete, curPuzzle is not started this pass.
                for (int j = 0; j < puzzleLinks[i].reqPuzzles.Length;++j )
                {
                    if(!puzzleLinks[i].reqPuzzles[j].CheckCompleteState())
                    {
                        bActive = false;
                        break;
                    }
                }

                if(bActive)
                {
                    puzzleLinks[i].curPuzzle.StartPuzzle();
                }
            }
        }

        IEnumerator DelayStartPuzzles()
        {
            yield return null;

			TSceneData sceneData = TPrefabSingleton<TSceneDataManager>.instance.sceneData;

			// Stays true unless a save point loads successfully, in which case the loaded state
			// replaces the default start.
			bool startPuzzle = true;

			// A load is only tried when scene data exists and the UI manager holds a non-empty
			// save point name; a failed Load falls through to the normal start.
			if(sceneData && startPuzzle && !string.IsNullOrEmpty(TMonoSingleton<TUIManager>.instance.savePointName))
			{
				if(TPrefabSingleton<TSceneDataManager>.instance.Load(TMonoSingleton<TUIManager>.instance.savePointName))
				{
                    startPuzzle = false;
				}
			}

            // Player placement and start puzzles both apply only to a fresh start, not to a
            // restored save.
            if (startPuzzle && initPlayerTrans != null)
            {
                setTransformEvent.playerTransform = initPlayerTrans;
                TEventManager.instance.SendEvent(setTransformEvent);
            }

            if (startPuzzle && startPuzzles.Length > 0)
             {
                 for (int i = 0; i < startPuzzles.Length; ++i)
                 {
                     startPuzzles[i].StartPuzzle();
                 }
			}

        }

        void OnPuzzleCompleted(TGameObjEvent eventData)
        {
            PuzzleCompletedEvent pcEvent = eventData as PuzzleCompletedEvent;
            // A non-empty save point name triggers a save, and its duration in seconds is logged.
            if (pcEvent.savePointName.Length > 0 && TPrefabSingleton<TSceneDataManager>.instance != null)
            {//需要存檔
                float orgTime = Time.realtimeSinceStartup;
                TPrefabSingleton<TSceneDataManager>.instance.Save(pcEvent.savePointName);
                float dTime = Time.realtimeSinceStartup - orgTime;
                Debug.Log("[TSceneDataManager.Save]keyName: " + pcEvent.savePointName + "; dTime: " + dTime + "Sec");
            }

            // Activation of follow-up puzzles goes through DelayActivePuzzles so it waits for any
            // load in progress.
            if (pcEvent != null && pcEvent.completedPuzzle != null)
            {//指定了启动下个Puzzle，下一个Puzzle在场景存檔完成后启动
                StartCoroutine(DelayActivePuzzles());
            }
        }

        void OnJumpToNextScene(TGameObjEvent eventData)
        {
            // Loading needs the UI manager, its loadManager and a non-empty nextSceneName;
            // otherwise the event is ignored.
            if(TMonoSingleton<TUIManager>.instance && TMonoSingleton<TUIManager>.instance.loadManager && !string.IsNullOrEmpty(nextSceneName))
            {
                TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene(nextSceneName, 3.0f);
            }
        }
    }
}
