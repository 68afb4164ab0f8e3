using System;

namespace Albeno.Commons.Communication
{
    /// <summary>
    /// Thrown by a synchronous Send or Receive when no whole message arrives within the timeout.
    /// </summary>
    public class CommunicationTimeout : CommunicationException
    {
        public CommunicationTimeout(String message) : base(message)
        {
        }
    }
}
