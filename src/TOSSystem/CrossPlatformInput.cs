/*
 * Builds a per-frame touch snapshot that merges real touches with a touch faked from the left
 * mouse button, so touch-driven code also works with a mouse. ImmediateGetTouches must run each
 * frame to refresh the snapshot; GetTouches and touchCount only read the array it stored.
 * GetLastTouches keeps the last non-empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TOSSystem
{
    public class CrossPlatformInput : MonoBehaviour
    {

        private static Touch[] m_Touches = new Touch[0];
        /// <summary>
        /// Carries the mouse touch between frames so deltaPosition can be measured. It is null
        /// while the button is up.
        /// </summary>
        private static FakeTouch mFakeTouch;
        private static List<Touch> mLastTouches;

        public static int touchCount
        {
            get
            {
                return GetTouches().Length;
            }
        }

        public static Touch[] GetTouches()
        {
            return m_Touches;
        }

        public static void ImmediateGetTouches()
        {
            List<Touch> touches = new List<Touch>();
            touches.AddRange(Input.touches);
            if (mFakeTouch == null)
            {
                mFakeTouch = new FakeTouch();
            }
            if (Input.GetMouseButtonDown(0))
            {
                mFakeTouch.phase = TouchPhase.Began;
                mFakeTouch.deltaPosition = new Vector2(0, 0);
                mFakeTouch.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                mFakeTouch.fingerId = 0;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                mFakeTouch.phase = TouchPhase.Ended;
                Vector2 newPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                mFakeTouch.deltaPosition = newPos - mFakeTouch.position;
                mFakeTouch.position = newPos;
                mFakeTouch.fingerId = 0;
            }
            else if (Input.GetMouseButton(0))
            {
                mFakeTouch.phase = TouchPhase.Moved;
                Vector2 newPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                mFakeTouch.deltaPosition = newPos - mFakeTouch.position;
                // Overwrites Moved: less than 0.01 pixels of motion reports Stationary.
                mFakeTouch.phase = (mFakeTouch.deltaPosition.magnitude < 0.01 ? TouchPhase.Stationary : TouchPhase.Moved);
                mFakeTouch.position = newPos;
                mFakeTouch.fingerId = 0;
            }
            else
            {
                // After the Ended frame the fake touch is dropped, so the next press starts fresh
                // with Began.
                mFakeTouch = null;
            }
            if (mFakeTouch != null)
            {
                touches.Add(mFakeTouch.Create());
            }
            if (touches.Count > 0)
            {
                // Frames with no touches leave this alone, so it holds the touches of the last
                // frame that had any.
                mLastTouches = touches;
            }
            m_Touches = touches.ToArray();
        }
        public static List<Touch> GetLastTouches()
        {
            return mLastTouches;
        }
    }
}
