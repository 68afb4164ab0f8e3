/*
 * Contract for turning a message into bytes according to its structure.
 */
namespace Albeno.Commons.Messaging
{
    public interface ISerializer
    {
        byte[] Serialize(IMessage message);
    }
}
