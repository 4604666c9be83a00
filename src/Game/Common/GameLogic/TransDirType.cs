/*
 * Transfer direction choice; AdjustByParam is the same value as BothDir.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum TransDirType
    {
        Positive,
        Negative,
        /// <summary>
        /// 根据玩家朝向决定正负方向
        /// </summary>
        BothDir,
        AdjustByParam = BothDir,
    }
}
