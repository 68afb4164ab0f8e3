using System.Collections.Generic;

namespace ECR_API.Message
{
    /// <summary>
    /// Splits the bytes received from the terminal into whole messages, with the framing removed.
    /// </summary>
    public abstract class P2EMessageDecomposer
    {
        /// <summary>
        /// Forgets a partly received message.
        /// </summary>
        internal abstract void Reset();

        /// <summary>
        /// Adds received bytes and returns the messages they complete.
        /// </summary>
        internal abstract IList<byte[]> Decompose(byte[] data);
    }
}
