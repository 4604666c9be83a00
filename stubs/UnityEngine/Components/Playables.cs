// Stand-in for UnityEngine.Playables and UnityEngine.Timeline: PlayableDirector plays its asset's duration with time advancing each
// frame; at the end it holds, loops or stops (wrap mode) and fires its events. TimelineAsset is a placeholder with a duration.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    /// <summary>
    /// Unity also defines DSPClock as 0, but this stub leaves it out, so 0 has no name here.
    /// </summary>
    public enum DirectorUpdateMode { GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public abstract class PlayableAsset : Object
    {
        public virtual double duration { get { return 0.0; } }
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
        [SerializeField] private DirectorUpdateMode m_TimeUpdateMode = DirectorUpdateMode.GameTime;
        [SerializeField] private double m_InitialTime;
        private PlayState m_State = PlayState.Paused;
        private bool m_Touched;
        private double m_Time;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset { get { return m_PlayableAsset; } set { m_PlayableAsset = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public DirectorWrapMode extrapolationMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public DirectorUpdateMode timeUpdateMode { get { return m_TimeUpdateMode; } set { m_TimeUpdateMode = value; } }
        public double time { get { return m_Time; } set { m_Time = value; } }
        public double duration { get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0.0; } }
        public PlayState state { get { return m_State; } }

        public void Play()
        {
            m_Touched = true;
            if (m_State == PlayState.Playing)
                return;
            m_State = PlayState.Playing;
            if (played != null)
                played(this);
        }

        public void Pause()
        {
            m_Touched = true;
            if (m_State != PlayState.Playing)
                return;
            m_State = PlayState.Paused;
            if (paused != null)
                paused(this);
        }

        public void Resume()
        {
            m_Touched = true;
            m_State = PlayState.Playing;
        }

        public void Stop()
        {
            m_Touched = true;
            bool wasPlaying = m_State == PlayState.Playing;
            m_State = PlayState.Paused;
            m_Time = m_InitialTime;
            if (wasPlaying && stopped != null)
                stopped(this);
        }

        internal override void EngineTick()
        {
            // Play on awake starts at the first tick here, not when the object awakes, and time is
            // first reset to the initial time.
            if (!m_Touched && m_PlayOnAwake)
            {
                m_Time = m_InitialTime;
                Play();
            }
            m_Touched = true;
            if (m_State != PlayState.Playing || m_TimeUpdateMode == DirectorUpdateMode.Manual)
                return;
            m_Time += m_TimeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            double length = duration;
            if (m_Time < length)
                return;
            if (m_WrapMode == DirectorWrapMode.Hold)
                m_Time = length;
            else if (m_WrapMode == DirectorWrapMode.Loop)
                m_Time = length > 0.0 ? m_Time % length : 0.0;
            else
                Stop();
        }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : UnityEngine.Playables.PlayableAsset
    {
        [SerializeField] private double m_FixedDuration = 1.0;

        public TimelineAsset() { }
        public double fixedDuration { get { return m_FixedDuration; } set { m_FixedDuration = value; } }
        /// <summary>
        /// This stub always returns fixedDuration, which defaults to one second. Unity takes the
        /// duration from the tracks unless the duration mode is fixed length.
        /// </summary>
        public override double duration { get { return m_FixedDuration; } }
    }
}
