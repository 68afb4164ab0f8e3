using System;

namespace ECR_API.Exceptions
{
    /// <summary>
    /// Base of every error raised by the ECR API.
    /// </summary>
    public class ECRException : Exception
    {
        public ECRException(string message) : base(message) { }

        public ECRException(string message, Exception innerException) : base(message, innerException) { }
    }
}
