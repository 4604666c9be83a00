/*
 * Builds a UnityEngine.Touch from mouse input by writing the struct's private fields through
 * reflection. The Touch is held boxed as an object, so each SetValue changes that one stored value
 * rather than a temporary copy. Getters unbox it to read, and Create returns a copy of its current
 * state.
 */
using System.Reflection;
using UnityEngine;

namespace TOSSystem
{
    // 用鼠标模拟的触摸点
    public class FakeTouch
    {
        private object m_Touch = new Touch();

        private void Set(string fieldName, object value)
        {
            // Names must match Touch's private fields; for an unknown name GetField returns null
            // and SetValue then throws NullReferenceException.
            typeof(Touch).GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Touch, value);
        }

        public TouchPhase phase
        {
            get { return ((Touch)m_Touch).phase; }
            set { Set("m_Phase", value); }
        }

        public Vector2 deltaPosition
        {
            get { return ((Touch)m_Touch).deltaPosition; }
            set { Set("m_PositionDelta", value); }
        }

        public Vector2 position
        {
            get { return ((Touch)m_Touch).position; }
            set { Set("m_Position", value); }
        }

        public int fingerId
        {
            get { return ((Touch)m_Touch).fingerId; }
            set { Set("m_FingerId", value); }
        }

        public Touch Create()
        {
            return (Touch)m_Touch;
        }
    }
}
