/*
 * Values are set explicitly, so reordering members won't shift them.
 */
namespace TOSSystem
{
    // 位序号即 AudioConfigData.soundTypeFlag 中的位
    public enum AudioEffectType
    {
        MouseEnter = 0,
        MouseExit = 1,
        MouseEnterInteract = 2,
        MouseExitInteract = 3,
        MouseClick = 4,
    }
}
