/*
 * Turns a pointer click on a text item into an index selection on the owning level, for
 * non-joystick input only. Awake caches the TLevel three parents up, so the item must sit at that
 * depth.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Common
{
    public class TLevelTextItem : MonoBehaviour, IPointerClickHandler
    {

        private TLevelTextItem m_LevelTextItem;
        private TLevel m_Level;

        void Awake()
        {
            m_LevelTextItem = GetComponent<TLevelTextItem>();
            m_Level = transform.parent.parent.parent.GetComponent<TLevel>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (TPrefabSingleton<TInputManager>.GetInstance().inputType != TInputManager.InputType.Joystick)
            {
                // The index counts active TLevelTextItem components under the parent in hierarchy
                // order.
                TLevelTextItem[] items = transform.parent.GetComponentsInChildren<TLevelTextItem>();
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] == m_LevelTextItem)
                    {
                        Debug.Log("OnPointerClick:" + i);
                        m_Level.UpdateItemChildWithIndex(i);
                        break;
                    }
                }
            }
        }
    }
}
