namespace Albeno.Commons.Messaging
{
    using System;

    /// <summary>
    /// Thrown when a message or element cannot be turned into bytes or back.
    /// </summary>
    public class SerializationException : ApplicationException
    {
        public SerializationException(String message) : base(message)
        {
        }

        public SerializationException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
