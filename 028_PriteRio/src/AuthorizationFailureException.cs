using System;

namespace PriteRio
{
    /// <summary>
    /// The terminal declined or did not answer; Response holds its reply when there was one.
    /// </summary>
    public class AuthorizationFailureException : BankSoftException
    {
        private readonly IAuthorizationResponse response;

        public AuthorizationFailureException()
        {
        }

        public AuthorizationFailureException(String message) : base(message)
        {
        }

        public AuthorizationFailureException(String message, IAuthorizationResponse response) : base(message)
        {
            this.response = response;
        }

        public IAuthorizationResponse Response
        {
            get { return response; }
        }
    }
}
