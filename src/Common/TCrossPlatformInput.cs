/*
 * Turns the left mouse button into a single synthetic UnityEngine.Touch each frame, so
 * touch-driven code can run with a mouse. Touch offers no public setters, so the nested FakeTouch
 * writes its private fields by reflection into a boxed Touch. Update rebuilds the touch array once
 * per frame while isUpdateTouches is set. Callers read the result through touchCount, GetTouches,
 * TryGetFirstTouch, or GetLastTouches for the last non-empty array.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class TCrossPlatformInput : TMonoSingleton<TCrossPlatformInput>
    {
        private class FakeTouch
        {
            /// <summary>
            /// Cache of Touch's non-public instance fields keyed by name, filled once by the static
            /// constructor.
            /// </summary>
            static Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
            /// <summary>
            /// Held as object so the struct stays boxed; SetValue then changes this box, whereas
            /// writing to an unboxed local copy would be lost.
            /// </summary>
            object touch = new Touch();

            static FakeTouch()
            {
                foreach (FieldInfo field in typeof(UnityEngine.Touch).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    fields.Add(field.Name, field);
                }
            }

            public float deltaTime
            {
                get { return ((UnityEngine.Touch)touch).deltaTime; }

                // Each setter depends on the engine's private field name; if that name is absent,
                // the dictionary lookup throws KeyNotFoundException.
                set { fields["m_TimeDelta"].SetValue(touch, value); }
            }

            public int tapCount
            {
                get { return ((UnityEngine.Touch)touch).tapCount; }

                set { fields["m_TapCount"].SetValue(touch, value); }
            }

            public TouchPhase phase
            {
                get { return ((UnityEngine.Touch)touch).phase; }

                set { fields["m_Phase"].SetValue(touch, value); }
            }

            public Vector2 deltaPosition
            {
                get { return ((UnityEngine.Touch)touch).deltaPosition; }

                set { fields["m_PositionDelta"].SetValue(touch, value); }
            }

            public int fingerId
            {
                get { return ((UnityEngine.Touch)touch).fingerId; }

                set { fields["m_FingerId"].SetValue(touch, value); }
            }

            public Vector2 position
            {
                get { return ((UnityEngine.Touch)touch).position; }

                set { fields["m_Position"].SetValue(touch, value); }
            }

            public Vector2 rawPosition
            {
                get { return ((UnityEngine.Touch)touch).rawPosition; }
                set { fields["m_RawPosition"].SetValue(touch, value); }
            }

            /// <summary>
            /// Unboxing returns a copy, so later changes to this FakeTouch do not alter touches
            /// already handed out.
            /// </summary>
            public Touch Create()
            {
                return (Touch)touch;
            }
        }

        public bool isUpdateTouches = true;
        private FakeTouch m_FakeTouch;
        private Touch[] m_LastTouches;
        private Touch[] m_Touches;

        void Update()
        {
            if (isUpdateTouches)
            {
                ImmediateGetTouches();
            }
            else
            {
                // While updates are off, touchCount reads 0 and TryGetFirstTouch fails;
                // m_LastTouches keeps its last value.
                m_Touches = null;
            }
        }

        public int touchCount
        {
            get
            {
                return m_Touches == null ? 0 : m_Touches.Length;
            }
        }
        public Touch[] GetTouches()
        {
            return m_Touches;
        }
        public void ImmediateGetTouches()
        {
            if (m_FakeTouch == null)
            {
                // A fresh FakeTouch is created on the first frame after a release, so no old
                // position carries over into the next press.
                m_FakeTouch = new FakeTouch();
            }
            if (Input.GetMouseButtonDown(0))
            {
                m_FakeTouch.phase = TouchPhase.Began;
                m_FakeTouch.deltaPosition = new Vector2(0, 0);
                m_FakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                m_FakeTouch.fingerId = 0;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_FakeTouch.phase = TouchPhase.Ended;
                Vector2 temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                // Delta is measured from the position stored on the previous frame. For example,
                // last frame at (100,100) and release at (130,140) gives delta (30,40).
                m_FakeTouch.deltaPosition = temp - m_FakeTouch.position;
                m_FakeTouch.position = temp;
                m_FakeTouch.fingerId = 0;
            }
            else if (Input.GetMouseButton(0))
            {
                m_FakeTouch.phase = TouchPhase.Moved;
                Vector2 temp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                m_FakeTouch.deltaPosition = temp - m_FakeTouch.position;
                // Movement under 0.01 pixels counts as Stationary, overriding the Moved phase set
                // above.
                m_FakeTouch.phase = m_FakeTouch.deltaPosition.magnitude < 0.01f ? TouchPhase.Stationary : TouchPhase.Moved;
                m_FakeTouch.position = temp;
                m_FakeTouch.fingerId = 0;
            }
            else
            {
                // With no button held the touch is dropped, so the next press starts again from
                // Began.
                m_FakeTouch = null;
            }


            if (m_FakeTouch != null)
            {
                m_Touches = new Touch[1];
                m_Touches[0] = m_FakeTouch.Create();
            }
            else
            {
                m_Touches = null;
            }

            // Only frames that have a touch replace m_LastTouches, so it keeps the most recent
            // input after release.
            if (m_Touches != null && m_Touches.Length > 0)
            {
                m_LastTouches = m_Touches;
            }
        }
        public Touch[] GetLastTouches()
        {
            return m_LastTouches;
        }

        public bool TryGetFirstTouch(out Touch touch)
        {
            if (m_Touches != null && m_Touches.Length > 0)
            {
                touch = m_Touches[0];
                return true;
            }
            // On failure, touch is a default Touch with all fields zeroed.
            touch = new Touch();
            return false;
        }

    }
}
