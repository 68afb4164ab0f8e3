namespace PririDex
{
    /// <summary>
    /// The terminal answered with an error; the message holds its reason.
    /// </summary>
    public class ErrorResponseException : DratetiaException
    {
        public ErrorResponseException(string message) : base(message)
        {
        }
    }
}
