/*
 * Interaction hint kinds: none, bag or exchange.
 */
namespace Assets.Scripts.Common
{
    public enum InteractHintType
    {
        None,
        Bag,
        Exchange,
    }
}
