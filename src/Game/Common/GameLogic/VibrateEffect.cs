/*
 * Between StartVibrate and EndVibrate, shakes this object by a fresh random offset each LateUpdate
 * and tracks that offset. Each frame then replaces the last offset instead of adding to it,
 * distance is measured from the unshaken position, and EndVibrate can take the offset away again.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// 摄像机震动：离震源越近振幅越大
    /// </summary>
    public class VibrateEffect : MonoBehaviour
    {
        public float amplitude = 0.05f;
        public float attenuationDist = 10.0f;

        private bool m_Vibrating;
        private Vector3 m_SourcePosition;
        private Vector3 m_Offset = Vector3.zero;

        public void StartVibrate(Vector3 sourcePosition)
        {
            m_SourcePosition = sourcePosition;
            m_Vibrating = true;
        }

        public void EndVibrate()
        {
            m_Vibrating = false;
            transform.position -= m_Offset;
            m_Offset = Vector3.zero;
        }

        void LateUpdate()
        {
            if (!m_Vibrating)
            {
                return;
            }
            float dist = (transform.position - m_Offset - m_SourcePosition).magnitude;
            // Falls off linearly: with amplitude 0.05 and attenuationDist 10, a source 4 away
            // gives 0.05 × (1 − 0.4) = 0.03, and at 10 or beyond the scale is 0.
            float scale = amplitude * Mathf.Clamp01(1.0f - dist / attenuationDist);
            Vector3 newOffset = new Vector3(Random.Range(-scale, scale), Random.Range(-scale, scale), Random.Range(-scale, scale));
            // Adding the difference swaps last frame's offset for the new one and keeps any other
            // movement made this frame.
            transform.position += newOffset - m_Offset;
            m_Offset = newOffset;
        }
    }
}
