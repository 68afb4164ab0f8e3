/*
 * Contract for feeding bytes and delimiter bytes into a builder that reports finished messages
 * through the MessageReceived event.
 */
using System;

namespace Albeno.Commons.Communication
{
    public interface IBinaryMessageBuilder
    {
        void Append(Byte[] bytes);
        void AddDelimiter(Byte[] bytes);
        event MessageReceivedEventHandler MessageReceived;
    }
}
