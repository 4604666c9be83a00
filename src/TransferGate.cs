/*
 * Gate variant that stores separate axis settings for going into the shadow side and coming back
 * out.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

/// <summary>
/// 現界と影界を切り替えるゲート制御
/// </summary>
public class TransferGate : BaseTransferGate
{
    //プレイヤの移動方向を教えることで、時空の扉が進行方向に対して垂直に開くようにする
    public AxisType toShadowAxis;
    public AxisType fromShadowAxis = AxisType.MinusAxisX;
}
