using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The serial line to the terminal failed.
    /// </summary>
    public class CommunicationErrorException : CommunicationException
    {
        public CommunicationErrorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
