/*
 * Turns one structure element and its data value into bytes.
 */
namespace Albeno.Commons.Messaging
{
    public interface IMessageElementSerializer
    {
        byte[] Serialize(IMessageStructureElement element, object data);
    }
}
