// Stand-in for UnityEngine audio: the UnityEngine.Audio namespace. No sound.
namespace UnityEngine.Audio
{
    // The project imports UnityEngine.Audio (AudioEffectData.cs) without using a type from it; the mixer asset stands for the namespace.
    public class AudioMixer : Object
    {
        public AudioMixer() { }
    }
}
