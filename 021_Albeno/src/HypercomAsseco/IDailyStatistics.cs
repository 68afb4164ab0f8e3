namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Debit and refund sums and counts that IDailyStatisticsValidator checks for turnover.
    /// </summary>
    interface IDailyStatistics
    {
        decimal DebitTotal { get; set; }

        int DebitCount { get; set; }

        decimal RefundTotal { get; set; }

        int RefundCount { get; set; }
    }
}
