/*
 * Holds the debit and refund figures summed over all acquirer totals, as filled by
 * DailyStatisticsConverter. Totals are already divided by 100 and counts are plain integers. The
 * properties take any value without checks.
 */
namespace Albeno.HypercomAsseco
{
    internal class DailyStatistics : IDailyStatistics
    {
        private decimal debitTotal;
        private int debitCount;
        private decimal refundTotal;
        private int refundCount;

        public decimal DebitTotal
        {
            get { return debitTotal; }
            set { debitTotal = value; }
        }

        public int DebitCount
        {
            get { return debitCount; }
            set { debitCount = value; }
        }

        public decimal RefundTotal
        {
            get { return refundTotal; }
            set { refundTotal = value; }
        }

        public int RefundCount
        {
            get { return refundCount; }
            set { refundCount = value; }
        }
    }
}
