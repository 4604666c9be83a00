/*
 * A phase write switches the Animator and every active Rigidbody on this object and its children
 * together, so animation and physics do not both move the bodies. Bodies are fetched on each
 * write.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Theater.GameLogic
{
    // 木偶状态：0 由动画驱动，其余阶段交给物理（布娃娃）
    public class RagdollController : MonoBehaviour
    {
        public Animator animator;

        private int m_PuppetPhase;

        public int puppetPhase
        {
            get { return m_PuppetPhase; }
            set
            {
                m_PuppetPhase = value;
                bool animated = value == 0;
                if (animator != null)
                {
                    animator.enabled = animated;
                }
                foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
                {
                    body.isKinematic = animated;
                }
            }
        }
    }
}
