/*
 * Holds serialized data only and runs no code; both arrays start empty, and each link's direction
 * comes from LinkDirType.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// 手柄在控制器之间切换的方向链接：每个方向可链接到的控制器（按优先顺序）
    /// </summary>
    public class ControllerShiftLinkData : MonoBehaviour
    {
        [Serializable]
        public class ControllerLink
        {
            public LinkDirType type;
            public BaseController[] controllers = new BaseController[0];
        }

        /// <summary>
        /// 左右方向使用默认的水平循环切换
        /// </summary>
        public bool defaultHorizontalShift;
        public ControllerLink[] controllerLinks = new ControllerLink[0];
    }
}
