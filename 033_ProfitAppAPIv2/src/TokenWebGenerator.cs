/*
 * Returns a usable bearer token. It logs in when the given token is empty, returns the token
 * unchanged while its validity time lies in the future, and otherwise refreshes it. A refresh
 * refused with 401 falls back to a full login; any other refresh failure returns an empty token,
 * which the next call treats as needing a login. Validity is the local time of the reply plus
 * expires_in seconds.
 */
using System;

namespace ProfitAppAPIv2
{
  public  class TokenWebGenerator
    {
        /// <summary>
        /// token must not be null, because its TokenBuffer is read first and nothing here catches
        /// the exception. A new ProfitAppApi is built on each call.
        /// </summary>
        public ITokenWeb Create (IProfitAppConfiguration configuration, ITokenWeb token) {
            ITokenWeb currentToken = token ;
            IProfitAppAuthorization authorize;
            ProfitAppApi api = new ProfitAppApi(configuration);
            int expiresIn = 0;
            string accessToken = string.Empty;
            DateTime dateValid = DateTime.MinValue;
            if (string.IsNullOrEmpty(currentToken.TokenBuffer))
            {

                currentToken = AuthoRize(api);
             }

            // Example: a token obtained at 10:00 with expires_in 3600 is returned as is until
            // 11:00. A failed login gives a validity equal to its creation time, so this test
            // fails and a refresh is tried with the empty token.
            if (currentToken.TokenDateValid > DateTime.Now) {
                return currentToken;
            }

            authorize = api.AuthorizeRefresh(currentToken);

            if (authorize.ProfitAppStatus == ProfitAppStatusType.Repeat)
            {
                currentToken = AuthoRize(api);
                return currentToken;
            }
              
            if (authorize.ProfitAppStatus == ProfitAppStatusType.Success)
            {
                expiresIn = authorize.ProfitAppAuthorizationResponce.expires_in;
                dateValid = DateTime.Now.AddSeconds(expiresIn);
                accessToken = authorize.ProfitAppAuthorizationResponce.access_token;
                TokenWeb tokenWebNew = new TokenWeb();
                tokenWebNew.TokenBuffer = accessToken;
                tokenWebNew.TokenDateValid = dateValid;
                return tokenWebNew;
            }
            else {
                //Greška autorizacije
                TokenWeb tokenWebNew = new TokenWeb();
                tokenWebNew.TokenBuffer = string.Empty;
                tokenWebNew.TokenDateValid = DateTime.MinValue;
                return tokenWebNew;
            }
            
        }

        private ITokenWeb AuthoRize(ProfitAppApi api) {
            int expiresIn = 0;
            string accessToken=string.Empty;
            DateTime dateValid = DateTime.MinValue;
            IProfitAppAuthorization authorize = api.Authorize();

            if (authorize.ProfitAppStatus == ProfitAppStatusType.Success)
            {
                expiresIn = authorize.ProfitAppAuthorizationResponce.expires_in;
                accessToken = authorize.ProfitAppAuthorizationResponce.access_token;

            }
            dateValid = DateTime.Now.AddSeconds(expiresIn);
            TokenWeb tokenWeb = new TokenWeb();
            tokenWeb.TokenBuffer = accessToken;
            tokenWeb.TokenDateValid = dateValid;

            return tokenWeb;
        }
    }
}
