// Stand-in for Final IK: IK components that keep their weights, targets and started interactions (no solving).
using System.Collections.Generic;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public enum FullBodyBipedEffector
    {
        LeftHand
    }

    [System.Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
    }

    [System.Serializable]
    public class IKSolverFullBodyBiped
    {
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }

    public class GrounderFBBIK : MonoBehaviour
    {
    }

    public class LookAtIK : MonoBehaviour
    {
    }

    public class InteractionObject : MonoBehaviour
    {
    }

    public class InteractionSystem : MonoBehaviour
    {
        private readonly Dictionary<FullBodyBipedEffector, InteractionObject> m_Interactions = new Dictionary<FullBodyBipedEffector, InteractionObject>();

        // Starts the interaction of the effector with the object; refused while another is running unless interrupt.
        public bool StartInteraction(FullBodyBipedEffector effectorType, InteractionObject interactionObject, bool interrupt)
        {
            if (interactionObject == null || (!interrupt && m_Interactions.ContainsKey(effectorType)))
            {
                return false;
            }
            m_Interactions[effectorType] = interactionObject;
            return true;
        }
    }
}
