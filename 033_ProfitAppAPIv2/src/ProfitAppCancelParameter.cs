/*
 * Inputs for reverting a cashback. ProfitAppApi.Cancel maps them to request_id, transaction_id,
 * payment_amount, currency and cashback_base.
 */
namespace ProfitAppAPIv2
{
    public class ProfitAppCancelParameter
    {
        public long Transaction_id { get; set; }
        public string RequestId { get; set; }
        public string Payment_Amount { get; set; }
        public string Currency { get; set; }
        public string CashbackBase { get; set; }
        public ProfitAppCancelParameter() { }
    }
}
