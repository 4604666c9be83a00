/*
 * Holds an ordered list of TSecondInteractObject entries and tracks the selected index, moving the
 * selection in response to directional input. An optional TPickSecondInteractObjectManager on the
 * same GameObject can choose each pick; otherwise the list is scanned left or right for active
 * entries. Normal mode and bag mode (isBagInteractState) share m_CurrentSelectIndex. In bag mode
 * only entries whose interact hint is Bag or Exchange are candidates, and m_IsFirstSelected
 * records that no bag entry has been picked yet. activate registers this manager as
 * TInteractManager's current one, unselects every active entry and, with joystick input, selects
 * the first one; deactivate unregisters the manager and hides all entries.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common;
using Assets.Scripts.Game.Common.GameLogic;
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class TSecondInteractObjectManager : MonoBehaviour
    {
        /// <summary>
        /// 凸起物体操作类
        /// </summary>
        public List<TSecondInteractObject> secondInteractObjects;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool isActive { get; set; }

        /// <summary>
        /// Backing field for isFreeze. The setter pushes the value to every entry's
        /// InteractHintController on each assignment, even when the value has not changed.
        /// </summary>
        private bool m_IsFreeze;

        /// <summary>
        /// 是否冻结
        /// </summary>
        public bool isFreeze
        {
            get
            {
                return m_IsFreeze;
            }
            set
            {
                m_IsFreeze = value;
                // Assigning false always runs the unfreeze path, which also sends the unfreeze
                // event, even if the manager was not frozen.
                if (value)
                {
                    FreezeSecondInteractObject();
                }
                else
                {
                    UnfreezeSecondInteractObject();
                }
            }
        }

        /// <summary>
        /// Set when bag mode is entered and when a pick returns -2. While it is set, the rightward
        /// bag scan refuses to move and the leftward scan starts from the last entry.
        /// </summary>
        private bool m_IsFirstSelected;

        private bool m_isBagInteractState;

        /// <summary>
        /// 处于背包交互状态
        /// </summary>
        public bool isBagInteractState
        {
            get
            {
                return m_isBagInteractState;
            }

            set
            {
                // Entering bag mode re-arms the first-selected flag and resets the scan start to
                // 0; leaving bag mode changes only m_isBagInteractState.
                if (value)
                {
                    m_IsFirstSelected = true;
                    m_bagInterfaceObjectIndex = 0;
                }
                m_isBagInteractState = value;
            }
        }

        /// <summary>
        /// Start index of the latest bag scan. The scans and the isBagInteractState setter write
        /// it; it is read only as the loop start.
        /// </summary>
        private int m_bagInterfaceObjectIndex = -1;
        
        /// <summary>
        /// 当前选中的位置
        /// </summary>
        private int m_CurrentSelectIndex = -1;

        /// <summary>
        /// Index into secondInteractObjects of the current selection, or -1 when nothing is
        /// selected; activate resets it to -1.
        /// </summary>
        public int currentSelectIndex
        {
            get
            {
                return m_CurrentSelectIndex;
            }
        }

        /// <summary>
        /// 角色微动控制脚本
        /// </summary>
        private PlayerMoveCommonController m_PlayerMoveCommonController;

        /// <summary>
        /// When present and enabled, this component decides every pick and replaces the built-in
        /// horizontal scans.
        /// </summary>
        private TPickSecondInteractObjectManager m_PickSecondInteractObjectManager;
        private SecondInteractObjectManagerUnFreezeEvent m_SecondInteractObjectManagerUnFreezeEvent;
        /// <summary>
        /// One event instance is reused for every send, with isBag set to false before each send.
        /// </summary>
        private readonly SelectSecondObjectChangedEvent m_SelectSecondObjectChangedEvent = new SelectSecondObjectChangedEvent();

        private void Awake()
        {
            // If no object is tagged Player, the controller reference stays null.
            GameObject player = GameObject.FindWithTag("Player");
            if (player != null)
            {
                m_PlayerMoveCommonController = player.GetComponent<PlayerMoveCommonController>();
            }


            m_PickSecondInteractObjectManager = GetComponent<TPickSecondInteractObjectManager>();

            m_SecondInteractObjectManagerUnFreezeEvent = new SecondInteractObjectManagerUnFreezeEvent();
        }

        /// <summary>
        /// 发出StartInteractTrigger事件
        /// </summary>
        /// <param name="secondInteractObject"></param>
        public void SendStartInteractTrigger(GameObject secondInteractObject)
        {
            // Does nothing when the object has no StartInteractTrigger.
            StartInteractTrigger startInteractTrigger = secondInteractObject.GetComponent<StartInteractTrigger>();
            if (startInteractTrigger != null)
            {
                startInteractTrigger.SendEvent();
            }
        }

        /// <summary>
        /// 设置选中的位置
        /// 有些物体不会通过El文件来控制，而是通过代码，因此需要这个函数
        /// </summary>
        /// <param name="selectGameObject"></param>
        /// <param name="autoSelected"></param>
        /// <returns></returns>
        public bool SetCurrentSelectIndex(GameObject selectGameObject, bool autoSelected = false)
        { 
            // Matches by GameObject identity. An inactive match logs an error and the scan
            // continues, and the method returns false if no active match is found. The previous
            // entry is never unselected, and Selected is called (without sending the change event)
            // only when autoSelected is true.
            bool result = false;
            for(int i = 0; i < secondInteractObjects.Count; ++i)
            {
                if (secondInteractObjects[i].gameObject == selectGameObject)
                {
                    if (secondInteractObjects[i].isActive)
                    {
                        result = true;
                        m_CurrentSelectIndex = i;
                        if (autoSelected)
                        {
                            secondInteractObjects[i].Selected();
                        }
                        break;
                    }
                    else
                    {
                        Debug.LogError("需要设置的对象isActive is false");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Bag-mode navigation. Returns true, after playing the move sound, when the selection
        /// moved or was dropped; isStartPoint is true only when a new entry was selected. With no
        /// picker and zero horizontal input, nothing changes, because only the picker reads
        /// vertical.
        /// </summary>
        public bool PickBagInteractObject(float horizontal, float vertical, out bool isStartPoint)
        {
            int nextIndex = -1;
            isStartPoint = false;
            if (m_PickSecondInteractObjectManager != null && m_PickSecondInteractObjectManager.enabled)
            {
                nextIndex = m_PickSecondInteractObjectManager.PickBagIndex(horizontal, vertical, m_CurrentSelectIndex, m_IsFirstSelected);
            }
            else if (horizontal > 0)
            {
                nextIndex = NextBagSelectHorizontal();
            }
            else if (horizontal < 0)
            {
                nextIndex = PreviousBagSelectHorizontal();
                if (nextIndex == -1)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // The current entry is unselected before the next one is selected, so
            // m_CurrentSelectIndex must be valid here; the built-in scans return -1 when it is
            // negative. The bag path sends no selection-changed event.
            if (nextIndex > -1)
            {
                secondInteractObjects[m_CurrentSelectIndex].BagUnselected();
                secondInteractObjects[nextIndex].BagSelected();
                m_CurrentSelectIndex = nextIndex;
                m_IsFirstSelected = false;
                isStartPoint = true;
            }
            else if (nextIndex == -2)
            {
                // A picker result of -2 leaves the bag entries: the current entry is unselected,
                // the index is kept, and the first-selected flag is re-armed.
                secondInteractObjects[m_CurrentSelectIndex].BagUnselected();
                m_IsFirstSelected = true;
                isStartPoint = false;
            }
            else
            {
                return false;
            }

            TGameObjectSingleton<Sound.TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayGearMoveKey);
            return true;
        }

        /// <summary>
        /// Normal-mode navigation. For example, with entries [active, inactive, active], current 0
        /// and horizontal 1, the scan skips index 1 and returns 2; entry 0 is unselected, the sound
        /// plays and SelectInteractObject(2) selects entry 2 and sends the event. A result of -1 or
        /// the current index returns false.
        /// </summary>
        public bool PickInteractObject(float horizontal, float vertical)
        {
            int nextIndex = -1;
            if (m_PickSecondInteractObjectManager != null && m_PickSecondInteractObjectManager.enabled)
            {
                nextIndex = m_PickSecondInteractObjectManager.PickIndex(horizontal, vertical, m_CurrentSelectIndex);
            }
            else if (horizontal > 0)
            {
                nextIndex = NextSelectHorizontal();
            }
            else if (horizontal < 0)
            {
                nextIndex = PreviousSelectHorizontal();
            }

            if (nextIndex > -1 && nextIndex != m_CurrentSelectIndex)
            {
                // An inactive previous entry is skipped because its Unselected would return
                // immediately anyway.
                if(m_CurrentSelectIndex > -1 && secondInteractObjects[m_CurrentSelectIndex].isActive)
                {
                    secondInteractObjects[m_CurrentSelectIndex].Unselected();
                }
                TGameObjectSingleton<Sound.TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayGearMoveKey);
                SelectInteractObject(nextIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置背包物件选中的位置
        /// 当有背包物品的时候使用。
        /// </summary>
        private int NextBagSelectHorizontal()
        {
            // Scans from the entry after the current one for the first active Bag or Exchange
            // entry. For example, with five entries, current 1 and bag types at indices 0 and 3,
            // indices 2 and 3 are checked and 3 is returned. While nothing has been picked yet in
            // bag mode it returns -1, so only leftward input or the picker can start a bag
            // selection.
            Debug.Log("NextBagSelectHorizontal");
            if (m_CurrentSelectIndex < 0)
            {
                Debug.LogError("m_CurrentSelectIndex is -1");
                return -1;
            }
            int nextIndex = -1;

            if (m_IsFirstSelected)
            {
                return -1;
            }
            m_bagInterfaceObjectIndex = m_CurrentSelectIndex + 1;
            for (int i = m_bagInterfaceObjectIndex; i < secondInteractObjects.Count; ++i)
            {
                InteractHintController interactHintController = secondInteractObjects[i].GetComponent<InteractHintController>();
                if (secondInteractObjects[i].isActive && interactHintController != null)
                {
                    if (interactHintController.hintType == InteractHintType.Bag || interactHintController.hintType == InteractHintType.Exchange)
                    {
                        nextIndex = i;
                        break;
                    }
                }
            }

            return nextIndex;
        }

        /// <summary>
        /// 冻结所有的凸起带交互物件
        /// </summary>
        private void FreezeSecondInteractObject()
        {
            // RequireComponent on TSecondInteractObject guarantees the InteractHintController that
            // this loop and the unfreeze loop dereference.
            for (int i = 0; i < secondInteractObjects.Count; i++)
            {
                InteractHintController interactHintController = secondInteractObjects[i].GetComponent<InteractHintController>();
                interactHintController.isFreeze = true;
            }
        }

        private void UnfreezeSecondInteractObject()
        {
            for (int i = 0; i < secondInteractObjects.Count; i++)
            {
                InteractHintController interactHintController = secondInteractObjects[i].GetComponent<InteractHintController>();
                interactHintController.isFreeze = false;
            }
            // The event goes out only after every entry is unfrozen, so listeners see the final
            // state.
            TMonoSingleton<TEventManager>.instance.SendEvent(m_SecondInteractObjectManagerUnFreezeEvent);
        }

        /// <summary>
        /// Before the first pick, the scan starts from the last entry, so leftward input enters the
        /// bag row at its rightmost Bag or Exchange entry. For example, with types [Bag, other,
        /// Exchange, other], indices 3 and 2 are checked and 2 is returned. After a pick the scan
        /// runs from current−1 down to 0.
        /// </summary>
        private int PreviousBagSelectHorizontal()
        {
            if (m_CurrentSelectIndex < 0)
            {
                Debug.LogError("m_CurrentSelectIndex is -1");
                return -1;
            }
            int nextIndex = -1;

            if (m_IsFirstSelected)
            {
                m_bagInterfaceObjectIndex = secondInteractObjects.Count - 1;
            }
            else
            {
                m_bagInterfaceObjectIndex = m_CurrentSelectIndex - 1;
            }
            for (int i = m_bagInterfaceObjectIndex; i >= 0; --i)
            {
                InteractHintController interactHintController = secondInteractObjects[i].GetComponent<InteractHintController>();
                if (secondInteractObjects[i].isActive && interactHintController != null)
                {
                    if (interactHintController.hintType == InteractHintType.Bag || interactHintController.hintType == InteractHintType.Exchange)
                    {
                        nextIndex = i;
                        break;
                    }
                }
            }

            return nextIndex;
        }

        /// <summary>
        /// 设置选中的交互位置
        /// 当无背包物品的时候使用
        /// </summary>
        private int NextSelectHorizontal()
        {
            // Tests entries from current+1 rightward. With current -1 the scan starts at entry 0,
            // so the first active entry is found. There is no wrap-around: at the right end it
            // returns -1.
            int nextIndex = -1;
            for (int i = m_CurrentSelectIndex; i < secondInteractObjects.Count - 1; i++)
            {
                if (secondInteractObjects[i + 1].isActive)
                {
                    nextIndex = i + 1;
                    break;
                }
            }
            return nextIndex;
        }

        private int PreviousSelectHorizontal()
        {
            // With current 0 or -1 the loop never runs and -1 is returned; there is no wrap-around
            // to the right end.
            int nextIndex = -1;
            for (int i = m_CurrentSelectIndex; i > 0; i--)
            {
                if (secondInteractObjects[i - 1].isActive)
                {
                    nextIndex = i - 1;
                    break;
                }
            }
            return nextIndex;
        }

        public GameObject GetSelectedInteractObject()
        {
            // Returns null when nothing is selected or the index is out of range.
            if (m_CurrentSelectIndex >= 0 && m_CurrentSelectIndex < secondInteractObjects.Count)
            {
                Debug.Log("m_CurrentSelectIndex:" + m_CurrentSelectIndex);
                return secondInteractObjects[m_CurrentSelectIndex].gameObject;
            }
            return null;
        }

        /// <summary>
        /// Toggles an entry's isActive without touching m_CurrentSelectIndex. With autoUnselect,
        /// enabling shows the entry unselected (in bag style for Bag or Exchange entries while the
        /// bag is open), and disabling closes it.
        /// </summary>
        public void setActive(GameObject interactGameObject, bool aisActive, bool autoUnselect = true)
        {
            if (interactGameObject != null)
            {
                TSecondInteractObject secondInteractObject = interactGameObject.GetComponent<TSecondInteractObject>();
                if (secondInteractObject != null)
                {
                    // isActive is assigned before Unselected or BagUnselected runs, because both
                    // return early while it is false.
                    secondInteractObject.isActive = aisActive;
                    if (autoUnselect)
                    {
                        if (aisActive)
                        {
                            InteractHintController interactHintController = interactGameObject.GetComponent<InteractHintController>();
                            if (interactHintController != null && (interactHintController.hintType == InteractHintType.Bag || interactHintController.hintType == InteractHintType.Exchange))
                            {
                                if(TUIManager.instance.uibagManager.BagState == TBagOpenState.Open)
                                {
                                    secondInteractObject.BagUnselected();
                                }
                                else
                                {
                                    secondInteractObject.Unselected();
                                }
                            }
                            else
                            {
                                secondInteractObject.Unselected();
                            }
                        }
                        else
                        {
                            secondInteractObject.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With autoSelect, selects the entry and sends the change event with isBag false; the
        /// previous entry is not unselected, so callers such as PickInteractObject do that first.
        /// An out-of-range index only logs, and the selection is unchanged.
        /// </summary>
        public void SelectInteractObject(int index, bool autoSelect = true)
        {
            if (index > -1 && index < secondInteractObjects.Count)
            {
                m_CurrentSelectIndex = index;
                if (autoSelect) 
                {
                    secondInteractObjects[index].Selected();
                    m_SelectSecondObjectChangedEvent.isBag = false;
                    TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_SelectSecondObjectChangedEvent);
                }
            }
            else
            {
                Debug.Log("index 非法");
            }
            
        }

        /// <summary>
        /// 设置默认的选择交互项
        /// 总是从左到右遍历
        /// </summary>
        public void SelectDefaultInteractObject()
        {
            // If no entry is active, nothing changes; the previous selection is not unselected.
            for(int i = 0; i < secondInteractObjects.Count; ++i)
            {
                if (secondInteractObjects[i].isActive)
                {
                    SelectInteractObject(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing while the manager is inactive. Puts every active Bag or Exchange entry into
        /// the bag-unselected, common-hint state and leaves other entries untouched.
        /// </summary>
        public void ShowBagInteractObject()
        {
            if (!isActive)
            {
                return;
            }
            for (int i = 0; i < secondInteractObjects.Count; i++)
            {
                if (secondInteractObjects[i].isActive)
                {
                    if(secondInteractObjects[i].interactHintController.hintType == InteractHintType.Bag || secondInteractObjects[i].interactHintController.hintType == InteractHintType.Exchange)
                    {
                        secondInteractObjects[i].BagUnselected();
                    }
                }
            }
        }

        /// <summary>
        /// Restores active entries after Hide; only with joystick input does the current entry come
        /// back selected, and every other active entry comes back unselected.
        /// </summary>
        public void Show()
        {
            if(!isActive)
            {
                return;
            }
            for (int i = 0; i < secondInteractObjects.Count; i++)
            {
                if (secondInteractObjects[i].isActive)
                {
                    if (TInputManager.instance.inputType == TInputManager.InputType.Joystick && i == m_CurrentSelectIndex)
                    {
                        secondInteractObjects[i].Selected();
                    }
                    else
                    {
                        secondInteractObjects[i].Unselected();
                    }
                }
            }
        }

        /// <summary>
        /// Entries keep their isActive and the selection index, so Show can restore the same state.
        /// </summary>
        public void Hide()
        {
            if (!isActive)
            {
                return;
            }
            for (int i = 0; i < secondInteractObjects.Count; i++)
            {
                if (secondInteractObjects[i].isActive)
                {
                    secondInteractObjects[i].Hide();
                }
            }
        }

        /// <summary>
        /// 激活凸起的互动物件
        /// </summary>
        public void activate()
        {
            // isActive is set first so that Show, Hide and ShowBagInteractObject work again. Then
            // the selection is reset, the manager is registered with TInteractManager, and every
            // entry's panel data is cleared before any entry is shown.
            isActive = true;
            bool find = false;
            m_CurrentSelectIndex = -1;
            TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager = this;
            for (int i = 0; i < secondInteractObjects.Count; ++i)
            {
                secondInteractObjects[i].Clear();
            }


            bool visible = TUIManager.instance.uibagManager.ShouldShakeBag();
            TUIManager.instance.uibagManager.ShakeBag(visible);

            for (int i = 0; i < secondInteractObjects.Count; ++i)
            {
                if (secondInteractObjects[i].isActive)
                {
                    // Each active entry is unselected first; with joystick input the first active
                    // one is then selected on top of that, becomes the current index and triggers
                    // the change event.
                    secondInteractObjects[i].Unselected();
                    if (TInputManager.instance.inputType == TInputManager.InputType.Joystick && !find) {
                        find = true;
                        secondInteractObjects[i].Selected();
                        m_CurrentSelectIndex = i;

                        m_SelectSecondObjectChangedEvent.isBag = false;
                        TMonoSingleton<TEventManager>.GetInstance().SendEvent(m_SelectSecondObjectChangedEvent);
                    }
                }
            }
        }

        /// <summary>
        /// 关闭凸起的互动物件
        /// </summary>
        public void deactivate()
        {
            // Hides every entry, inactive ones included, and unregisters the manager; the
            // selection index is kept.
            TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager = null;
            isActive = false;
            for (int i = 0; i < secondInteractObjects.Count; ++i)
            {
                secondInteractObjects[i].Hide();
            }
        }

        /// <summary>
        /// Counts only active entries whose type is Bag, not Exchange, unlike bag navigation. For
        /// example, with [Bag, Exchange, inactive Bag, Bag], index 1 skips the Exchange entry and
        /// the inactive Bag and returns entry 3. A negative index or one past the count returns
        /// null.
        /// </summary>
        public GameObject GetBagInteractGameObject(int index)
        {
            if (index < 0)
            {
                return null;
            }
            int tempIndex = 0;
            for (int i = 0; i < secondInteractObjects.Count; ++i)
            {
                if (secondInteractObjects[i].isActive && secondInteractObjects[i].interactHintController != null && secondInteractObjects[i].interactHintController.hintType == InteractHintType.Bag)
                {
                    if (tempIndex == index)
                    {
                        return secondInteractObjects[i].gameObject;
                    }
                    else
                    {
                        tempIndex++;
                    }
                }
            }
            return null;
        }
    }
}
