namespace Albeno.IngenicoBull
{
    /// <summary>
    /// The terminal answered a request with an error message.
    /// </summary>
    public class ErrorResponseException : IngenicoBullException
    {
        public ErrorResponseException(string message) : base(message) { }
    }
}
