/*
 * Cursor categories: UI, normal and puzzle interactables, and footprint.
 */
namespace Assets.Scripts.Common
{
    public enum CursorType
    {
        UI,
        NormalInteractObj,
        PuzzleInteractObj,
        Footprint,
    }
}
