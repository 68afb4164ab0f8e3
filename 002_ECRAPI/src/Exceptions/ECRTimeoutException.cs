namespace ECR_API.Exceptions
{
    /// <summary>
    /// The terminal did not acknowledge a sent message in time.
    /// </summary>
    public class ECRTimeoutException : ECRCommunicationException
    {
        public ECRTimeoutException(string message) : base(message) { }
    }
}
