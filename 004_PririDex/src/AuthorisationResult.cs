/*
 * Pairs a terminal response with optional error text; the response managers here return an empty
 * response plus text when conversion fails, so a non-null ResponseError, not a null Response,
 * signals failure.
 */
namespace PririDex
{
    public class AuthorisationResult
    {
        private IAuthorisationResponse response;
        private string responseError;

        public AuthorisationResult(IAuthorisationResponse response, string responseError)
        {
            this.response = response;
            this.responseError = responseError;
        }

        /// <summary>
        /// A successful conversion uses this form, which leaves ResponseError null.
        /// </summary>
        public AuthorisationResult(IAuthorisationResponse response) : this(response, null)
        {
        }

        public IAuthorisationResponse Response
        {
            get { return response; }
        }

        public string ResponseError
        {
            get { return responseError; }
        }
    }
}
