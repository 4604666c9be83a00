/*
 * Kinds of button hint icon; only Normal is defined.
 */
namespace Assets.Scripts.Common
{
    public enum ButtonHintType
    {
        Normal,
    }
}
