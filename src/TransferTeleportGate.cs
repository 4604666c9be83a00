/*
 * Gate variant that links to a partner teleport gate and has an axis and a to-shadow flag.
 */
using UnityEngine;
using Assets.Scripts.Game.Common.GameLogic;

/// <summary>
/// ワープ機能
/// </summary>
public class TransferTeleportGate : BaseTransferGate
{
    public TransferTeleportGate teleportObj;
    public AxisType axisType;
    public bool toShadow = false;
}
