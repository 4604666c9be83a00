/*
 * Defines a record of the current level, level point and last passed level names. Also defines a
 * singleton that keeps a list of cut-scene completion notification strings, which callers add,
 * query and remove by value.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class TPassedLevelsEntity
    {
        public string currentLevelName = null;
        public string currentLevelPointName = null;
        public string lastPassedLevelName = null;
    }

    public class TPlayMakerManager : TMonoSingleton<TPlayMakerManager>
    {
        /// <summary>
        /// Duplicates are allowed, and Remove drops only the first match, so Contains can still be
        /// true after one removal.
        /// </summary>
        public List<string> m_CutSceneTimelineNotification;
        void Awake()
        {
            m_CutSceneTimelineNotification = new List<string>();
        }

        public bool ContainNotifictionCutSceneComplete(string notification)
        {
            return m_CutSceneTimelineNotification.Contains(notification);
        }

        public void notifictionCutSceneComplete(string notification)
        {
            m_CutSceneTimelineNotification.Add(notification);
        }

        public void removeNotifictionCutSceneComplete(string notification)
        {
            m_CutSceneTimelineNotification.Remove(notification);
        }
    }
}
