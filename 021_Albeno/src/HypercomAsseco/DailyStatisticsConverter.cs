/*
 * Sums the per-acquirer totals an adapter holds into one DailyStatistics object. Each of the four
 * figures walks the whole Totals list separately and parses each entry's string. A value that
 * cannot be parsed counts as zero, and the amount sums are then divided by 100.
 */
namespace Albeno.HypercomAsseco
{
    using System;
    using System.Collections.Generic;
    using ECR;

    internal class DailyStatisticsConverter : IDailyStatisticsConverter
    {
        public IDailyStatistics Convert(ITransactionParametersAdapter adapter)
        {
            IDailyStatistics statistics = new DailyStatistics();
            // For example, debit amounts "1250" and "300" sum to 1550 and are stored as 15.50. A
            // null Totals list makes the first foreach throw, and nothing here catches it.
            statistics.DebitTotal = this.DebitTransactionAmount(adapter.Totals) / 100;
            statistics.DebitCount = this.DebitTransactionCount(adapter.Totals);
            statistics.RefundTotal = this.RefundTransactionAmount(adapter.Totals) / 100;
            statistics.RefundCount = this.RefundTransactionCount(adapter.Totals);

            return statistics;
        }

        private int RefundTransactionCount(IEnumerable<TotalV3> totalV3S)
        {
            int result = 0;
            int value;
            foreach (TotalV3 total in totalV3S)
            {
                value = 0;
                try
                {
                    // Convert.ToInt32 returns 0 for a null string and throws for non-numeric text,
                    // which the catch also maps to 0. A bad entry therefore cannot be told apart
                    // from a real zero.
                    value = System.Convert.ToInt32(total.RefundTransactionCount);
                }
                catch
                {
                    value = 0;
                }
                result += value;
            }

            return result;
        }

        private decimal RefundTransactionAmount(IEnumerable<TotalV3> totalV3S)
        {
            decimal result = 0;
            decimal value;
            foreach (TotalV3 total in totalV3S)
            {
                value = 0;
                try
                {
                    // Convert.ToDecimal parses with the current culture, so decimal and group
                    // separators in the text follow that culture's rules.
                    value = System.Convert.ToDecimal(total.RefundTransactionAmount);
                }
                catch
                {
                    value = 0;
                }
                result += value;
            }

            return result;
        }

        private int DebitTransactionCount(IEnumerable<TotalV3> totalV3S)
        {
            int result = 0;
            int value;
            foreach (TotalV3 total in totalV3S)
            {
                value = 0;
                try
                {
                    value = System.Convert.ToInt32(total.DebitTransactionCount);
                }
                catch
                {
                    value = 0;
                }
                result += value;
            }

            return result;
        }

        private decimal DebitTransactionAmount(IEnumerable<TotalV3> totalV3S)
        {
            decimal result = 0;
            decimal value;
            foreach (TotalV3 total in totalV3S)
            {
                value = 0;
                try
                {
                    value = System.Convert.ToDecimal(total.DebitTransactionAmount);
                }
                catch
                {
                    value = 0;
                }
                result += value;
            }
            return result;
        }
    }
}
