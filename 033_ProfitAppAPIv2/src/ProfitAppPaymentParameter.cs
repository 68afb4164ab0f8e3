/*
 * Inputs shared by payment and cashback posts. Amounts are strings and go into the JSON unchanged,
 * and any property left null is omitted from the body.
 */
namespace ProfitAppAPIv2
{
    public class ProfitAppPaymentParameter
    {
        public string BaseAmount { get; set; }
        public string Code { get; set; }
        public string Currency { get; set; }
        public string ReceiptNumber { get; set; }
        public string RequestId { get; set; }
        public string ReceiptAmount { get; set; }
        public string CashierCode { get; set; }
        public string TerminalId { get; set; }
        public string TerminalName { get; set; }

        public ProfitAppPaymentParameter() { }
    }
}
