namespace Albeno.Commons.Messaging
{
    using System;

    /// <summary>
    /// Thrown when the registered structures do not allow the lookup asked for.
    /// </summary>
    public class InvalidInitializationException : InitializationException
    {
        public InvalidInitializationException(String message) : base(message)
        {
        }
    }
}
