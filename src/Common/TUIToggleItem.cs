/*
 * Switches a UI toggle item between three sprites: normal, highlighted (enabled and off) and
 * selected (enabled and on). RefreshItem decides whether the item is enabled by asking the bag
 * manager whether this GameObject's name is an active target. Only an enabled item accepts writes
 * to isOn. Pointer down and pointer enter both switch the item on, and pointer enter first
 * notifies the manager's toggle item manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Assets.Scripts.Common;

namespace Assets.Scripts.Common
{
    public class TUIToggleItem : MonoBehaviour ,IPointerDownHandler ,IPointerEnterHandler {

        bool m_On;
        private bool m_ItemEnabled;
        UnityEvent m_OnValueChanged;

        public GameObject normalSprite;
        public GameObject highlightSprite;
        public GameObject selectedSprite;

        [HideInInspector]
        public Vector2 itemOriginAnchoredPosition;

        [HideInInspector]
        public bool isHighligth;

        [HideInInspector]
        public bool isStatic = true;

        private static object m_lock = new object();

        public bool itemEnabled
        {
            get { return m_ItemEnabled; }
        }

        public void RefreshItem()
        {
            selectedSprite.SetActive(false);
            // The lookup is keyed by the GameObject's name, so renaming the object in the scene
            // changes whether it is enabled.
            bool isItemEnabled =  TUIManager.instance.uibagManager.ContainActiveTargetName(gameObject.name);
            m_ItemEnabled = isItemEnabled;
            normalSprite.SetActive(!isItemEnabled);
            highlightSprite.SetActive(isItemEnabled);
        }

        public void RestoreStatus()
        {
            m_ItemEnabled = false;
            // m_On is reset directly, not through isOn, so no change event fires here.
            m_On = false;
            normalSprite.SetActive(true);
            highlightSprite.SetActive(false);
            selectedSprite.SetActive(false);
        }

        public bool isOn
        {
            get { return m_On; }
            set
            {
                // A disabled item ignores the write entirely, so neither m_On nor the sprites
                // change.
                if (!m_ItemEnabled)
                {
                    return;
                }

                // m_lock is static, so setters on all toggle items share a single lock.
                lock (m_lock)
                {
                    if (m_On != value)
                    {
                        // The event fires before m_On is updated, so a listener reading isOn still
                        // sees the old value.
                        if (m_OnValueChanged != null)
                        {
                            m_OnValueChanged.Invoke();
                        }
                    }

                    if (value)
                    {
                        normalSprite.SetActive(false);
                        highlightSprite.SetActive(false);
                        selectedSprite.SetActive(true);
                    }
                    else
                    {
                        // Switching off shows the highlight sprite, not the normal one, which
                        // matches how RefreshItem shows an enabled item.
                        normalSprite.SetActive(false);
                        highlightSprite.SetActive(true);
                        selectedSprite.SetActive(false);
                    }

                    m_On = value;
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Pressing only turns the item on, so pressing a selected item does not turn it off.
            if (!m_On) {
                isOn = true;
            }

            
        }

        /// <summary>
        /// 鼠标移动至item
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (m_ItemEnabled)
            {
                if (TUIManager.instance != null && TUIManager.instance.uibagManager != null)
                {
					// The manager is notified before this item turns itself on.
					TUIManager.instance.uibagManager.uiToggleItemManager.SelectItemByMouse();
					isOn = true;
                }
                else
                {
                    Debug.LogError("TUIManager.instance error");
                }
            }

        }
    }
}
