/*
 * Text-only copy of one acquirer's totals entry, filled by AuthorisationResponse.SetTotalsV3,
 * which stores an empty string or "0" in any field whose read failed.
 */
namespace Albeno.HypercomAsseco
{
    public class GetTotalsV3
    {
        public string AcquirerName { get; set; }
        public string BatchNumber { get; set; }
        public string DebitTransactionAmount { get; set; }
        public string DebitTransactionCount { get; set; }
        public string MoreMessages { get; set; }
        public string RefundTransactionAmount { get; set; }
        public string RefundTransactionCount { get; set; }
        public string SpdhHostTotals { get; set; }
        public string SpdhTerminalTotals { get; set; }
    }
}
