/*
 * Base class for a vertical menu page whose entries are TMenuItem components found under this
 * GameObject. Start collects the items once, wires each item's highlight and trigger callbacks
 * back into this class, and then highlights the first entry. The highlighted entry is known only
 * through each item's isHightlight flag. LevelHightlightIndex scans for that flag, and the
 * joystick and interact handlers use the index it returns to move the highlight or fire the
 * current item. Subclasses override TriggerAction, SetLevelActive and UpdateItemChildWithIndex to
 * give each page its own behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.Sound;

namespace Assets.Scripts.Common
{
    public class TLevel : MonoBehaviour
    {
        /// <summary>
        /// Filled once in Start from every TMenuItem under this object, nested ones included. It
        /// stays null until then, which is why most methods here check it first.
        /// </summary>
        private TMenuItem[] m_levelItems;
        private bool m_CanReadInput = true;

        #region Mono method
        protected void Start()
        {
            // The null guard stops a repeated call from collecting the items again and adding a
            // second set of callbacks to each item.
            if (m_levelItems == null)
            {
                m_levelItems = gameObject.GetComponentsInChildren<TMenuItem>();

                for (int i = 0; i < m_levelItems.Length; ++i)
                {
                    // Each item gets its own pair of delegates, and TMenuItem calls them with a
                    // parent name and the item's name.
                    UnityAction<string, string> action1 = new UnityAction<string, string>(HightlightAction);
                    UnityAction<string, string> action2 = new UnityAction<string, string>(TriggerAction);
                    m_levelItems[i].AddHightlightEvent(action1);
                    m_levelItems[i].AddTriggerEvent(action2);
                }
            }

            HightFirstItem();
        }
        #endregion

        #region Function
        /// <summary>
        /// Leaves only index 0 highlighted and returns every other item to normal. An empty or
        /// missing array does nothing.
        /// </summary>
        protected void HightFirstItem()
        {
            if (null == m_levelItems)
                return;

            for (int i = 0; i < m_levelItems.Length; ++i)
            {
                if (i == 0)
                    m_levelItems[i].Hightlight();
                else
                    m_levelItems[i].Normal();
            }
        }
        /// <summary>
        /// Highlights one item but does not itself clear the others. Negative or out-of-range
        /// indices are ignored.
        /// </summary>
        protected void LevelHightlight(int idx = 0)
        {
            if (m_levelItems != null && idx >= 0 && idx < m_levelItems.Length)
            {
                m_levelItems[idx].Hightlight();
            }
        }

        /// <summary>
        /// Returns the index of the first item whose isHightlight is set. int.MaxValue means there
        /// are no items or nothing is highlighted, so callers test it against Length rather than
        /// against -1.
        /// </summary>
        protected int LevelHightlightIndex()
        {
            if (m_levelItems == null)
                return int.MaxValue;

            for(int i=0; i<m_levelItems.Length; ++i)
            {
                if(m_levelItems[i].isHightlight)
                {
                    return i;
                }
            }
            return int.MaxValue;
        }

        public virtual void UpdateItemChildWithIndex(int childIdx)
        {
            Debug.Log("TLevel UpdateItemChildWithIndex");
        }

        public virtual void SetLevelActive(bool isActive, bool highlightFirstItem)
        {
            Debug.Log("need implement in child");
        }

        public void SetLevelActive(bool isActive)
        {
            SetLevelActive(isActive, false);
        }

        /// <summary>
        /// A press shows the highlighted item in its held state, and a release re-highlights it and
        /// triggers it. Nothing happens while the menu manager has menus disabled, or when nothing
        /// is highlighted, because int.MaxValue is never below Length.
        /// </summary>
        protected void UIInteractAction(TGameObjEvent param)
        {
            if (!TMonoSingleton<TUIManager>.instance.menuManager.menuEnabled)
                return;

            int idx = LevelHightlightIndex();

            if (m_levelItems == null || idx >= m_levelItems.Length)
                return;

            var data = param as UIInteractButtonEvent;
            if (data == null)
                return;

            if (data.isButtonDown)
            {
                m_levelItems[LevelHightlightIndex()].Hold();
            }
            else
            {
                m_levelItems[LevelHightlightIndex()].Hightlight();
                m_levelItems[LevelHightlightIndex()].Trigger();
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Runs whenever any item reports a highlight and returns every item still flagged as
        /// highlighted to normal. It is only registered in Start after the array is filled.
        /// </summary>
        private void HightlightAction(string parentName, string aname)
        {
            for (int i = 0; i < m_levelItems.Length; ++i)
            {
                if (m_levelItems[i].isHightlight)
                {
                    m_levelItems[i].Normal();
                }
            }
        }

        /// <summary>
        /// Turns the vertical axis of a delayed joystick event into a one-step highlight move.
        /// </summary>
        protected virtual void UIDelayJoystickAxisAction(TGameObjEvent param)
        {
            var data = param as UIDelayJoystickAxisEvent;
            if (data == null)
                return;

            SelectItemByJoystick(data.vertical);
        }

        protected void PlayBackSound()
        {
            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuConfirmKey);
        }
        #endregion

        /// <summary>
        /// A positive axis moves the highlight up one row, a negative axis moves it down, and zero
        /// does nothing. Example with 3 items and row 1 highlighted: up highlights row 0 and down
        /// highlights row 2. With nothing highlighted idx is int.MaxValue, so both bounds checks
        /// fail and no sound plays.
        /// </summary>
        protected void SelectItemByJoystick(float vertical)
        {
            int idx = LevelHightlightIndex();

            // up
            if (vertical > 0)
            {
                if (m_levelItems != null && idx > 0 && idx < m_levelItems.Length)
                {
                    HightlightLevelItem(idx - 1);
                    TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuMouseOverKey);
                }
            }
            // down
            else if (vertical < 0)
            {
                if (m_levelItems != null && idx < m_levelItems.Length - 1)
                {
                    HightlightLevelItem(idx + 1);
                    TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.UIMenuMouseOverKey);
                }
            }
        }
        public void HightlightLevelItem(int index)
        {
            if (m_levelItems != null && index >= 0 && index < m_levelItems.Length)
            {
                m_levelItems[index].Hightlight();
            }
        }

        /// <summary>
        /// Subclasses react to an activated item here; this base version only logs an error.
        /// </summary>
        protected virtual void TriggerAction(string parentName, string aname)
        {
            Debug.LogError("TriggerAction 没有实现");
        }
    }
}
