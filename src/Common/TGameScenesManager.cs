/*
 * Holds inspector-set version numbers, scene name lists and unlock and watermark flags, and
 * formats the save-data version from the current version fields.
 */
namespace  Assets.Scripts.Common
{
    using UnityEngine;

    public class TGameScenesManager : MonoBehaviour
    {
        public int majorVersion = 1;
        public int minorVersion;

        /// <summary>  current saving save version code </summary>
        [HideInInspector]
        public int saveVersion;

        [HideInInspector]
        public int curMajorVersion = 1;
        [HideInInspector]
        public int curMinorVersion ;

        public string[] activeSceneNames = new string[0];
        public string[] totalSceneNames = new string[0];

        public bool unlockAllScenes;
        public bool watermark;

        /// <summary> 
        /// get save data version string
        /// </summary>
        public string GetSaveDataVersion()
        {
            // With curMajorVersion 1, curMinorVersion 2 and saveVersion 37 this gives 1.2.00037;
            // D5 pads to at least five digits.
            return $"{curMajorVersion}.{curMinorVersion}.{saveVersion:D5}";
        } 
    }
}
