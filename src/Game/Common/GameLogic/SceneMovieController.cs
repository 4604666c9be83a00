/*
 * Wraps the required VideoPlayer. StartPlayVideo optionally pauses a PlayableDirector and starts
 * playback, and StopPlayVideo stops playback and resumes that director. The end-of-clip callback
 * calls StopPlayVideo for non-looping clips. playingMovie is true from a start until the next
 * stop.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// 场景视频播放：播放期间暂停关联的timeline，播放结束后恢复
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    public class SceneMovieController : MonoBehaviour
    {
        private VideoPlayer m_VideoPlayer;
        private PlayableDirector m_Director;

        public bool playingMovie { get; private set; }

        void Awake()
        {
            m_VideoPlayer = GetComponent<VideoPlayer>();
            m_VideoPlayer.loopPointReached += OnLoopPointReached;
        }

        /// <summary>
        /// 播放视频，clip为null时播放VideoPlayer上已设置的视频
        /// </summary>
        public void StartPlayVideo(VideoClip clip, PlayableDirector director = null)
        {
            if (clip != null)
            {
                m_VideoPlayer.clip = clip;
            }
            m_Director = director;
            if (m_Director)
            {
                // Only the last director passed is kept; StopPlayVideo resumes it once and forgets
                // it.
                m_Director.Pause();
            }
            m_VideoPlayer.Play();
            playingMovie = true;
        }

        public void StopPlayVideo()
        {
            m_VideoPlayer.Stop();
            playingMovie = false;
            if (m_Director)
            {
                m_Director.Resume();
                m_Director = null;
            }
        }

        private void OnLoopPointReached(VideoPlayer source)
        {
            // A looping clip reaches its loop point repeatedly and keeps playing until
            // StopPlayVideo; the playingMovie test ignores end events after a manual stop.
            if (playingMovie && !m_VideoPlayer.isLooping)
            {
                StopPlayVideo();
            }
        }

        void OnDestroy()
        {
            if (m_VideoPlayer)
            {
                // Unsubscribes so the player holds no callback into this destroyed component.
                m_VideoPlayer.loopPointReached -= OnLoopPointReached;
            }
        }
    }
}
