/*
 * Saves a RagdollController's puppet phase and writes it back on Restore, using -1 to mean no
 * phase was captured. Compare checks the phase before deferring to the base unit.
 */
using Assets.Scripts.Game.Theater.GameLogic;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataRagdollControllerUnit : TSceneDataComponentUnit
    {
        /// <summary>
        /// -1 marks that nothing was captured: Extract leaves it when the target is not a
        /// RagdollController, and Restore then skips the phase.
        /// </summary>
        public int pupperPhase = -1;
        public override void Extract(UnityEngine.Component target)
        {
            RagdollController ragdollComponent = target as RagdollController;
            if (ragdollComponent != null)
            {
                pupperPhase = ragdollComponent.puppetPhase;
            }
            base.Extract(target);
        }

        public override void Restore(UnityEngine.Component target)
        {
            RagdollController ragdollComponent = target as RagdollController;
            if (ragdollComponent != null && pupperPhase != -1)
            {
                ragdollComponent.puppetPhase = pupperPhase;
            }
            base.Restore(target);
        }

        public override bool Compare(UnityEngine.Component target)
        {
            RagdollController ragdollComponent = target as RagdollController;
            if (ragdollComponent)
            {
                if (pupperPhase != ragdollComponent.puppetPhase)
                {
                    return false;
                }
            }
            return base.Compare(target);
        }
    }
}
