using System;

namespace Albeno.Commons.Communication
{
    /// <summary>
    /// Root of this namespace's exception types; also thrown when a connection cannot be opened.
    /// </summary>
    public class CommunicationException : ApplicationException
    {
        public CommunicationException(String message) : base(message)
        {
        }

        public CommunicationException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
