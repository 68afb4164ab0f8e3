/*
 * Structure element defined by a constant byte sequence, usable as a delimiter after dynamic
 * elements.
 */
namespace Albeno.Commons.Messaging
{
    public interface IFixedMessageStructureElement : IMessageStructureElement
    {
        byte[] Bytes { get; }
    }
}
