/*
 * Wraps a VideoPlayer so it prepares its clip on load without playing, then pauses and resumes
 * along with the game. Awake configures and prepares the player, Start and OnDestroy add and
 * remove the pause listener, and OnGamePaused handles each pause event.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Assets.Scripts.Common
{
    [RequireComponent(typeof(VideoPlayer))]
    public class TVideoPlayer : MonoBehaviour
    {
        [HideInInspector]
        public VideoPlayer videoPlayer;

        /// <summary>
        /// Records that this component did the pausing, so unpausing resumes only a video it paused
        /// itself.
        /// </summary>
        private bool bPaused;

        private void Awake()
        {
            videoPlayer = GetComponent<VideoPlayer>();
            videoPlayer.source = VideoSource.VideoClip;
            videoPlayer.playOnAwake = false;
            videoPlayer.waitForFirstFrame = true;
            videoPlayer.isLooping = false;
            videoPlayer.Prepare();
        }

        // Use this for initialization
        void Start()
        {
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_GamePaused, OnGamePaused);
        }
        void OnDestroy()
        {
            TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_GamePaused, OnGamePaused);
        }
        void OnGamePaused(TGameObjEvent eventData)
        {
            GamePausedEvent gamePause = eventData as GamePausedEvent;

            if(gamePause.gamePaused && videoPlayer.isPlaying)
            {
                bPaused = true;
                videoPlayer.Pause();
            }
            else if(!gamePause.gamePaused && bPaused)
            {
                bPaused = false;
                videoPlayer.Play();
            }
        }
    }
}
