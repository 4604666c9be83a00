/*
 * Transfer between worlds; ToShadowWorld is the same value as TransToShadow.
 */
namespace Assets.Scripts.Game.Common.GameLogic
{
    public enum TransferType
    {
        TransToShadow,
        TransFromShadow,
        ToShadowWorld = TransToShadow,
    }
}
