/*
 * Manages one scene object's floating hint through TUIManager's uiHintsManager. The hint shows
 * either as its own hintType with no offset or, after SetCommon(true, …), as CommonInteractObject
 * with the stored offsets. Between Start and OnDestroy it listens for the show-interest-hints
 * event and re-evaluates visibility from showHint and enableHintController. ShowHint requests a
 * hint object only when none is held and frees it when hiding, so repeated show calls reuse one
 * object.
 */
using Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// UI提示Hints
    /// 这些提示是挂在场景对象上的
    /// </summary>
    public class UIHintController : BaseHintController
    {
        public Transform hintTrans; 
        public UIHintType hintType = UIHintType.NormalObject;
        public GameObject hintGameObj;
        public float RectWidth = 120;
        public bool isCommon { get; private set; }
        private float m_OffsetX;
        private float m_OffsetY;


        /// <summary>
        /// Only stores the values; they take effect the next time a hint object is requested,
        /// because an existing hintGameObj is left as it is.
        /// </summary>
        public void SetCommon(bool common, float offsetX, float offsetY)
        {
            isCommon = common;
            m_OffsetX = offsetX;
            m_OffsetY = offsetY;
        }

        private void Start()
        {
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_ShowInterestHints, OnShowInterestHints);
        }

        private void OnDestroy()
        {
            TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_ShowInterestHints, OnShowInterestHints);
        }

        private void OnShowInterestHints(TGameObjEvent eventData)
        {
            _ShowHint(showHint && enableHintController, true);
        }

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

            // 如果是兴趣点，则判断是否该显示兴趣点。
            if (hintType == UIHintType.NormalObject && !TUIManager.instance.showInterectHints)
            {
                // NormalObject hints are interest points and stay hidden while
                // TUIManager.showInterectHints is off, even when asked to show; other types ignore
                // that switch.
                visible = false;
            }

            if (visible)
            {
                if (hintGameObj == null)
                {
                    if(hintTrans == null)
                    {
                        // Without an explicit anchor the hint follows this object's own transform;
                        // TSecondInteractObject.Update positions its icon panel from this same
                        // hintTrans.
                        hintTrans = transform;
                    }
                    hintGameObj = hints.RequestObject(hintTrans);
                    UIHintType uiHintType = hintType;
                    if (isCommon) { 
                        uiHintType = UIHintType.CommonInteractObject;
                    }
                    Vector2 offset;
                    if(isCommon)
                    {
                        offset = new Vector2(m_OffsetX, m_OffsetY);
                    }
                    else
                    {
                        offset = Vector2.zero;
                    }
                    hints.ShowObject(hintGameObj, uiHintType, offset, RectWidth);
                }
            }
            else
            {
                if (hintGameObj != null)
                {
                    hints.FreeObject(hintGameObj);
                    hintGameObj = null;
                }
            }

            // Returns the visibility after the interest-point override, so a suppressed
            // NormalObject hint reports false.
            return visible;
        }
    }
}
