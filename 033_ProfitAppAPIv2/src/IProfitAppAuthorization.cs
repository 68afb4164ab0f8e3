/*
 * Result of a login or token refresh: the parsed reply, an outcome status, a local error text and
 * the service's own error text.
 */
namespace ProfitAppAPIv2
{
   public interface IProfitAppAuthorization
    {
        ProfitAppAuthorizationResponse ProfitAppAuthorizationResponce { get;set; }
        ProfitAppStatusType ProfitAppStatus { get;set; }
        string Error { get; set; }
        string ErrorService { get;set; }
     

    }
}
