/*
 * Shows a common-interact hint for its object through TUIManager's uiHintsManager. Making it
 * visible requests a hint object anchored to this transform and shows it as CommonInteractObject,
 * OffsetY units up and RectWidth wide; hiding it frees that object and drops the reference.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// UI提示Hints
    /// 这些提示是挂在场景对象上的
    /// </summary>
    public class TUICommonHintController : BaseHintController
    {
        [HideInInspector] public GameObject hintGameObj;

        /// <summary>
        /// 提示出现的 ，显示才有效
        /// </summary>
        public float OffsetY = 100;
        public float RectWidth = 120;

        /// <summary>
        /// 是否可以显示提示
        /// </summary>
        /// <returns>是否处理完成</returns>
        protected override bool ShowHint(bool visible)
        {
            var instance = TUIManager.instance;
            if (instance == null)
                return false;

            TUIHintsManager hints = instance.uiHintsManager;
            if (hints == null)
                return false;

            if (visible)
            {
                hintGameObj = hints.RequestObject(transform);
                hints.ShowObject(hintGameObj, UIHintType.CommonInteractObject, new Vector2(0, OffsetY), RectWidth);
            }
            else
            {
                hints.FreeObject(hintGameObj);
                hintGameObj = null;
            }

            // Returns false when TUIManager or its hint manager is missing; otherwise it echoes
            // the requested visibility.
            return visible;
        }
    }
}
