// Stand-in for DOTween: tweens and sequences that advance each frame over their duration and fire their callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float m_Duration;
        internal float m_Position;
        internal bool m_Playing = true;
        internal bool m_Complete;
        internal bool m_Killed;
        internal bool m_Nested;
        internal TweenCallback m_OnComplete;

        internal virtual bool TargetLost { get { return false; } }

        // Moves the tween to a time position (clamped to its duration) and applies it.
        internal abstract void Goto(float position);

        // A time within a hair of the end counts as the end (frame steps don't sum exactly).
        internal static float Settle(float position, float duration)
        {
            return position >= duration - 0.0001f ? duration : position;
        }

        internal void Finish()
        {
            m_Complete = true;
            if (m_OnComplete != null)
            {
                m_OnComplete();
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Object m_Target;
        private readonly System.Action m_Startup;
        private readonly System.Action<float> m_Apply;
        private readonly bool m_Eased;
        private bool m_Started;

        internal Tweener(Object target, float duration, System.Action startup, System.Action<float> apply, bool eased = true)
        {
            m_Target = target;
            m_Duration = duration;
            m_Startup = startup;
            m_Apply = apply;
            m_Eased = eased;
            DOTween.Add(this);
        }

        internal override bool TargetLost { get { return m_Target == null; } }

        internal override void Goto(float position)
        {
            m_Position = Mathf.Min(position, m_Duration);
            if (TargetLost)
            {
                return;
            }
            if (!m_Started)
            {
                // start values are taken when the tween first runs (after a sequence reaches it)
                m_Started = true;
                m_Startup();
            }
            float t = m_Duration > 0f ? m_Position / m_Duration : 1f;
            // DOTween's default ease is OutQuad
            m_Apply(m_Eased ? t * (2f - t) : t);
        }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private float m_LastInsert;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        public Sequence Append(Tween t)
        {
            m_LastInsert = m_Duration;
            Insert(m_Duration, t);
            return this;
        }

        public Sequence Join(Tween t)
        {
            Insert(m_LastInsert, t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_LastInsert = m_Duration;
            m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_LastInsert = m_Duration;
            m_Items.Add(new Item { start = m_Duration, callback = callback });
            return this;
        }

        private void Insert(float at, Tween t)
        {
            t.m_Nested = true;
            m_Items.Add(new Item { start = at, tween = t });
            m_Duration = Mathf.Max(m_Duration, at + t.m_Duration);
        }

        internal override void Goto(float position)
        {
            m_Position = Mathf.Min(position, m_Duration);
            for (int i = 0; i < m_Items.Count && !m_Killed; i++)
            {
                Item item = m_Items[i];
                if (item.done || item.start > m_Position)
                {
                    continue;
                }
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                    continue;
                }
                item.tween.Goto(Settle(m_Position - item.start, item.tween.m_Duration));
                if (item.tween.m_Position >= item.tween.m_Duration)
                {
                    item.done = true;
                    item.tween.Finish();
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_Active = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t)
        {
            s_Active.Add(t);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Host.FrameEnd += Update;
            Host.Resetting += s_Active.Clear;
        }

        // Runs after LateUpdate each frame: advances every playing top-level tween by the scaled frame time.
        private static void Update()
        {
            // Uses scaled frame time after LateUpdate; DOTween's default update type advances
            // tweens during Update instead.
            float dt = Time.deltaTime;
            foreach (Tween t in s_Active.ToArray())
            {
                if (t.m_Killed || t.m_Nested || t.m_Complete)
                {
                    s_Active.Remove(t);
                    continue;
                }
                if (!t.m_Playing)
                {
                    continue;
                }
                if (t.TargetLost)
                {
                    // safe mode: a tween whose target was destroyed is killed
                    t.m_Killed = true;
                    s_Active.Remove(t);
                    continue;
                }
                t.Goto(Tween.Settle(t.m_Position + dt, t.m_Duration));
                if (!t.m_Killed && t.m_Position >= t.m_Duration)
                {
                    s_Active.Remove(t);
                    t.Finish();
                }
            }
        }
    }
}
