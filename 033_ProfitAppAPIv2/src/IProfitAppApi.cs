/*
 * Contract for the service client. Each transaction method takes request parameters plus a bearer
 * token and returns a result object rather than throwing. The two authorize methods obtain a
 * token, and the refresh method also passes the current one.
 */
using System.Collections.Generic;

namespace ProfitAppAPIv2
{
    public interface IProfitAppApi
    {
        IProfitAppTransaction ExecuteCashBack(ProfitAppPaymentParameter profitAppPayment, ITokenWeb tokenWeb, List<ProfitAppCashBackGroups> cashBackGroups);

        IProfitAppTransaction ExecutePayment(ProfitAppPaymentParameter profitAppPayment, ITokenWeb tokenWeb, ProfitAppPaymentGroupsParameter paymentGroups);
        IProfitAppAuthorization Authorize();
        IProfitAppAuthorization AuthorizeRefresh(ITokenWeb tokenWeb);
        IProfitAppTransaction Cancel(ProfitAppCancelParameter profitAppPayment,ITokenWeb tokenWeb,List<ProfitAppCashBackGroups> cashBackGroups);
    }
}
