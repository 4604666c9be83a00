// Stand-in for the Spine runtime: an animation state with tracks that play for Host.SpineAnimationDuration and fire Complete.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal string m_Name;
        internal bool m_Loop;
        internal float m_Time;

        public override string ToString()
        {
            return m_Name;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        internal readonly object m_Owner;
        private readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        internal AnimationState(object owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// Any animation name is accepted in this stub, unlike the Spine runtime, which throws when
        /// the skeleton data holds no animation of that name.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (m_Tracks.Count <= trackIndex)
            {
                m_Tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry { m_Name = animationName, m_Loop = loop };
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        internal void ClearTrack(int trackIndex)
        {
            if (trackIndex < m_Tracks.Count)
            {
                m_Tracks[trackIndex] = null;
            }
        }

        // Advances every track; Complete fires when an entry reaches the end of a cycle (each cycle when looping, once otherwise).
        internal void Update(float delta)
        {
            float duration = UnityEngine.Host.SpineAnimationDuration;
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry entry = m_Tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float before = entry.m_Time;
                entry.m_Time += delta;
                bool completed = entry.m_Loop
                    ? (int)(entry.m_Time / duration) > (int)(before / duration)
                    : before < duration && entry.m_Time >= duration;
                if (completed && Complete != null)
                {
                    Complete(entry);
                }
            }
        }
    }
}
