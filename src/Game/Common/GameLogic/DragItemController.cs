/*
 * Base for draggable items: it marks its type as DragItem on Awake and provides empty enter/exit
 * drag-mode hooks that subclasses can override.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class DragItemController : BaseController
    {
        protected override void Awake()
        {
            base.Awake();
            _controllerType = ControllerType.DragItem;
        }

        public virtual void OnEnterDragMode()
        {

        }

        public virtual void OnExitDragMode()
        {

        }
    }
}
