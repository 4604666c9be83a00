/*
 * Marks a screen area for a hint and reacts when the mouse cursor, dragging a bag item, enters or
 * leaves it. Touch events are tested against the area's rect only under keyboard input while the
 * toggle item manager has an item in hand, and only a change between inside and outside triggers
 * an action. Entering selects the matching second-interact object, or for a common hint makes this
 * object's TUIItemTarget the drop target, while leaving clears that target. OnTouch ignores the
 * area until SetSecondInteractObject has linked an active object.
 */
using Assets.Scripts.Game.Common.GameLogic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
    public class UIHintAndInteractHintData : MonoBehaviour
    {
        private TSecondInteractObject m_SecondInteractObject;
        private GameObject m_HintGameObject;
        private GameObject m_InteractHintGameObject;
        private RectTransform m_RectTransform;
        /// <summary>
        /// When set, the area shows as a half-transparent green overlay instead of fully
        /// transparent. It is read only in Awake.
        /// </summary>
        public bool debug;
        // 鼠标是否被选中
        private bool m_IsContained = false;

        public void Clear()
        {
            // Resets the link and the hover state, so the next entry after a new
            // SetSecondInteractObject fires again.
            m_SecondInteractObject = null;
            m_HintGameObject = null;

            m_IsContained = false;
        }

        void Awake()
        {
            // Registered in Awake and removed in OnDestroy, so the area listens for as long as it
            // exists.
            TMonoSingleton<TEventManager>.GetInstance().RegisterEventListener(TGameObjEventType.EventType_TouchEvent, OnTouch);

            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.color = debug ? new Color(0, 1, 0, 0.5f) : new Color(0, 0, 0, 0);
            }
        }

        // Use this for initialization
        void Start()
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        void OnDestroy()
        {
            TMonoSingleton<TEventManager>.GetInstance().UnRegisterEventListener(TGameObjEventType.EventType_TouchEvent, OnTouch);
        }

        public void SetSecondInteractObject(TSecondInteractObject secondInteractObject, GameObject hintGameObject, GameObject interactHintGameObject)
        {
            m_SecondInteractObject = secondInteractObject;
            m_HintGameObject = hintGameObject;
            m_InteractHintGameObject = interactHintGameObject;
        }

        private void OnTouch(TGameObjEvent param)
        {
            if (m_SecondInteractObject == null || m_SecondInteractObject.GetComponent<TSecondInteractObject>() == null || !m_SecondInteractObject.GetComponent<TSecondInteractObject>().isActive)
                return;

            TouchEvent touchEvent = param as TouchEvent;
            if (touchEvent != null && touchEvent.touches.Length > 0 && TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Keyboard && TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseMoving)
            {
                // The hit test uses the rect itself with the UI camera, not raycasts against the
                // image.
                bool contained = RectTransformUtility.RectangleContainsScreenPoint(m_RectTransform, touchEvent.touches[0].position, TMonoSingleton<TUIManager>.instance.uiCamera);
                // Edge-triggered: only a change between inside and outside acts, so keeping the
                // cursor inside fires once.
                if (contained != m_IsContained)
                {
                    if (contained)
                    {
                        m_IsContained = true;
                        HintEnterAction();
                    }
                    else
                    {
                        m_IsContained = false;
                        HintExitAction();
                    }
                }
            }
        }

        private void HintExitAction()
        {
            // The target is cleared only while a second-interact manager is current.
            if (TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager != null)
            {
                TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseOverItemTarget = null;
            }
        }

        private void HintEnterAction()
        {
            TSecondInteractObjectManager secondInteractObjectManager = TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager;
            // Ignored when the manager is inactive or frozen.
            if (secondInteractObjectManager != null && secondInteractObjectManager.isActive && !secondInteractObjectManager.isFreeze)
            {
                bool secelted = false;
                for (int i = 0; i < secondInteractObjectManager.secondInteractObjects.Count; i++)
                {
                    TSecondInteractObject secondInteractObject = secondInteractObjectManager.secondInteractObjects[i];
                    // Only the first object whose hint matches this area is handled.
                    if (secondInteractObject.hintController.hintGameObj == m_HintGameObject)
                    {
                        if (!secondInteractObject.hintController.isCommon)
                        {
                            // A non-common hint is selected through the manager. The flag stays
                            // false, so the loop below also unselects the other objects.
                            secondInteractObjectManager.SelectInteractObject(i, true);
                        }
                        else // 道具
                        {
                            // A common hint makes the hovered area the drop target, and the other
                            // objects keep their selection state.
                            secelted = true;
                            TUIItemTarget uiItemTarget = m_SecondInteractObject.GetComponent<TUIItemTarget>();
                            if (uiItemTarget != null)
                            {
                                TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseOverItemTarget = uiItemTarget;
                            }
                            else
                            {
                                Debug.LogError(m_SecondInteractObject.name + " 没有 TUIItemTarget");
                            }                            
                        }
                        break;
                    }
                }

                // Unselects every object whose hint is not this area. The matched object keeps the
                // selection made above.
                if (!secelted)
                {
                    for (int i = 0; i < secondInteractObjectManager.secondInteractObjects.Count; i++)
                    {
                        TSecondInteractObject secondInteractObject = secondInteractObjectManager.secondInteractObjects[i];
                        if (secondInteractObject.hintController.hintGameObj != m_HintGameObject)
                        {
                            secondInteractObject.Unselected();
                        }
                    }
                }
            }
        }
    }
}
