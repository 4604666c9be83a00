/*
 * Plays sound keys sent by animation events through the TSoundRelationship singleton, except keys
 * on a list that other code edits at runtime.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.Sound;

namespace Assets.Scripts.TOSWwise.AnimationEvent
{
    /// <summary>
    /// 动画事件播放声音key，例外列表中的key不播放
    /// </summary>
    public class TPlayWwiseKey : MonoBehaviour
    {
        private List<string> m_ExceptionKeys = new List<string>();

        public void AddExceptionKey(string key)
        {
            m_ExceptionKeys.Add(key);
        }

        public void RemoveExceptionKey(string key)
        {
            // List.Remove drops only the first match, so a key added twice stays excepted until it
            // is removed twice.
            m_ExceptionKeys.Remove(key);
        }

        /// <summary>
        /// 动画事件调用
        /// </summary>
        public void PlayWwiseKey(string key)
        {
            if (!m_ExceptionKeys.Contains(key))
            {
                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(key);
            }
        }
    }
}
