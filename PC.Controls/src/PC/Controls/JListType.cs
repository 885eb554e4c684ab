/*
 * Default and Custom list kinds, valued 0 and 1 by declaration order.
 */
namespace PC.Controls
{
    public enum JListType
    {
        Default,
        Custom
    }
}
