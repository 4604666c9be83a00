/*
 * Tracks whether the pointer is over this hint's rectangle and, while the bag's item manager
 * reports mouse movement, publishes the matching TUIItemTarget as the hovered item. Awake
 * subscribes OnTouch to touch events and OnDestroy removes it again. OnTouch tests the first touch
 * against the rect with the UI camera and calls PointerEnter or PointerExit only when the result
 * differs from isContained. Those two methods act only in keyboard input mode, while the bag
 * interaction is active, and when the current interaction object's hint controller points back at
 * this GameObject.
 */
using Assets.Scripts.Game.Common.GameLogic; using UnityEngine;
namespace Assets.Scripts.Common
{
    public class TUIHintData : MonoBehaviour
    {
        private RectTransform m_RectTransform;

        /// <summary>
        /// Last hit-test result; enter and exit fire only on a change, so repeated events inside
        /// the rect do not set the target again.
        /// </summary>
        private bool isContained = false;

        /// <summary>
        /// When false, Awake hides the direct child named "Image", so the prefab needs that child.
        /// </summary>
        public bool debug = false;

        void Awake()
            {
                // Paired with the unregistration in OnDestroy so the event manager keeps no
                // callback to a destroyed component.
                TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_TouchEvent, OnTouch);
                m_RectTransform = GetComponent<RectTransform>();

            if (!debug)
            {
                transform.Find("Image").gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_TouchEvent, OnTouch);
        }

        void OnTouch (TGameObjEvent param)
        {
            TouchEvent touchEvent = param as TouchEvent;
            // Other event types and events with no touches are ignored, and only the first touch
            // is hit-tested.
            if (touchEvent!=null&&touchEvent.touches.Length>0)
            {
                if(TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Keyboard)
                {
                    return;
                }

                // While mouseMoving is false, isContained is not updated, so an enter or exit made
                // in that time is noticed on the next moving event.
                if(!TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseMoving)
                {
                    return;
                }

                // Example: the pointer moves from outside into the rect, so cont is true and
                // isContained is false, which calls PointerEnter and sets the flag; the next event
                // inside the rect makes no call.
                bool cont = RectTransformUtility.RectangleContainsScreenPoint(m_RectTransform, touchEvent.touches[0].position,TMonoSingleton<TUIManager>.instance.uiCamera);
                if(cont != isContained)
                {
                    if(cont)
                    {
                        isContained = true;
                        PointerEnter();
                    }
                    else
                    {
                        isContained = false;
                        PointerExit();
                    }
                }
            }
        }

        // 鼠标取Item时 光标悬浮状态下退出再进入会刷新相关信息
        public void PointerEnter()
        {
            if(TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Keyboard)
            {
                return;
            }

            if (TMonoSingleton<TInteractManager>.instance.CurrentActiveInteractType == InteractHintType.Bag)
            {
                TUICommonHintController uiCommonHintController = TMonoSingleton<TInteractManager>.instance.CurrentFirstInterGameObject.GetComponent<TUICommonHintController>();
                // The identity check means only the hint owned by the current interaction object
                // can set the hovered target.
                if (uiCommonHintController != null && uiCommonHintController.hintGameObj == gameObject)
                {
                    TUIItemTarget ituiTarget = uiCommonHintController.gameObject.GetComponent<TUIItemTarget>();
                    if (ituiTarget != null)
                    {
                        // If the controller's object has no TUIItemTarget, the previous hovered
                        // target is left unchanged.
                        TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseOverItemTarget = ituiTarget;
                    }
                }
            }
        }

        public void PointerExit()
        {
            if(TPrefabSingleton<TInputManager>.instance.inputType != TInputManager.InputType.Keyboard)
            {
                return;
            }

            if (TMonoSingleton<TInteractManager>.instance.CurrentActiveInteractType == InteractHintType.Bag)
            {
                TUICommonHintController uiCommonHintController = TMonoSingleton<TInteractManager>.instance.CurrentFirstInterGameObject.GetComponent<TUICommonHintController>();
                if (uiCommonHintController != null && uiCommonHintController.hintGameObj == gameObject)
                {
                    // Cleared under the same ownership check, so leaving a hint that no longer
                    // belongs to the current interaction object does not erase another hint's
                    // target.
                    TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseOverItemTarget = null;
                }
            }
        }
    }
}
