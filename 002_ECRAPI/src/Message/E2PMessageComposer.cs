/*
 * Contract for framing an encoded message into the bytes handed to the transport.
 */
namespace ECR_API.Message
{
    public abstract class E2PMessageComposer
    {
        internal abstract byte[] Compose(byte[] message);
    }
}
