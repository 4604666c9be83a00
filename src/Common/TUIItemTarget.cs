/*
 * Holds inspector-set pairs of target names and state names and, in Awake, splits them into two
 * lists that share indices. CheckTarget tests whether a name is listed, TargetNameIndexOf finds
 * its position, and stateNameAt reads the state at that position. The state paired with a target
 * is therefore stateNameAt(TargetNameIndexOf(name)).
 */
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts.Common
{
    public class TUIItemTarget : MonoBehaviour
    {
        [System.Serializable]
        public class TargetNameAndStateName
        {
            public string targetName;
            public string stateName;
        }

        /// <summary>
        /// Filled in the same order from the same entries, so index i in both lists refers to one
        /// pair.
        /// </summary>
        private List<string> targetNames;
        private List<string> stateNames;
        public List<TargetNameAndStateName> targetNameAndStateNameList;

        public PlayMakerFSM playMakerFSM;

        void Awake()
        {
            targetNames = new List<string>();
            stateNames = new List<string>();
            // targetNameAndStateNameList must be non-null when Awake runs.
            for (int i = 0; i < targetNameAndStateNameList.Count; i++)
            {
                targetNames.Add(targetNameAndStateNameList[i].targetName);
                stateNames.Add(targetNameAndStateNameList[i].stateName);
            }
        }

        // 用于icon检查target
        public bool CheckTarget(string aname)
        {
            // A null name returns false without searching.
            if (aname != null && targetNames.Contains(aname))
            {
                return true;
            }
            return false;
        }

        // 获取状态名列表元素
        public string stateNameAt(int index)
        {
            // Example: with three pairs, index 2 returns the third state and index 3 returns null.
            return index < stateNames.Count ? stateNames[index] : null;
        }

        // 获取targetName的索引
        public int TargetNameIndexOf(string targetName)
        {
            // Returns -1 when the name is absent, and the first match when a name is repeated.
            return targetNames.IndexOf(targetName);
        }
    }
}
