using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The terminal did not acknowledge a request in time.
    /// </summary>
    public class CommunicationTimeoutException : CommunicationException
    {
        public CommunicationTimeoutException(string message, Exception innerException) : base(message, innerException) { }
    }
}
