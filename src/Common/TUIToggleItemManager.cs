/*
 * Manages the bag's toggle items as the player selects, drags and uses them with touch, mouse or
 * joystick. Items enter through AddUIToggleItem and leave through RemoveUIToggleItem or
 * ClearUIToggleItem, while m_ItemIndex tracks the item in hand and uses Int32.MaxValue to mean
 * none. Joystick input takes two presses of SecondInteractAction: one lifts the item and one drops
 * it. Between them, UpdateCurrentSelectedInteractObject moves the lifted item between its start
 * point and world targets. Touch input runs through the phases of TouchAction, which reads the
 * mouseOverItemTarget set by hint areas. A used item is destroyed, and ArrangeItems slides the
 * remaining bag children into evenly spaced slots, with IsItemArranging blocking input while that
 * happens.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Scripts.Sound;
using Assets.Scripts.Game.Common.GameLogic;

using DG.Tweening;


namespace Assets.Scripts.Common
{
    public partial class TUIToggleItemManager : MonoBehaviour
    {
        /// <summary>
        /// Items in bag order. The list is created in Start, so an item added before Start runs
        /// finds no list.
        /// </summary>
        private List<TUIToggleItem> m_ToggleItemList;
        /// <summary>
        /// Index of the item in hand or selected by joystick. Int32.MaxValue means none, and the
        /// range checks in SecondInteractAction and TouchAction reject it.
        /// </summary>
        private int m_ItemIndex = System.Int32.MaxValue;
        /// <summary>
        /// Set when a touch Began hits a switched-on item and cleared when the touch Ends. Hint
        /// areas only track the cursor while it is set.
        /// </summary>
        public bool mouseMoving { get; private set; }
        /// <summary>
        /// Item target under the cursor, set and cleared by hint areas. TouchAction uses it both
        /// for the highlight and as the drop target.
        /// </summary>
        public TUIItemTarget mouseOverItemTarget { get; set; }

        private Vector3 m_TouchBeginPos = new Vector3();
        /// <summary>
        /// Last cursor point in the bag's local space. Each Moved phase moves the item by the
        /// difference from this point.
        /// </summary>
        private Vector2 m_PreviousPosition;

        /// <summary>
        /// Resting position of the item lifted by the joystick, moved 20 units left and 20 up.
        /// UpdateCurrentSelectedInteractObject snaps the item back here.
        /// </summary>
        private Vector2 m_ItemStartPoint;
        /// <summary>
        /// Records whether the joystick cursor is on the start point rather than on a world target.
        /// The second press reads it to choose between returning the item and trying to use it.
        /// </summary>
        private bool m_IsStartPoint = true;
        /// <summary>
        /// True from the first press of SecondInteractAction until the item is returned or used.
        /// </summary>
        private bool m_IsJoystickMoving = false;

        /// <summary>
        /// True while ArrangeItems slides items. SecondInteractAction and TouchAction ignore input
        /// in that time.
        /// </summary>
        public bool IsItemArranging { get; private set; }

        void Start()
        {
            m_ToggleItemList = new List<TUIToggleItem>();
        }

        #region 高亮控制
        static void SwitchHighlight(TUIToggleItem toggleItem, bool isHighligth)
        {
            // Acts only when the state changes, so repeated Stationary frames do not restart the
            // tween. A highlighted item grows to 1.5 times its size over 0.1 seconds.
            if (isHighligth != toggleItem.isHighligth)
            {
                toggleItem.isHighligth = isHighligth;

                if (isHighligth)
                {
                    toggleItem.GetComponent<RectTransform>().DOScale(new Vector3(1.5f, 1.5f, 1f), 0.1f);
                }
                else
                {
                    toggleItem.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.1f);
                }
            }
        }
        #endregion

        #region 拖动物品
        // 整理物品
        private void ArrangeItems()
        {
            // Walks the bag content's children rather than m_ToggleItemList, so it sees the
            // hierarchy after DestroyImmediate has taken a used item out.
            for (int n = 0; n < TMonoSingleton<TUIManager>.instance.uibagManager.bagContent.transform.childCount; n++)
            {
                // Slot n sits n row steps away. For example, with a spacing of 10 and an item
                // height of 100, the third child (n = 2) goes to y = 220.
                float targetY = (TConstants.kItemSpacingY + TConstants.kItemSize.y) * n;
                Transform itemTransform = TMonoSingleton<TUIManager>.instance.uibagManager.bagContent.transform.GetChild(n);
                // The 0.01 tolerance skips items already in place. If nothing moves,
                // IsItemArranging is never set.
                if (Mathf.Abs(targetY - itemTransform.GetComponent<RectTransform>().anchoredPosition.y) < 0.01f)
                    continue;   // 物品本来就在目标位置，不做任何操作

                IsItemArranging = true;

                // The stored origin is updated first, so a later ReturnItemToBar snaps the item to
                // its new slot, not its old one.
                itemTransform.GetComponent<TUIToggleItem>().itemOriginAnchoredPosition.y = targetY;

                // All moved items tween for the same duration, and each tween clears
                // IsItemArranging when it completes.
                itemTransform.GetComponent<RectTransform>().DOAnchorPosY(targetY, TMonoSingleton<TUIManager>.instance.uibagManager.addItemDuraction).
                    OnComplete(delegate()
                    {
                        IsItemArranging = false;
                    });
            }
        }

        private void MoveItemToTarget(GameObject targObject, TUIToggleItem toggleItem, UnityEngine.Events.UnityAction callback)
        {
            // Projects the world object to screen space through the main camera, then into
            // bagContent's local space through the UI camera. The item's tween therefore ends over
            // the object as it appears on screen.
            Vector3 targetScreenPoint = Camera.main.WorldToScreenPoint(targObject.transform.position);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(TMonoSingleton<TUIManager>.instance.uibagManager.bagContent.GetComponent<RectTransform>(), targetScreenPoint, TMonoSingleton<TUIManager>.instance.uiCamera, out localPoint);
            Debug.Log("localPoint:" + localPoint);
            toggleItem.GetComponent<RectTransform>().DOLocalMove(localPoint, TMonoSingleton<TUIManager>.instance.uibagManager.addItemDuraction).OnComplete(delegate()
            {
                // The callback runs only after the tween completes.
                if (callback != null) callback();
            });
        }
        #endregion

        #region 对外功能接口
        public int itemIndex
        {
            get { return m_ItemIndex; }
        }

        public int ItemCount
        {
            get { return m_ToggleItemList.Count; }
        }

        public bool isJoystickMoving
        {
            get
            {
                return m_IsJoystickMoving;
            }
        }

        /// <summary>
        /// The first press lifts the selected item. The second press returns it to the bag or uses
        /// it on the selected interact object.
        /// </summary>
        public void SecondInteractAction()
        {
            // Input is ignored while canOperateBag is off, which CloseBagAction arranges during
            // closing, and while items are being rearranged.
            if (!TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag)
                return;

            if (IsItemArranging)
                return;

            // The range check also rejects the Int32.MaxValue none value.
            if (m_ItemIndex >= 0 && m_ItemIndex < m_ToggleItemList.Count)
            {
                if (!m_IsJoystickMoving)  // 开始拖动
                {
                    // Lifts the item over 0.1 seconds. For example, an item resting at (0, -220)
                    // moves to (-20, -200).
                    m_ItemStartPoint = m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>().anchoredPosition + new Vector2(-20, 20);
                    m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>().DOAnchorPos(m_ItemStartPoint, 0.1f);
                    m_IsJoystickMoving = true;
                    // A new drag starts with the cursor on the start point, so an immediate second
                    // press returns the item.
                    m_IsStartPoint = true;
                    TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayBagConfirmKey);
                }
                else // 物品拖动完
                {
                    if (m_IsStartPoint)   // 回到背包
                    {
                        // ReturnItemToBar runs synchronously, so the flag is cleared before this
                        // call returns.
                        ReturnItemToBar(m_ToggleItemList[m_ItemIndex], () => { m_IsJoystickMoving = false; });
                    }
                    else                    //尝试发送物品
                    {
                        Debug.Log("匹配");
                        GameObject targObject = TMonoSingleton<TInteractManager>.instance.GetSelectedInteractObject();
                        string outState;
                        TUIItemTarget outItemTarget;
                        // The selected interact object must exist and accept the item. The bag
                        // manager then supplies the target and the FSM state to enter.
                        if (targObject != null && TMonoSingleton<TUIManager>.instance.uibagManager.TrySendItemTargetActive(targObject, out outItemTarget, out outState))
                        {
                            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayUITakeOutKey);
                            // Destroys the item and removes it from the list, so the index now
                            // points to the item that followed it.
                            RemoveUIToggleItem(m_ToggleItemList[m_ItemIndex]);

                            if (m_ToggleItemList.Count > 0)
                            {
                                // Clamps the selection when the last entry was used. For example,
                                // with 3 items and index 2 used, Count becomes 2 and the selection
                                // moves to index 1.
                                if (m_ItemIndex >= m_ToggleItemList.Count)
                                    m_ItemIndex = m_ToggleItemList.Count - 1;
                                m_ToggleItemList[m_ItemIndex].isOn = true;
                                TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = m_ToggleItemList[m_ItemIndex].gameObject.name;
                                // Re-evaluates which items are enabled for the current
                                // interaction. Under joystick input this may reselect the first
                                // enabled item.
                                SetToggleOn();
                            }
                            else
                            {
                                // An empty bag leaves nothing to select, so the index returns to
                                // the none value.
                                m_ItemIndex = System.Int32.MaxValue;
                                TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = string.Empty;
                            }
                            m_IsJoystickMoving = false;
                            // Runs after removal, so the destroyed item is no longer among the
                            // bag's children.
                            ArrangeItems();

                            if (TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager == null)
                            {
                                TMonoSingleton<TInteractManager>.instance.HideHints();
                            }

                            // The target's FSM changes state only after the list and the layout
                            // have been updated.
                            var playMaker = outItemTarget.playMakerFSM;
                            if (playMaker != null)
                            {
                                playMaker.SetState(outState);
                            }
                        }
                        else // 没有匹配
                        {
                            // When nothing matches, the bag's interaction objects are shown again
                            // and the item returns to its slot.
                            TMonoSingleton<TInteractManager>.instance.ShowBagInteractObject();

                            ReturnItemToBar(m_ToggleItemList[m_ItemIndex], () => { m_IsJoystickMoving = false; });
                        }
                    }
                }                        
            }
        }

        /// <summary>
        /// Back input cancels an active joystick drag. With no drag in progress, it closes the bag.
        /// </summary>
        public void SecondReturnAction()
        {
            if (m_IsJoystickMoving)
            {
                if (m_ItemIndex < m_ToggleItemList.Count)
                {
                    TMonoSingleton<TInteractManager>.instance.ShowBagInteractObject();

                    // After the return, a current second-interact manager is put back into bag
                    // interaction state.
                    ReturnItemToBar(m_ToggleItemList[m_ItemIndex], () => {
                        m_IsJoystickMoving = false;
                        if (TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager != null)
                        {
                            TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager.isBagInteractState = true;
                        }
                    });
                }
            }
            else
            {
                CloseBagAction();
            }
        }

        public void CloseBagAction()
        {
            // An item in hand is returned first, and the bag closes from the return callback.
            if (m_IsJoystickMoving)
            {
                TMonoSingleton<TInteractManager>.instance.HideHints();
                ReturnItemToBar(m_ToggleItemList[m_ItemIndex], () =>
                {
                    m_IsJoystickMoving = false;
                    // canOperateBag is saved and held false during the close animation so no input
                    // reaches the bag. It is restored when _innerCloseBag reports completion.
                    bool acanOperateBag = TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag;
                    TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag = false;
                    TMonoSingleton<TUIManager>.instance.uibagManager._innerCloseBag(() =>
                    {
                        TMonoSingleton<TInteractManager>.instance.ExitInteractForBag();
                        TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag = acanOperateBag;
                        m_ItemIndex = System.Int32.MaxValue;  //调出背包时，让物体的选中为空

                        // After closing, ShouldShakeBag decides whether the bag shakes.
                        bool bshakeBag = TMonoSingleton<TUIManager>.instance.uibagManager.ShouldShakeBag();
                        TMonoSingleton<TUIManager>.instance.uibagManager.ShakeBag(bshakeBag);
                    });
                });
            }
            else
            {
                bool acanOperateBag = TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag;
                TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag = false;
                TMonoSingleton<TInteractManager>.instance.HideHints();

                TMonoSingleton<TUIManager>.instance.uibagManager._innerCloseBag(() =>
                {
                    TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag = acanOperateBag;
                    TMonoSingleton<TInteractManager>.instance.ExitInteractForBag();

                    m_ItemIndex = System.Int32.MaxValue;  //调出背包时，让物体的选中为空

                    bool bshakeBag = TMonoSingleton<TUIManager>.instance.uibagManager.ShouldShakeBag();
                    TMonoSingleton<TUIManager>.instance.uibagManager.ShakeBag(bshakeBag);
                });
            }
        }

        public void UpdateCurrentSelectedInteractObject(GameObject currentBagObjectGame, bool isStartPoint)
        {
            // The flag is stored even when no drag is active, because SecondInteractAction reads
            // it on the second press.
            m_IsStartPoint = isStartPoint;
            if (m_IsJoystickMoving)
            {
                if (!isStartPoint)
                {
                    if (currentBagObjectGame != null)
                    {
                        Vector2 dic;
                        // Places the item at the point WorldToRectTransform derives from the
                        // object's world position, then plays the move sound.
                        WorldToRectTransform(currentBagObjectGame.transform.position, out dic);

                        m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>().localPosition = dic;

                        TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayGearMoveKey);
                    }
                }
                else
                {
                    // With the cursor back on the start point, the item snaps to the lifted
                    // position without a tween.
                    m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>().anchoredPosition = m_ItemStartPoint;
                }
            }
        }

        public void SelectItemByMouse()
        {
            // Switches off every enabled item. Disabled items keep their state.
            for (int i = 0; i < m_ToggleItemList.Count; i++)
            {
                if (m_ToggleItemList[i].itemEnabled)
                {
                    m_ToggleItemList[i].isOn = false;
                }
            }
        }

        // 键值切换物品
        public void SelectItemByJoystick(float vertical)
        {
            if (!TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag)
                return;

            if (m_ToggleItemList.Count > 0)
            {
                if (vertical > 0)
                {
                    // Scans down the list for the next enabled item, skipping disabled ones, and
                    // keeps the current selection if none follows. With no selection
                    // (Int32.MaxValue), the + 1 wraps to Int32.MinValue in unchecked arithmetic,
                    // so the i >= 0 check ends the loop at once.
                    for (int i = m_ItemIndex + 1; i >= 0 && i < m_ToggleItemList.Count; i++)
                    {
                        if (m_ToggleItemList[i].itemEnabled)
                        {
                            // The old selection is switched off before the index moves.
                            m_ToggleItemList[m_ItemIndex].isOn = false;
                            m_ItemIndex = i;
                            m_ToggleItemList[i].isOn = true;
                            TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = m_ToggleItemList[i].gameObject.name;
                            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayPickInbagKey);
                            break;
                        }
                    }
                }
                else if (vertical < 0)
                {
                    // Same scan in the other direction. From the none value the start index is far
                    // past Count, so nothing gets selected.
                    for (int i = m_ItemIndex - 1; i >= 0 && i < m_ToggleItemList.Count; i--)
                    {
                        if (m_ToggleItemList[i].itemEnabled)
                        {
                            m_ToggleItemList[m_ItemIndex].isOn = false;
                            m_ItemIndex = i;
                            m_ToggleItemList[i].isOn = true;
                            TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = m_ToggleItemList[i].gameObject.name;
                            TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayPickInbagKey);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the first touch by phase: Began picks the switched-on item under it, Moved drags
        /// it, Stationary updates its highlight, and Ended tries to use it on mouseOverItemTarget.
        /// </summary>
        public void TouchAction(TouchEvent touchEvent)
        {
            if (!TMonoSingleton<TUIManager>.instance.uibagManager.canOperateBag)
                return;

            if (IsItemArranging)
                return;
                     
            if (touchEvent != null && touchEvent.touches.Length > 0)
            {
                Touch touch = touchEvent.touches[0];
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // Only switched-on items take part in the hit test, and the first one
                        // under the touch becomes the item in hand.
                        for (int i = 0; i < m_ToggleItemList.Count; i++)
                        {
                            TUIToggleItem toggleItem = m_ToggleItemList[i];

                            if (toggleItem.isOn)
                            {
                                bool clickResult = RectTransformUtility.RectangleContainsScreenPoint(toggleItem.GetComponent<RectTransform>(), touch.position, TMonoSingleton<TUIManager>.instance.uiCamera);
                                m_TouchBeginPos = touch.position;

                                if (clickResult)
                                {
                                    m_ItemIndex = i;
                                    // Records the touch in the bag's local space as the base for
                                    // the Moved deltas.
                                    TMonoSingleton<TUIManager>.instance.uibagManager.ScreenPointToLocalPointInRectangle(touch.position, out m_PreviousPosition);
                                    TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = toggleItem.gameObject.name;

                                    mouseMoving = true;

                                    break;
                                }
                                else
                                {
                                    Debug.Log("click fail");
                                }
                            }
                        }

                        // When no item was hit, this uses whatever index was already set.
                        if (m_ItemIndex >= 0 && m_ItemIndex < m_ToggleItemList.Count)
                        {
                            Vector2 localCursor;
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>(), touch.position, TMonoSingleton<TUIManager>.instance.uiCamera, out localCursor);
                            // Shifts the item by the touch point's offset within the item's own
                            // rect, plus 100 units down. For example, a touch at local (10, 30)
                            // moves it by (10, -70).
                            m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>().anchoredPosition += new Vector2(localCursor.x, localCursor.y - 100);
                        }

                        break;
                    case TouchPhase.Moved:
                        if (m_ItemIndex >= 0 && m_ItemIndex < m_ToggleItemList.Count)
                        {
                            Vector2 localCursor;
                            TMonoSingleton<TUIManager>.instance.uibagManager.ScreenPointToLocalPointInRectangle(touch.position, out localCursor);
                            // The drag is incremental. For example, a previous point of (50, 80)
                            // and a current point of (60, 75) move the item by (10, -5).
                            var offset = localCursor - m_PreviousPosition;

                            m_ToggleItemList[m_ItemIndex].GetComponent<RectTransform>().anchoredPosition += offset;

                            m_PreviousPosition = localCursor;
                        }
                        break;
                    case TouchPhase.Stationary:
                        if (m_ItemIndex >= 0 && m_ItemIndex < m_ToggleItemList.Count)
                        {
                            // The highlight turns on only when the hovered target accepts the item
                            // and turns off when there is no target. A target that does not accept
                            // the item leaves the highlight as it was.
                            if (mouseOverItemTarget != null)
                            {
                                if (TMonoSingleton<TUIManager>.instance.uibagManager.CheckItemTarget(mouseOverItemTarget))
                                {
                                    SwitchHighlight(m_ToggleItemList[m_ItemIndex], true);
                                }
                            }                           
                            else
                            {
                                SwitchHighlight(m_ToggleItemList[m_ItemIndex], false);
                            }
                        }
                        break;
                    case TouchPhase.Ended:
                        if (m_ItemIndex >= 0 && m_ItemIndex < m_ToggleItemList.Count)
                        {
                            TUIItemTarget itemTarget = mouseOverItemTarget;
                            string handleItemEventStateName = string.Empty;

                            // Uses the two-argument overload. The target can be null when the
                            // touch ends outside every hint area, and the bag manager decides the
                            // result.
                            if (TMonoSingleton<TUIManager>.instance.uibagManager.TrySendItemTargetActive(itemTarget, out handleItemEventStateName))
                            {
                                if (TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager == null)
                                {
                                    TMonoSingleton<TInteractManager>.instance.HideHints();
                                }
                                var handleItemEventPlayMaker = itemTarget.playMakerFSM;
                                if (handleItemEventPlayMaker != null)
                                {
                                    handleItemEventPlayMaker.SetState(handleItemEventStateName);
                                    // The item is used up only when the target has an FSM to enter
                                    // the state on. The list is then rearranged and the hover
                                    // target cleared.
                                    RemoveUIToggleItem(m_ToggleItemList[m_ItemIndex]);
                                    ArrangeItems();

                                    mouseOverItemTarget = null;
                                }                               
                            }
                            else // 尝试物品没有结果
                            {
                                // When the item has no result, it snaps back to its slot.
                                ReturnItemToBar(m_ToggleItemList[m_ItemIndex]);
                            }
                        }

                        // Every Ended phase drops the selection and ends mouse tracking, whatever
                        // the outcome.
                        m_ItemIndex = System.Int32.MaxValue;
                        mouseMoving = false;
                        break;
                }
            }
        }
        #endregion

        #region 私有功能接口

        private static void ReturnItemToBar(TUIToggleItem toggleItem, UnityEngine.Events.UnityAction OnReturnItemToBarComplete = null)
        {
            // Runs synchronously: scale and position reset at once, and the callback runs before
            // this method returns. A null item skips everything, the callback included.
            if (toggleItem != null)
            {
                TGameObjectSingleton<TSoundRelationship>.instance.PlayForKey(TConstants.WwisePlayPickInbagKey);

                // isStatic is off while the position is written and switched back on afterwards.
                toggleItem.isStatic = false;

                toggleItem.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                toggleItem.GetComponent<RectTransform>().anchoredPosition = toggleItem.itemOriginAnchoredPosition;
                toggleItem.isStatic = true;

                if (OnReturnItemToBarComplete != null)
                    OnReturnItemToBarComplete();
            }
        }

        public void ClearUIToggleItem()
        {
            // DestroyImmediate takes the objects out of the hierarchy at once. Null entries are
            // skipped, and m_ItemIndex keeps its value.
            foreach (var item in m_ToggleItemList)
            {
                if (item != null)
                    DestroyImmediate(item.gameObject);
            }

            m_ToggleItemList.Clear();
        }

        public void AddUIToggleItem(TUIToggleItem toggleItem)
        {
            // A null item is rejected with an error, so this method never adds a null.
            if (toggleItem != null)
                m_ToggleItemList.Add(toggleItem);
            else
                Debug.LogError("toggleItem is null");
        }

        /// <summary>
        /// 使用上来移除ToggleItem
        /// </summary>
        public void RemoveUIToggleItem(TUIToggleItem toggleItem)
        {
            // The index is read before removal so the bag manager drops the name entries at the
            // same position. An item not in the list gives -1.
            int index = m_ToggleItemList.IndexOf(toggleItem);
            TMonoSingleton<TUIManager>.instance.uibagManager.RemoveItemNameAndTextureName(index);
            m_ToggleItemList.Remove(toggleItem);
            // Immediate destruction lets ArrangeItems, which both use paths call right after, see
            // the reduced child count.
            DestroyImmediate(toggleItem.gameObject);
        }
        #endregion

        // 由背包调用
        // 恢复状态
        public void RestoreStatus()
        {
            for (int i = 0; i < m_ToggleItemList.Count; i++)
            {
                // Unity's bool conversion skips destroyed items.
                if (m_ToggleItemList[i])
                {
                    m_ToggleItemList[i].RestoreStatus();
                }
            }
        }

        public void RestoreStatusExceptItem(GameObject exceptItem)
        {
            for (int i = 0; i < m_ToggleItemList.Count; i++)
            {
                // Switches off every item except the given one, which keeps its state.
                if (m_ToggleItemList[i].gameObject != exceptItem)
                {
                    m_ToggleItemList[i].isOn = false;
                }
            }
        }

        public void SetToggleOn()
        {
            // Inside a second interaction, items are refreshed only when the manager has objects
            // and ShouldShakeBag agrees. Otherwise they are refreshed when the selected interact
            // object's hint type is Bag or Exchange, and restored in every other case.
            TSecondInteractObjectManager currentSecondInteractObjectManager = TMonoSingleton<TInteractManager>.instance.currentSecondInteractObjectManager;
            if (currentSecondInteractObjectManager != null)
            {
                if (currentSecondInteractObjectManager.secondInteractObjects != null && TMonoSingleton<TUIManager>.instance.uibagManager.ShouldShakeBag())
                {
                    int firstCanMerge = RefreshToggleList();
                    // With joystick input the first enabled item becomes the selection. Other
                    // input types get no preselection.
                    if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick && firstCanMerge >= 0 && firstCanMerge < m_ToggleItemList.Count)
                    {
                        m_ItemIndex = firstCanMerge;
                        m_ToggleItemList[firstCanMerge].isOn = true;
                        TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = m_ToggleItemList[firstCanMerge].gameObject.name;
                    }

                    // Set even when no item could be preselected.
                    currentSecondInteractObjectManager.isBagInteractState = true;
                }
            }
            else
            {
                GameObject selectedInteractObject = TMonoSingleton<TInteractManager>.instance.GetSelectedInteractObject();
                if (selectedInteractObject != null && selectedInteractObject.GetComponent<InteractHintController>() != null &&
                    (selectedInteractObject.GetComponent<InteractHintController>().hintType == InteractHintType.Bag || selectedInteractObject.GetComponent<InteractHintController>().hintType == InteractHintType.Exchange))
                {
                    int firstCanMerge = RefreshToggleList();
                    if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Joystick)
                    {
                        if (firstCanMerge >= 0 && firstCanMerge < m_ToggleItemList.Count)
                        {
                            m_ItemIndex = firstCanMerge;
                            m_ToggleItemList[firstCanMerge].isOn = true;
                            TMonoSingleton<TUIManager>.instance.uibagManager.currentItemName = m_ToggleItemList[firstCanMerge].gameObject.name;
                        }
                    }
                    else if (TPrefabSingleton<TInputManager>.instance.inputType == TInputManager.InputType.Keyboard)
                    {
                    }
                    
                }
                else
                {
                    RestoreStatus();
                }
            }
        }

        /// <summary>
        /// 刷新物品注册状态
        /// </summary>
        /// <returns>
        /// 返回第一个可以点选的物品在列表中的位置
        /// </returns>
        private int RefreshToggleList()
        {
            // -1 means no item is enabled, and callers check the range before using the result.
            int firstCanMerge = -1;
            for (int i = 0; i < m_ToggleItemList.Count; i++)
            {
                // Every item is refreshed, including those after the first enabled one.
                m_ToggleItemList[i].RefreshItem();
                if (firstCanMerge == -1 && m_ToggleItemList[i].itemEnabled)
                {
                    firstCanMerge = i;
                }
            }

            return firstCanMerge;
        }
    }
}
