/*
 * Keeps a static registry of enabled jump platforms, each holding lines from a start point to
 * candidate end points, and lets a platform snap back to the local pose it had in Awake. Platforms
 * join the list in OnEnable and leave it in OnDisable, so the list holds only enabled ones. The
 * Contains check stops a platform from being listed twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Passageway.GameLogic
{
    /// <summary>
    /// 可跳跃平台：每条连线从起跳点跳到第一个激活的落点
    /// </summary>
    public class JumpTransPlatform : MonoBehaviour
    {
        [Serializable]
        public class LinkLine
        {
            public Transform startPoint;
            public Transform[] endPoint = new Transform[0];
        }

        /// <summary>
        /// Static, so it is shared across scenes; the getter hands out this live list, not a copy,
        /// and changing it changes the registry.
        /// </summary>
        private static List<JumpTransPlatform> jumpTransPlatforms = new List<JumpTransPlatform>();

        public static List<JumpTransPlatform> GetJumpTransPlatformList()
        {
            return jumpTransPlatforms;
        }

        public LinkLine[] jumpPoint = new LinkLine[0];

        private Vector3 m_InitPosition;
        private Quaternion m_InitRotation;

        void Awake()
        {
            // Stored in local space, so ResetPlatform restores the pose relative to the current
            // parent.
            m_InitPosition = transform.localPosition;
            m_InitRotation = transform.localRotation;
        }

        void OnEnable()
        {
            if (!jumpTransPlatforms.Contains(this))
            {
                jumpTransPlatforms.Add(this);
            }
        }

        void OnDisable()
        {
            jumpTransPlatforms.Remove(this);
        }

        /// <summary>
        /// 恢复平台初始位置
        /// </summary>
        public void ResetPlatform()
        {
            transform.localPosition = m_InitPosition;
            transform.localRotation = m_InitRotation;
        }
    }
}
