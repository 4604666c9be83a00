/*
 * Tracks two slots: the bound slot, linked both ways through the slot's bindItemController, and
 * the hovered slot, which alone is highlighted. Start marks orgBindSlot as an original slot and
 * binds to it, and drop checks refuse other items' original slots.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    /// <summary>
    /// 可拖放到滑槽(DropSlotController)中的拖拽物件
    /// </summary>
    public class DragDropItemController : DragItemController
    {
        /// <summary>
        /// 初始所在的滑槽
        /// </summary>
        public DropSlotController orgBindSlot;

        /// <summary>
        /// bindDropZone is where the item sits; curDropZone is the slot last entered and not yet
        /// exited.
        /// </summary>
        private DropSlotController bindDropZone;
        private DropSlotController curDropZone;

        protected override void Awake()
        {
            base.Awake();
            _controllerType = ControllerType.DragDropItem;
        }

        protected override void Start()
        {
            base.Start();
            if (orgBindSlot)
            {
                // Flagged before binding so CheckValidDropZone on other items rejects this slot
                // from the start.
                orgBindSlot.isOriginalBindSlot = true;
                BindDropZone(orgBindSlot);
            }
        }

        public DropSlotController GetBindDropZone()
        {
            return bindDropZone;
        }

        public DropSlotController GetCurDropZone()
        {
            return curDropZone;
        }

        /// <summary>
        /// 绑定到滑槽（null表示解除绑定）
        /// </summary>
        public void BindDropZone(DropSlotController dropZone)
        {
            // The old slot's back-reference is cleared only if it still names this item, so a slot
            // already taken by another item keeps that item.
            if (bindDropZone && bindDropZone.bindItemController == this)
            {
                bindDropZone.bindItemController = null;
            }
            bindDropZone = dropZone;
            if (dropZone)
            {
                dropZone.bindItemController = this;
            }
        }

        /// <summary>
        /// 可放入的滑槽：非初始滑槽，或自己的初始滑槽
        /// </summary>
        public bool CheckValidDropZone(GameObject dropZone)
        {
            DropSlotController slot = dropZone ? dropZone.GetComponent<DropSlotController>() : null;
            if (slot == null)
            {
                return false;
            }
            // Example: another item's original slot gives false, this item's own original gives
            // true, and any non-original slot gives true; a missing slot component gives false.
            // Occupancy is not checked.
            return !slot.isOriginalBindSlot || slot == orgBindSlot;
        }

        public virtual void OnEnterDropZone(DropSlotController dropZone)
        {
            // Moving to a new slot unhighlights the old one; passing null acts like
            // OnExitDropZone.
            if (curDropZone && curDropZone != dropZone)
            {
                curDropZone.OnHighlighted(false);
            }
            curDropZone = dropZone;
            if (curDropZone)
            {
                curDropZone.OnHighlighted(true);
            }
        }

        public virtual void OnExitDropZone()
        {
            if (curDropZone)
            {
                curDropZone.OnHighlighted(false);
            }
            curDropZone = null;
        }
    }
}
