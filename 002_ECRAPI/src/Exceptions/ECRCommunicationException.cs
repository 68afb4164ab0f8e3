using System;

namespace ECR_API.Exceptions
{
    /// <summary>
    /// The transport to the terminal failed: the port could not be opened or written.
    /// </summary>
    public class ECRCommunicationException : ECRException
    {
        public ECRCommunicationException(string message) : base(message) { }

        public ECRCommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
