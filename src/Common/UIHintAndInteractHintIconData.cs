/*
 * Makes an invisible UI rectangle stand in for a second-interaction object's hint icons, turning
 * pointer events over it into selection, highlight and bag mouse-over changes.
 * SetSecondInteractObject binds the object and its hint and interact-hint GameObjects, and Clear
 * drops them; the pointer handlers read these bindings. Entering runs the hint step (select the
 * matching entry in the current second-interaction manager, or set the bag's mouse-over target for
 * a common hint) and then enlarges and animates the interact hint; leaving undoes both in reverse
 * order. Pointer down and up are passed on to the interact hint's TInteractHintData.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Common;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{
    public class UIHintAndInteractHintIconData : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Object bound by SetSecondInteractObject; for a common hint its TUIItemTarget becomes the
        /// bag's mouse-over target, and the unfreeze handler reads whether its GameObject is
        /// active.
        /// </summary>
        private TSecondInteractObject m_SecondInteractObject;


        private GameObject m_HintGameObject;
        private GameObject m_InteractHintGameObject;

        /// <summary>
        /// Last known pointer-inside state, set by the enter and exit handlers and recomputed from
        /// the mouse position after an unfreeze.
        /// </summary>
        private bool m_Inside;

        /// <summary>
        /// Read only in Awake, so it must be set before the component wakes to change the image
        /// tint.
        /// </summary>
        public bool debug = false;

        public void Clear()
        {
            this.m_SecondInteractObject = null;
            this.m_HintGameObject = null;
            this.m_InteractHintGameObject = null;
        }

        private void Awake()
        {
            // An Image with zero alpha stays invisible but still takes part in UI raycasts, so the
            // pointer handlers keep firing; debug mode tints it half-transparent blue to show the
            // hit area.
            var img = GetComponent<UnityEngine.UI.Image>();
            if (img != null)
            {
                img.color = debug ? new Color(0, 0, 1, 0.5f) : new Color(0, 0, 0, 0);
            }
        }

        private void Start()
        {
            // Registered in Start and removed in OnDestroy, so the listener lives as long as this
            // component.
            TMonoSingleton<TEventManager>.instance.RegisterEventListener(TGameObjEventType.EventType_SecondInteractObjectManagerUnFreeze, SecondInteractObjectManagerUnFreezeAction);
        }

        private void OnDestroy()
        {
            TMonoSingleton<TEventManager>.instance.UnRegisterEventListener(TGameObjEventType.EventType_SecondInteractObjectManagerUnFreeze, SecondInteractObjectManagerUnFreezeAction);
        }

        public void SecondInteractObjectManagerUnFreezeAction(TGameObjEvent param)
        {

            // Only keyboard-and-mouse input re-checks the pointer; other input types ignore the
            // unfreeze.
            if(TPrefabSingleton<TInputManager>.instance.inputType!=TInputManager.InputType.Keyboard)
             {
                 return;
             }
            SecondInteractObjectManagerUnFreezeEvent evt = param as SecondInteractObjectManagerUnFreezeEvent;


            if (evt == null) return;
            // While the manager is frozen HintEnterAction changes nothing, and the EventSystem
            // sends no new enter event to a pointer that is already inside, so the enter steps are
            // replayed here when the mouse lies within this rectangle at unfreeze time, tested
            // through the UI camera.
            m_Inside = RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, TMonoSingleton<TUIManager>.instance.uiCamera);

            if (m_Inside && m_SecondInteractObject.gameObject.activeSelf )
            {
                m_Inside         = true;
                HintEnterAction();
                InteractHintEnterAction();
            }

            return;
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            // The hint step runs before the interact-hint step; exit runs them in the opposite
            // order.
            m_Inside = true;
            HintEnterAction();
            InteractHintEnterAction();
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            Debug.Log("UIHintAndInteractHintIconData OnPointerExit");
            m_Inside = false;
            InteractHintExitAction();
            HintExitAction();
        }

        private void HintExitAction()
        {
            // The mouse-over target is cleared only while a second-interaction manager is current,
            // the same condition under which HintEnterAction may have set it.
            if (TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager != null)
            {
                TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseOverItemTarget = null;
            }
        }

        public void SetSecondInteractObject(TSecondInteractObject secondInteractObject, GameObject hintGameObject, GameObject interactHintGameObject)
        {

            this.m_SecondInteractObject = secondInteractObject;

            this.m_HintGameObject = hintGameObject;
            this.m_InteractHintGameObject = interactHintGameObject;
        }

        private void InteractHintExitAction()
        {
            // Without a bound interact hint there is nothing to shrink or unselect, and the bag
            // shake branch is skipped too.
            if (m_InteractHintGameObject == null) return;

            TSecondInteractObjectManager secondInteractObjectManager = TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager;
            if (secondInteractObjectManager != null)
            {
                // Restores the normal scale after the 1.5 set on enter and stops the animator
                // started there, then unselects the first entry whose interact hint is this
                // icon's.
                m_InteractHintGameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                m_InteractHintGameObject.GetComponent<TInteractHintData>().StopInteractAnimator();
                for (int i = 0; i < secondInteractObjectManager.secondInteractObjects.Count; i++)
                {
                    var secondInterObj = secondInteractObjectManager.secondInteractObjects[i];
                    if (secondInterObj.interactHintController.hintGameObj == m_InteractHintGameObject)
                    {
                        secondInterObj.Unselected();
                        break;
                    }
                }
            }
            else if (TMonoSingleton<TUIManager>.instance.uibagManager.isShakeBag)
            {
                TMonoSingleton<TUIManager>.instance.uibagManager.ShakeBag(false);
            }
        }

        private void InteractHintEnterAction()
        {
            if (m_InteractHintGameObject != null)
            {
                m_InteractHintGameObject.GetComponent<RectTransform>().localScale = new Vector3(1.5f, 1.5f, 1.5f);
                m_InteractHintGameObject.GetComponent<TInteractHintData>().PlayInteractAnimator();
            }
        }

        private void HintEnterAction()
        {
            var secondInteractObjectManager = TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager;
            // Selection only changes while a manager is current, active and not frozen; otherwise
            // entering leaves selection and mouse-over untouched.
            if (secondInteractObjectManager != null && secondInteractObjectManager.isActive && !secondInteractObjectManager.isFreeze)
            {
                bool isCommon = false;
                for (int i = 0; i < secondInteractObjectManager.secondInteractObjects.Count; i++)
                {
                    var secondInterObj = secondInteractObjectManager.secondInteractObjects[i];
                    // Finds the first entry whose hint GameObject is this icon's. A normal hint
                    // selects that entry by index; a common hint instead hands the bound object's
                    // TUIItemTarget to the bag, logging an error with the object's name when it
                    // has none.
                    if (m_HintGameObject != null && secondInterObj.hintController.hintGameObj == m_HintGameObject)
                    {
                        if (!secondInterObj.hintController.isCommon)
                        {
                            secondInteractObjectManager.SelectInteractObject(i, true);
                        }
                        else
                        {
                            isCommon = true;
                            TUIItemTarget itemTarget = m_SecondInteractObject.GetComponent<TUIItemTarget>();
                            if ( itemTarget != null )
                            {
                                TMonoSingleton<TUIManager>.instance.uibagManager.uiToggleItemManager.mouseOverItemTarget = itemTarget;
                            }
                            else
                            {
                                Debug.LogError(m_SecondInteractObject.name + " 没有 TUIItemTarget");
                            }

                        }
                        break;
                    }
                }
                // Unless the hint was common, every other entry is unselected so only the one just
                // picked stays selected; when no hint is bound nothing matches, and every entry
                // with a hint GameObject is unselected.
                if (!isCommon)
                {
                    for (int i = 0; i < secondInteractObjectManager.secondInteractObjects.Count; i++)
                    {
                        var secondInterObj = secondInteractObjectManager.secondInteractObjects[i];
                        if (secondInterObj.hintController.hintGameObj != m_HintGameObject)
                        {
                            secondInterObj.Unselected();
                        }
                    }
                }
            }
            else
            {
                return;
            }
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            // Down and up are forwarded only when an interact hint is bound and carries
            // TInteractHintData; otherwise the press is ignored.
            if (m_InteractHintGameObject != null)
            {
                TInteractHintData interactHintData = m_InteractHintGameObject.GetComponent<TInteractHintData>();
                if (interactHintData != null)
                {
                    interactHintData.OnPointerDown(eventData);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (m_InteractHintGameObject != null)
            {
                TInteractHintData interactHintData = m_InteractHintGameObject.GetComponent<TInteractHintData>();
                if (interactHintData != null)
                {
                    interactHintData.OnPointerUp(eventData);
                }
            }
        }
    }
}
