/*
 * Contract for rebuilding a message from bytes, with the structure detected, named, or given
 * directly.
 */
namespace Albeno.Commons.Messaging
{
    public interface IDeserializer
    {
        IMessage Deserialize(byte[] bytes);

        IMessage Deserialize(byte[] bytes, string name);

        IMessage Deserialize(byte[] bytes, IMessageStructure structure);
    }
}
