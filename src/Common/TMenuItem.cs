/*
 * Drives one text menu entry from uGUI pointer events. Entering the entry highlights it and plays
 * a hover sound. Pressing the left button turns the text white. Releasing it fires the trigger
 * listeners, plays a confirm sound, returns the entry to normal or highlight, and forwards a click
 * to the object under the pointer. All four pointer handlers do nothing while the input manager
 * reports joystick mode, so joystick navigation has to call Hightlight, Normal and Trigger
 * directly. itemEnabled gates every state change, and holdEnabled also gates Hold and Trigger.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
    public class TMenuItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Listeners receive the parent object's name first and this object's name second, taken
        /// from itemParentName and itemName.
        /// </summary>
        public class TMenuItemEvent : UnityEvent<string, string>
        {
        }

        private Text m_Text;
        private string m_TextValue;
        private string m_ParentName;
        private string m_Name;


        #region AddEvent

        private TMenuItemEvent m_HigthlightEvent;
        private TMenuItemEvent m_TriggerEvent;

        #endregion
        /// <summary>
        /// Awake assigns the default colours, so a value set through commonColor or highlightColor
        /// before Awake runs is overwritten.
        /// </summary>
        private Color m_HighlightColor;
        private Color m_CommonColor;
        private Vector3 m_CommonScale;
        public bool holdEnabled { get; set; }
        public bool itemEnabled { get; set; }

        /// <summary>
        /// Left at the auto-property default of false, leaving the pointer keeps the highlight
        /// colour until Normal is called some other way.
        /// </summary>
        public bool exitChangeColor { get; set; }
        public Color commonColor
        {
            set { m_CommonColor = value; }
        }
        public Color highlightColor
        {
            set { m_HighlightColor = value; }
        }
        /// <summary>
        /// Hightlight sets this to true and Normal sets it to false; Hold and Trigger leave it
        /// unchanged.
        /// </summary>
        public bool isHightlight { get; private set; }
        /// <summary>
        /// Requires a Text component on the same GameObject; it is looked up on first use and
        /// cached.
        /// </summary>
        private Text itemText
        {
            get
            {
                if (m_Text == null)
                {
                    m_Text = GetComponent<Text>();
                }
                return m_Text;
            }
        }
        /// <summary>
        /// The getter returns only the cached string, so text written to the Text component
        /// elsewhere is not reflected here.
        /// </summary>
        public string textValue
        {
            get
            {
                return m_TextValue;
            }
            set
            {
                m_TextValue = value;
                itemText.text = value;
            }
        }

        private string itemParentName
        {
            // Cached on first read, so a later rename or reparenting is not seen; the item must
            // have a parent transform when this is first read.
            get { return m_ParentName ?? (m_ParentName = gameObject.transform.parent.gameObject.name); }
        }

        private string itemName
        {
            get { return m_Name ?? (m_Name = gameObject.name); }
        }

        private TMenuItemEvent higthlightEvent
        {
            get { return m_HigthlightEvent ?? (m_HigthlightEvent = new TMenuItemEvent()); }
        }

        public TMenuItemEvent triggerEvent
        {
            get { return m_TriggerEvent ?? (m_TriggerEvent = new TMenuItemEvent()); }
        }
        /// <summary>
        /// When true, Start puts the item in its normal look and a pointer release returns it to
        /// normal instead of leaving it highlighted.
        /// </summary>
        public bool CanNormalFirstItem { get; set; }

        #region Event
        void Awake()
        {
            m_HighlightColor = new Color(0.776f, 0.662f, 0.384f);
            m_CommonColor = new Color(0.36f, 0.3f, 0.168f);
            m_CommonScale = new Vector3(1, 1, 1);
            holdEnabled = true;
            itemEnabled = true;
        }

        void Start()
        {
            if (CanNormalFirstItem)
            {
                Normal();
            }
        }
        #endregion

        #region AddName

        /// <summary>
        /// Clears every existing listener before adding, so only the given action remains; passing
        /// null leaves the event with no listeners and logs an error.
        /// </summary>
        public void AddTriggerEvent(UnityEngine.Events.UnityAction<string, string> action)
        {
            triggerEvent.RemoveAllListeners();
            if (action != null)
            {
                triggerEvent.AddListener(action);
            }
            else
            {
                Debug.LogError("action is null");
            }
        }

        public void AddHightlightEvent(UnityEngine.Events.UnityAction<string, string> action)
        {
            higthlightEvent.RemoveAllListeners();
            if (action != null)
            {
                higthlightEvent.AddListener(action);
            }
            else
            {
                Debug.LogError("action is null");
            }
        }
        #endregion

        #region onEvent
        public void Hightlight()
        {
            if (!itemEnabled)
            {
                return;
            }
            // Listeners run before isHightlight and the colour change, so a listener reading
            // isHightlight still sees the previous state.
            higthlightEvent.Invoke(itemParentName, itemName);
            isHightlight = true;
            itemText.color = m_HighlightColor;
        }

        public void Normal()
        {
            if (!itemEnabled)
            {
                return;
            }
            isHightlight = false;
            itemText.color = m_CommonColor;
            // Both statements reach the same RectTransform and restore it to unit scale.
            itemText.GetComponent<RectTransform>().localScale = m_CommonScale;
            itemText.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }

        public void Hold()
        {
            if (!itemEnabled)
            {
                return;
            }
            if (holdEnabled)
            {
                itemText.color = Color.white;
            }
        }

        public void Trigger()
        {
            if (!itemEnabled)
            {
                return;
            }
            // With holdEnabled false, a release neither notifies listeners nor plays the confirm
            // sound, not only skipping the white press colour.
            if (holdEnabled)
            {
                triggerEvent.Invoke(itemParentName, itemName);
                // The confirm sound plays after the listeners have run.
                TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuConfirmKey);
            }
        }
        #endregion
        
        #region UGUIEvent
        #region IPointerEnterHandler
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }
            if (!itemEnabled)
            {
                return;
            }
            // Hover highlighting and its sound happen only while the menu manager reports the menu
            // as enabled.
            if (TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled)
            {
                Hightlight();
                TGameObjectSingleton<Assets.Scripts.Sound.TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuMouseOverKey);
            }
        }
        #endregion

        #region IPointerExitHandler
        public void OnPointerExit(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }
            if (!itemEnabled)
            {
                return;
            }
            if (exitChangeColor)
            {
                Normal();
            }
        }
        #endregion

        #region IPointerDownHandler
        public void OnPointerDown(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!itemEnabled)
            {
                return;
            }
            Hold();
             
        }
        #endregion


        #region IPointerUpHandler
        public void OnPointerUp(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
            {
                return;
            }
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!itemEnabled)
            {
                return;
            }
            // The order is listeners first, then the visual reset, then the forwarded click, so
            // the click handler sees the item already back in its normal or highlighted colour.
            Trigger();
            if (CanNormalFirstItem)
            {
                Normal();
            }
            else
            {
                Hightlight();
            }
            // Forwards a pointer click to the object currently under the pointer, so an
            // IPointerClickHandler there still runs even though this handler consumed the release.
            PassEvent(eventData, ExecuteEvents.pointerClickHandler);
        }
        #endregion
        #endregion

        /// <summary>
        /// Raycasts every hit under the pointer and executes the handler on the first hit that
        /// equals the pointer's current raycast object, then stops. If that object is not among the
        /// hits, nothing is executed.
        /// </summary>
        public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
            where T : IEventSystemHandler
        {
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            GameObject current = data.pointerCurrentRaycast.gameObject;
            for (int i = 0; i < results.Count; i++)
            {
                if (current == results[i].gameObject)
                {
                    ExecuteEvents.Execute(results[i].gameObject, data, function);
                    break;
                }
            }
        }

    }
}
