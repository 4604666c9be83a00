// Stand-in for UnityEngine.Video: VideoPlayer prepares on the next frame, plays for the clip's length (time advancing each frame),
// then loops or stops and fires loopPointReached. VideoClip is a placeholder with a length. Nothing is decoded or shown.
namespace UnityEngine.Video
{
    /// <summary>
    /// Unity also defines Url as 1, but this stub has only VideoClip.
    /// </summary>
    public enum VideoSource { VideoClip = 0 }

    /// <summary>
    /// Unity also defines CameraNearPlane, RenderTexture, MaterialOverride and APIOnly, but this
    /// stub keeps only CameraFarPlane.
    /// </summary>
    public enum VideoRenderMode { CameraFarPlane = 0 }

    public sealed class VideoClip : Object
    {
        [SerializeField] private double m_Length = 3.0;

        public VideoClip() { }
        public double length { get { return m_Length; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] private VideoSource m_Source = VideoSource.VideoClip;
        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_WaitForFirstFrame = true;
        [SerializeField] private bool m_Looping;
        [SerializeField] private VideoRenderMode m_RenderMode = VideoRenderMode.CameraFarPlane;
        [SerializeField] private Camera m_TargetCamera;
        private bool m_Touched;
        private bool m_Preparing;
        private bool m_Prepared;
        private bool m_Playing;
        private double m_Time;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public VideoClip clip { get { return m_Clip; } set { m_Clip = value; m_Prepared = false; m_Time = 0.0; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool waitForFirstFrame { get { return m_WaitForFirstFrame; } set { m_WaitForFirstFrame = value; } }
        public bool isLooping { get { return m_Looping; } set { m_Looping = value; } }
        public VideoRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera targetCamera { get { return m_TargetCamera; } set { m_TargetCamera = value; } }
        public bool isPrepared { get { return m_Prepared; } }
        public bool isPlaying { get { return m_Playing; } }

        // A clip answers its own length; a url (or no clip) plays for the default 3 seconds.
        public double length { get { return m_Source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 3.0; } }
        public double time { get { return m_Time; } set { m_Time = System.Math.Max(0.0, value); } }

        public void Prepare()
        {
            m_Touched = true;
            if (!m_Prepared)
                m_Preparing = true;
        }

        public void Play()
        {
            Prepare();
            m_Playing = true;
        }

        public void Pause()
        {
            m_Touched = true;
            m_Playing = false;
        }

        public void Stop()
        {
            m_Touched = true;
            m_Playing = false;
            m_Prepared = false;
            m_Preparing = false;
            m_Time = 0.0;
        }

        internal override void EngineTick()
        {
            if (!m_Touched && m_PlayOnAwake)
                Play();
            m_Touched = true;
            if (m_Preparing)
            {
                m_Preparing = false;
                m_Prepared = true;
                if (prepareCompleted != null)
                    prepareCompleted(this);
                return;
            }
            if (!m_Playing || !m_Prepared)
                return;
            m_Time += Time.deltaTime;
            if (m_Time < length)
                return;
            if (m_Looping)
                m_Time = length > 0.0 ? m_Time % length : 0.0;
            else
            {
                m_Time = length;
                m_Playing = false;
            }
            if (loopPointReached != null)
                loopPointReached(this);
        }
    }
}
