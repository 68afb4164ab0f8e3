namespace ECR_API.Exceptions
{
    /// <summary>
    /// A message field does not conform to the specification, on composing or on parsing.
    /// </summary>
    public class ECRMessageArgumentException : ECRException
    {
        public ECRMessageArgumentException(string message) : base(message) { }
    }
}
