using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The ECR API failed to talk to the terminal.
    /// </summary>
    public class CommunicationException : IngenicoBullException
    {
        public CommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
