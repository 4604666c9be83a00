// Stand-in for UnityEngine Animator: keeps parameters and the current state; Play/CrossFade/SetTrigger switch it; time advances each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal bool m_Loop;
        internal float m_Speed;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_Hash || h == fullPathHash;
        }
        public int shortNameHash { get { return m_Hash; } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + Animator.HashToName(m_Hash)); } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return m_Loop; } }
        public float speed { get { return m_Speed; } }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip { get { return m_Clip; } }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public float speed { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        // Stand-in configuration of a controller's states (scene/prefab data): length in seconds, loop, state entered when a
        // non-looping state ends (the exit transition). States not listed last 1 s and do not loop.
        [Serializable]
        public class StateDefinition
        {
            public string name;
            public float length = 1f;
            public bool loop;
            public string next;
            public string whenTrue;     // entered while this bool parameter is true (a transition condition)
        }

        private sealed class Parameter
        {
            public string name;
            public AnimatorControllerParameterType type;
            public float value;
        }

        private static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private string m_EntryState = "";
        [SerializeField] private StateDefinition[] m_States = new StateDefinition[0];
        [SerializeField] private float m_Speed = 1f;
        // Stand-in root motion: the clips move the body forward at m_RootMotionSpeed times this float parameter (none below 0).
        [SerializeField] private string m_RootMotionParameter = "";
        [SerializeField] private float m_RootMotionSpeed;

        private readonly Dictionary<int, Parameter> m_Params = new Dictionary<int, Parameter>();
        private readonly List<int> m_ParamOrder = new List<int>();
        private int m_StateHash;
        private bool m_StateSet;
        private float m_StateTime;

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public Vector3 deltaPosition
        {
            get { return string.IsNullOrEmpty(m_RootMotionParameter) ? Vector3.zero : transform.forward * (Mathf.Max(0f, GetFloat(m_RootMotionParameter)) * m_RootMotionSpeed * Time.deltaTime); }
        }
        /// <summary>
        /// layerIndex is ignored: the state is searched for only among this stub's state list.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            foreach (StateDefinition d in m_States)
            {
                if (d != null && StringToHash(d.name) == stateID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only parameters that have been set or reset appear, in order of first use and typed by
        /// the call that created them, whereas Unity lists the parameters declared in the
        /// controller.
        /// </summary>
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (int h in m_ParamOrder)
                {
                    Parameter p = m_Params[h];
                    list.Add(new AnimatorControllerParameter { name = p.name, type = p.type });
                }
                return list.ToArray();
            }
        }

        // CRC-32 of the name, as Unity hashes state and parameter names (stable across runs, saved in checkpoint data).
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (s_HashNames)
                s_HashNames[hash] = name;
            return hash;
        }

        internal static string HashToName(int hash)
        {
            string name;
            lock (s_HashNames)
                return s_HashNames.TryGetValue(hash, out name) ? name : "";
        }

        /// <summary>
        /// Setting or resetting an unknown name creates the parameter here, and reading one gives 0
        /// silently; Unity warns that a parameter the controller lacks does not exist.
        /// </summary>
        private Parameter Param(int hash, AnimatorControllerParameterType type)
        {
            Parameter p;
            if (!m_Params.TryGetValue(hash, out p))
            {
                p = new Parameter { name = HashToName(hash), type = type };
                m_Params[hash] = p;
                m_ParamOrder.Add(hash);
            }
            return p;
        }

        private float Value(int hash)
        {
            Parameter p;
            return m_Params.TryGetValue(hash, out p) ? p.value : 0f;
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Param(id, AnimatorControllerParameterType.Float).value = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }
        /// <summary>
        /// Damping here closes a fixed fraction deltaTime / dampTime of the gap (0 toward 1 with
        /// deltaTime 0.1 and dampTime 0.5 gives 0.2), whereas Unity runs the value through a
        /// smoothing filter.
        /// </summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            Parameter p = Param(id, AnimatorControllerParameterType.Float);
            p.value = dampTime <= 0f ? value : p.value + (value - p.value) * Mathf.Clamp01(deltaTime / dampTime);
        }
        public float GetFloat(string name) { return Value(StringToHash(name)); }
        public float GetFloat(int id) { return Value(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Param(id, AnimatorControllerParameterType.Int).value = value; }
        public int GetInteger(string name) { return (int)Value(StringToHash(name)); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Param(id, AnimatorControllerParameterType.Bool).value = value ? 1f : 0f; }
        public bool GetBool(string name) { return Value(StringToHash(name)) != 0f; }

        // The trigger is consumed at once by the transition to the state of the same name.
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            Param(id, AnimatorControllerParameterType.Trigger).value = 0f;
            Play(id, -1, 0f);
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Param(id, AnimatorControllerParameterType.Trigger).value = 0f; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        /// <summary>
        /// The layer argument is ignored, because this stub has one layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            EnsureState();
            bool same = m_StateHash == stateNameHash;
            m_StateHash = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime))
                m_StateTime = normalizedTime * Definition(stateNameHash).length;
            else if (!same)
                m_StateTime = 0f;
        }

        public void CrossFade(string stateName, float transitionDuration) { CrossFade(stateName, transitionDuration, -1, float.NegativeInfinity); }
        /// <summary>
        /// The state switches at once with no blend over transitionDuration, unlike Unity's
        /// cross-fade.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            StateDefinition def = Definition(m_StateHash);
            return new AnimatorStateInfo
            {
                m_Hash = m_StateHash,
                m_Length = def.length,
                m_Loop = def.loop,
                m_Speed = m_Speed,
                m_NormalizedTime = def.length > 0f ? m_StateTime / def.length : 0f
            };
        }

        /// <summary>
        /// A new clip named after the state is built on each call; Unity returns the state's actual
        /// clips with their weights.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            EnsureState();
            StateDefinition def = Definition(m_StateHash);
            AnimationClip clip = new AnimationClip { name = def.name, length = def.length, isLooping = def.loop };
            return new[] { new AnimatorClipInfo { m_Clip = clip } };
        }

        public void Update(float deltaTime)
        {
            EnsureState();
            m_StateTime += deltaTime * m_Speed;
            StateDefinition def = Definition(m_StateHash);
            if (!def.loop && !string.IsNullOrEmpty(def.next) && m_StateTime >= def.length)
                Play(StringToHash(def.next), -1, 0f);
            foreach (StateDefinition d in m_States)
            {
                if (d != null && !string.IsNullOrEmpty(d.whenTrue) && GetBool(d.whenTrue) && StringToHash(d.name) != m_StateHash)
                {
                    Play(StringToHash(d.name), -1, 0f);
                    break;
                }
            }
        }

        // Scripts handling root motion get OnAnimatorMove each frame (deltaPosition from the stand-in root motion settings).
        internal override void EngineTick()
        {
            Update(Time.deltaTime);
            if (m_Controller == null)
                return;
            foreach (Component c in gameObject.m_Components.ToArray())
            {
                if (c is MonoBehaviour && c.m_EnabledState && !c.m_Destroyed)
                    Engine.Call(c, "OnAnimatorMove");
            }
        }

        private void EnsureState()
        {
            if (m_StateSet)
                return;
            m_StateSet = true;
            string entry = !string.IsNullOrEmpty(m_EntryState) ? m_EntryState : (m_States != null && m_States.Length > 0 ? m_States[0].name : "");
            m_StateHash = StringToHash(entry);
            m_StateTime = 0f;
        }

        private StateDefinition Definition(int hash)
        {
            if (m_States != null)
            {
                foreach (StateDefinition d in m_States)
                {
                    if (d != null && StringToHash(d.name) == hash)
                        return d;
                }
            }
            return new StateDefinition { name = HashToName(hash) };
        }
    }
}
