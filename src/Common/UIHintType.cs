/*
 * Two hint kinds; NormalObject is zero, the enum's default value.
 */
namespace Assets.Scripts.Common
{
    public enum UIHintType
    {
        NormalObject,
        CommonInteractObject,
    }
}
