/*
 * When active, each frame checks whether the first touch is in the chosen phase and, if a ray from
 * the main camera through it hits the target collider, forces the target PlayMaker state machine
 * into a fixed state.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    using Assets.Scripts.Common;
    using UnityEngine;

    public class PlayMakerDispatch : MonoBehaviour
    {
        private Collider m_Collider;

        private PlayMakerFSM m_PlayMakerFSM;

        public GameObject colliderTarget;

        public GameObject playmakerTarget;

        public TouchPhase touchPhase;

        public bool isActive;

        private void Awake()
        {
            // Both components are looked up once here, so the target objects must already be
            // assigned and carry a collider and a state machine.
            this.m_Collider = this.colliderTarget.GetComponent<Collider>();
            this.m_PlayMakerFSM = this.playmakerTarget.GetComponent<PlayMakerFSM>();
        }

        private void Update()
        {
            if (!this.isActive)
            {
                return;
            }

            Touch[] touches = TCrossPlatformInput.instance.GetTouches();
            // Only the first touch is looked at, so other fingers are ignored.
            if (touches != null && touches.Length > 0 && touches[0].phase == this.touchPhase)
            {
                Ray ray = Camera.main.ScreenPointToRay(touches[0].position);
                RaycastHit raycastHit;
                // This tests only the cached collider within 100 units, so other objects in front
                // of it do not block the hit.
                if (this.m_Collider.Raycast(ray, out raycastHit, 100f))
                {
                    this.m_PlayMakerFSM.SetState("TOS START");
                }
            }
        }
    }
}
