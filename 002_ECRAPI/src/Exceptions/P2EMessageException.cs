namespace ECR_API.Exceptions
{
    /// <summary>
    /// A message received from the terminal cannot be decoded.
    /// </summary>
    public class P2EMessageException : ECRException
    {
        public P2EMessageException(string message) : base(message) { }
    }
}
