namespace PririDex
{
    /// <summary>
    /// A command received no response manager for its request.
    /// </summary>
    public class NullResponseException : DratetiaException
    {
        public NullResponseException(string message) : base(message)
        {
        }
    }
}
