/*
 * Kind tag per controller; DragDropItemController sets DragDropItem in Awake.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum ControllerType
    {
        Base,
        Button,
        DragItem,
        DropSlot,
        DragDropItem,
    }
}
