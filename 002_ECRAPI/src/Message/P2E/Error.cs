using System;
using ECR_API.Exceptions;

namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The terminal could not carry out a request; the body is the text it shows.
    /// </summary>
    public class Error : P2EMessage, MessageDisplayable
    {
        public string DisplayMessage { get; set; }

        public Error(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body)
        {
            string value;
            try
            {
                parseVariableAlphaNumExtended(body, 0, out value, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Display message.");
            }
            DisplayMessage = value;
        }
    }
}
