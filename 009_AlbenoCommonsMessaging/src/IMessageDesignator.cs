/*
 * Byte sequence expected at a given offset, used to recognise which structure a message has.
 */
namespace Albeno.Commons.Messaging
{
    public interface IMessageDesignator
    {
        int Position { get; }

        byte[] Sequence { get; }
    }
}
