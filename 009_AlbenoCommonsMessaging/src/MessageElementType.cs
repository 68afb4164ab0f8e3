/*
 * Whether an element occupies a set number of bytes or runs until a delimiter.
 */
namespace Albeno.Commons.Messaging
{
    public enum MessageElementType
    {
        FixedSize,

        DynamicSize
    }
}
