/*
 * Sound configs are tagged with AudioEffectType values; Awake folds each config's tags into a bit
 * mask, and lookups match against those masks.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace TOSSystem
{
    [System.Serializable]
    public class AudioConfigData
    {
        public AudioEffectType[] soundTypes;
        public GameObject soundObject;
        public string soundEventName;

        [HideInInspector]
        public int soundTypeFlag;
    }

    public class AudioEffectData : MonoBehaviour
    {
        public AudioConfigData[] audios;

        void Awake()
        {
            for (int i = 0; i < audios.Length; i++)
            {
                int flag = 0;
                int types = audios[i].soundTypes.Length;
                for (int j = 0; j < types; j++)
                    flag |= 1 << (int)audios[i].soundTypes[j];
                audios[i].soundTypeFlag = flag;
            }
        }

        public AudioConfigData GetAudioConfigData(int typesFlag)
        {
            for (int i = 0; i < audios.Length; i++)
            {
                // Returns the first config, in array order, that shares any bit with typesFlag, or
                // null when none match.
                if ((typesFlag & audios[i].soundTypeFlag) != 0)
                    return audios[i];
            }
            return null;
        }
    }
}
