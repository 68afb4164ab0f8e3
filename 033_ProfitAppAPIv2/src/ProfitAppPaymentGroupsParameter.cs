/*
 * The nested payment_groups object of a payment body: a base amount and its cashback groups.
 */
using System.Collections.Generic;

namespace ProfitAppAPIv2
{
    public class ProfitAppPaymentGroupsParameter
    {
        public string base_amount { get; set; }
        public List<ProfitAppCashBackGroups> cashback_groups { get; set; }
    }
}
