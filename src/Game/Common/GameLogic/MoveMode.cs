/*
 * Lists the movement modes; MouseMode has NormalMode's value 0, so the two compare equal and a
 * switch cannot hold a case for each.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum MoveMode
    {
        NormalMode,
        ShadowMode,
        NarrowPathMode,
        InclineMode,
        /// <summary>
        /// 鼠标点击移动即普通模式
        /// </summary>
        MouseMode = NormalMode,
    }
}
