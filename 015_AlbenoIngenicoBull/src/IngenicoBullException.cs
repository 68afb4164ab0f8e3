using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Base of every error raised by this library.
    /// </summary>
    public class IngenicoBullException : Exception
    {
        public IngenicoBullException() { }

        public IngenicoBullException(string message) : base(message) { }

        public IngenicoBullException(string message, Exception innerException) : base(message, innerException) { }
    }
}
