/*
 * Concrete authorization result. The constructor starts with an empty response, status Null and
 * empty error strings, so a fresh instance has no nulls. The exception paths in
 * ProfitAppHttpClient do set the response to null.
 */
namespace ProfitAppAPIv2
{
    public class ProfitAppAuthorization :IProfitAppAuthorization
    {

       
       

        public ProfitAppAuthorization() {
            ProfitAppAuthorizationResponce = new ProfitAppAuthorizationResponse();
            ProfitAppStatus = ProfitAppStatusType.Null;
            Error = string.Empty;
            ErrorService = string.Empty;
        }


        public ProfitAppAuthorizationResponse ProfitAppAuthorizationResponce
        {
            get;set;
        }
        public ProfitAppStatusType ProfitAppStatus
        {
            get;
            set;
        }
        public string Error {
            get;
            set;
        }
        public string ErrorService
        {
            get; set;
        }

   
    }
}
