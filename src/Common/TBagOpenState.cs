/*
 * Bag panel states as short constants: closed, open, transitioning.
 */
namespace Assets.Scripts.Common
{
    // 背包界面状态
    public static class TBagOpenState
    {
        public const short Close = 0;
        public const short Open = 1;
        public const short Transing = 2;
    }
}
