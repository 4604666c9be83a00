/*
 * Holds a string constant naming a PlayMaker FSM event.
 */
namespace TOSSystem
{
    public static class TOSFsmEvent
    {
        public const string ItemToTarget = "TOS ITEM TO TARGET";
    }
}
