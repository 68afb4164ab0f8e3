using System;

namespace Albeno.Commons.Communication
{
    /// <summary>
    /// Thrown by CommunicatorFactory for a configuration type it has no communicator for.
    /// </summary>
    public class CommunicatorCreationException : CommunicationException
    {
        public CommunicatorCreationException(String message) : base(message)
        {
        }
    }
}
