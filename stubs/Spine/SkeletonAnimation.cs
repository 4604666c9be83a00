// Stand-in for spine-unity: skeleton components that own an AnimationState and advance it each frame.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// The AnimationState is built on first read instead of during Awake, as spine-unity does, and
    /// track 0 starts the serialized animation name at that moment.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        [SerializeField] private string _animationName;
        public bool loop;
        [System.NonSerialized] private Spine.AnimationState m_State;

        public Spine.AnimationState state
        {
            get
            {
                if (m_State == null || !ReferenceEquals(m_State.m_Owner, this))
                {
                    m_State = new Spine.AnimationState(this);
                    if (!string.IsNullOrEmpty(_animationName))
                    {
                        m_State.SetAnimation(0, _animationName, loop);
                    }
                }
                return m_State;
            }
        }

        // The animation on track 0; setting another name starts it with the current loop flag.
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.m_Name;
            }
            set
            {
                if (value == AnimationName)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        internal override void EngineTick()
        {
            state.Update(Time.deltaTime);
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        [System.NonSerialized] private Spine.AnimationState m_State;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (m_State == null || !ReferenceEquals(m_State.m_Owner, this))
                {
                    m_State = new Spine.AnimationState(this);
                }
                return m_State;
            }
        }

        internal override void EngineTick()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
