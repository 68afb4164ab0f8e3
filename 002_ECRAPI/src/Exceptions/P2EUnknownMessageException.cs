namespace ECR_API.Exceptions
{
    /// <summary>
    /// A well-formed message id that no message type is mapped to.
    /// </summary>
    public class P2EUnknownMessageException : P2EMessageException
    {
        public P2EUnknownMessageException(string message) : base(message) { }
    }
}
