/*
 * Save header recording the version, the current scene and key, a hash, and the ordered list of
 * unlocked scene names. AddUnlockSceneName compares names with ordinal string equality.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Common
{
    public class TSceneDataUnlockHeader
    {
        public string version;
        public string curSceneName;
        public string curKeyName;
        public List<string> unlockSceneNames = new List<string>();
        public string hash;
        public TSceneDataUnlockHeader()
        {
            hash = string.Empty;
        }
        public void AddUnlockSceneName(string sceneName)
        {
            bool isContain = false;
            foreach (var item in unlockSceneNames)
            {
                if (item == sceneName)
                {
                    isContain = true;
                    break;
                }
            }
            if (!isContain)//防止重复加入
            {
                unlockSceneNames.Add(sceneName);
            }
        }
    }
}
