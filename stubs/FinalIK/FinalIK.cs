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
        // An event at a time of the interaction sends its messages (function name to the recipient, with this object's transform).
        [System.Serializable]
        public class Message
        {
            public string function;
            public GameObject recipient;
        }

        [System.Serializable]
        public class InteractionEvent
        {
            public float time;
            public Message[] messages = new Message[0];
        }

        public InteractionEvent[] events = new InteractionEvent[0];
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
            m_Times[effectorType] = 0f;
            return true;
        }

        private readonly Dictionary<FullBodyBipedEffector, float> m_Times = new Dictionary<FullBodyBipedEffector, float>();

        // Advances each running interaction and fires the events whose time has come; it ends after its last event.
        internal override void EngineTick()
        {
            foreach (FullBodyBipedEffector effector in new List<FullBodyBipedEffector>(m_Interactions.Keys))
            {
                InteractionObject obj = m_Interactions[effector];
                float from = m_Times[effector], to = from + Time.deltaTime, last = 0f;
                m_Times[effector] = to;
                foreach (InteractionObject.InteractionEvent e in obj.events)
                {
                    last = Mathf.Max(last, e.time);
                    if (e.time >= from && e.time < to)
                    {
                        foreach (InteractionObject.Message m in e.messages)
                        {
                            Engine.SendMessageToAll(m.recipient != null ? m.recipient : obj.gameObject, m.function, obj.transform);
                        }
                    }
                }
                if (to > last)
                {
                    m_Interactions.Remove(effector);
                }
            }
        }
    }
}
