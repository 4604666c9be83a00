// Stand-in for UnityEngine ParticleSystem: play/pause/stop state and time advancing each frame; a non-looping system stops
// emitting after its duration and is stopped once its particles' lifetime has passed. No particles are simulated.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool m_Touched;
        private int m_LastTickFrame = -10;
        private bool m_Playing;
        private bool m_Paused;
        private bool m_Emitting;
        private float m_Time;
        private float m_Drain;
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        public bool isEmitting { get { return m_Emitting && !m_Paused; } }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Touched = true;
                if (!ps.m_Paused)
                    ps.m_Time = ps.m_Playing && ps.m_Emitting ? ps.m_Time : 0f;
                ps.m_Playing = ps.m_Emitting = true;
                ps.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Touched = true;
                if (ps.m_Playing)
                    ps.m_Paused = true;
                ps.m_Playing = false;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.m_Touched = true;
                ps.m_Emitting = false;
                ps.m_Paused = false;
                ps.m_Drain = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || !ps.m_Playing)
                {
                    ps.m_Playing = false;
                    ps.m_Time = 0f;
                }
            }
        }

        internal override void EngineTick()
        {
            // Play on awake: on the first frame after (re)activation, unless told otherwise meanwhile.
            bool activated = m_LastTickFrame < Time.frameCount - 1;
            m_LastTickFrame = Time.frameCount;
            // Unity starts a play-on-awake system as it becomes active; here that waits for the
            // first tick after activation, and it is skipped if Play, Pause or Stop was called
            // since the previous tick.
            if (activated && m_PlayOnAwake && !m_Touched)
                Play(false);
            m_Touched = false;
            if (!m_Playing || m_Paused)
                return;
            float dt = Time.deltaTime * m_SimulationSpeed;
            if (m_Emitting)
            {
                m_Time += dt;
                if (m_Time >= m_Duration)
                {
                    if (m_Looping)
                        m_Time %= Mathf.Max(m_Duration, 1e-4f);
                    else
                    {
                        m_Time = m_Duration;
                        m_Emitting = false;
                        m_Drain = 0f;
                    }
                }
                return;
            }
            m_Drain += dt;
            if (m_Drain >= m_StartLifetime)
            {
                m_Playing = false;
                m_Time = 0f;
            }
        }
    }

    /// <summary>
    /// None of Unity's own ParticleSystemRenderer members, such as renderMode, exist on this class.
    /// </summary>
    public class ParticleSystemRenderer : Renderer
    {
    }
}
