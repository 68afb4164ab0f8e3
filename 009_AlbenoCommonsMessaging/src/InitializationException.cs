namespace Albeno.Commons.Messaging
{
    using System;

    /// <summary>
    /// Thrown when a structure cannot be registered.
    /// </summary>
    public class InitializationException : ApplicationException
    {
        public InitializationException(String message) : base(message)
        {
        }

        public InitializationException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
