/*
 * Title-screen controller that spins the start button and circle, plays menu music, and reacts to
 * start, interact and return events. Starting the game either plays the cutScene timeline and
 * loads loadSceneName when the director pauses, or loads the scene directly when skipCutScene is
 * set. While canMovie is true, an idle timer in recordUpdate starts a looping video after
 * m_WaitTime seconds. The return button toggles that video, and the start and interact events stop
 * the video instead of starting the game while it plays. m_IsVideoPlaying is the shared flag that
 * ties these paths together.
 */
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Sound;
using UnityEngine.Playables;
using Assets.Scripts.Game.Common.GameLogic;
using System.Collections;
using System;
using UnityEngine.Video;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Entrance.GameLogic
{
	public class Entrance : MonoBehaviour
    {
        public string loadSceneName = null;
		public GameObject cutScene;
        public GameObject circle;
        public Button startButton;
        public bool skipCutScene = false;

        /// <summary>
        /// Taken from cutScene in Awake; Update polls its state once m_IsStartPlay is armed.
        /// </summary>
        PlayableDirector m_PlayableDirector = null;
        /// <summary>
        /// Armed by StartGame and cleared by Update on the first paused frame, so the scene load is
        /// requested only once.
        /// </summary>
        bool m_IsStartPlay = false;
        SceneMovieController m_SceneMovieController = null;

        public bool canMovie = true;

        /// <summary>
        /// Flipped by VideoAction and SwitchVideo before they act, and read by recordUpdate so the
        /// idle video never starts while this is true.
        /// </summary>
        bool m_IsVideoPlaying = false;

        /// <summary>
        /// Reset whenever the video stops, so the idle countdown starts again from that moment.
        /// </summary>
        DateTime m_RecordTime;
        public float m_WaitTime = 30f;

        readonly Vector3 m_zDir = new Vector3(0f, 0f, 1f);
        private float m_CircleRotateSpeed = 180f;
        private float m_StartBtnRotateSpeed = 60f;

        void Awake()
		{
            if(cutScene != null)
            { 
                m_PlayableDirector = cutScene.GetComponent<PlayableDirector>();
            }

            if (startButton)
            {
                startButton.onClick.AddListener(this.StartActionByMouseClick);
            }
        }
        
        void Start()
        {
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, StartAction);
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_ReturnButtonDown, VideoAction);

            // The StartButtonDown listener is added at the end of the first frame instead of here,
            // through the coroutine below.
            StartCoroutine(ReplaceStartButtonDonw());

            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Menu");

            // Both lookups require a GameObject named "MovieController" in the scene; without it,
            // Find returns null and Start throws.
            m_SceneMovieController = GameObject.Find("MovieController").GetComponent<SceneMovieController>();
            VideoPlayer vp = GameObject.Find("MovieController").GetComponent<VideoPlayer>();
            // Looping makes the video repeat until StopPlayVideo is called.
            vp.isLooping = true;

            m_RecordTime = System.DateTime.Now;
            if (canMovie)
                StartCoroutine(recordUpdate());
        }

        IEnumerator ReplaceStartButtonDonw()
        {
            yield return new WaitForEndOfFrame();
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_StartButtonDown, StartAction);
        }
        

        // Update is called once per frame
        void Update()
        {
            if(startButton != null)
            { 
                startButton.gameObject.transform.Rotate( m_zDir * m_StartBtnRotateSpeed * Time.deltaTime, Space.Self);
            }

            if(circle != null)
            {
                circle.transform.Rotate( m_zDir * m_CircleRotateSpeed * Time.deltaTime, Space.Self);
            }

            // After StartGame plays the cutscene, a Paused state marks its end and triggers the
            // scene load.
            if (m_IsStartPlay && m_PlayableDirector.state == PlayState.Paused)
            {
                m_IsStartPlay = false;
                if (!String.IsNullOrEmpty(loadSceneName))
                { 
                    TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene(loadSceneName);
                }
            }
        }

        void StartActionByMouseClick()
        {
            // A mouse click starts the game only when the input type is Keyboard. The listener is
            // then removed so a second click cannot call StartGame again.
            if(TPrefabSingleton<TInputManager>.GetInstance().CheckInputControllerType(TInputManager.InputType.Keyboard))
            {
                startButton.onClick.RemoveListener(this.StartActionByMouseClick);
                StartGame();
            }
        }

        void StartAction(TGameObjEvent param)
        {
            // With the video feature off, start and interact events go straight to StartGame;
            // otherwise SwitchVideo decides.
            if (canMovie == false)
            {
                StartGame();
                return;
            }
            SwitchVideo();
        }

        void StartPlayVideo()
        {
            // Starting the video also swaps menu music for the theme track; StopPlayVideo below
            // reverses both.
            m_SceneMovieController.StartPlayVideo(null);
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Menu_Stop");
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Theme");
        }

        void StopPlayVideo()
        {
            m_SceneMovieController.StopPlayVideo();
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Menu");
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Theme_Stop");
            m_RecordTime = System.DateTime.Now;
            // Each stop starts a fresh idle timer, because recordUpdate exits after it fires.
            StartCoroutine(recordUpdate());
        }


        /// <summary>
        /// The return-button handler toggles the video on or off, and does nothing once canMovie
        /// has been cleared.
        /// </summary>
        void VideoAction(TGameObjEvent param)
        {
            if (canMovie == false)
            {
                return;
            }
            if(m_IsVideoPlaying)
            {
                m_IsVideoPlaying = !m_IsVideoPlaying;
                StopPlayVideo();
            }
            else
            {
                m_IsVideoPlaying = !m_IsVideoPlaying;
                StartPlayVideo();
            }
        }

        void StartGame()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_StartButtonDown, StartAction);
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_InteractButtonDown, StartAction);

            Debug.Log("StartGame");
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("Menu_Stop");
            
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey("ui_Start");

            if (!skipCutScene)
            {
                // Clearing canMovie makes later return events do nothing and sends later start
                // events straight to StartGame.
                canMovie = false;
                m_IsStartPlay = true;
                cutScene.SetActive(true);
                m_PlayableDirector.Play();
            }
            else if (!String.IsNullOrEmpty(loadSceneName))
            {
                TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene(loadSceneName);
            }
        }

        /// <summary>
        /// When no video plays, the flag is set to true before StartGame, which also stops
        /// recordUpdate from starting the video afterwards. When a video plays, the video is
        /// stopped instead of starting the game.
        /// </summary>
        void SwitchVideo()
        {
            if(m_IsVideoPlaying == false)
            {
                m_IsVideoPlaying = !m_IsVideoPlaying;
                StartGame();
            }
            else
            {
                m_IsVideoPlaying = !m_IsVideoPlaying;
                StopPlayVideo();
            }
        }

        /// <summary>
        /// Checks every m_WaitTime/2 seconds. With 30 seconds, checks come at about 15, 30 and 45
        /// seconds, and the video starts at the first check where more than 30 seconds have passed
        /// without a video. The loop ends after firing once.
        /// </summary>
        IEnumerator recordUpdate()
        {
            while(true)
            {
                yield return new WaitForSeconds(m_WaitTime * 0.5f);

                double time = (System.DateTime.Now - m_RecordTime).TotalSeconds;
                if(!m_IsVideoPlaying && time > m_WaitTime)
                {
                    // 播放影片
                    VideoAction(null);
                    break;
                }
            }
            yield return null;
        }
    
    }
}
