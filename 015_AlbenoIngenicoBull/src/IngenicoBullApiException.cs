using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The request could not be carried to the terminal; the transaction's state is unknown and can be read from the terminal's log.
    /// </summary>
    public class IngenicoBullApiException : IngenicoBullException
    {
        public IngenicoBullApiException(string message, Exception innerException) : base(message, innerException) { }
    }
}
