/*
 * Supported aspect ratios numbered from 0, with -1 marking an invalid ratio.
 */
namespace Assets.Scripts.Common
{
    // Index into TGameOptionSetting.screenRatio.
    public enum ScreenResRatio
    {
        Screen_Invalid = -1,
        Screen_16x9 = 0,
        Screen_16x10 = 1,
        Screen_5x4 = 2,
        Screen_4x3 = 3,
        Screen_3x2 = 4,
    }
}
