/*
 * Returns true only when the debit and refund totals and counts are all zero. Any non-zero figure,
 * for example a refund count of 1, gives false.
 */
namespace Albeno.HypercomAsseco
{
    internal class DailyStatisticsValidator : IDailyStatisticsValidator
    {
        public bool HasTurnover(IDailyStatistics statistics)
        {
            if (statistics.DebitTotal != 0 || statistics.DebitCount != 0)
            {
                return false;
            }

            if (statistics.RefundTotal != 0 || statistics.RefundCount != 0)
            {
                return false;
            }

            return true;
        }
    }
}
