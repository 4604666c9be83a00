// Stand-in for UnityEngine audio: AudioClip placeholder with a length, the UnityEngine.Audio namespace. No sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        public AudioClip() { }
        public float length { get { return m_Length; } }
    }

}

namespace UnityEngine.Audio
{
    // The project imports UnityEngine.Audio (AudioEffectData.cs) without using a type from it; the mixer asset stands for the namespace.
    public class AudioMixer : Object
    {
        public AudioMixer() { }
    }
}
