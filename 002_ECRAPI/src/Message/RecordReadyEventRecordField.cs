using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Record kind of a record ready event; the number is the two-digit record code.
    /// </summary>
    public enum RecordReadyEventRecordField : UInt16
    {
        SalesTotalReportStartIndicator = 0,
        /// <summary>
        /// The log of a sales total report starts with its start indicator.
        /// </summary>
        StartOfLog = SalesTotalReportStartIndicator,
        SalesTotalReportEndIndicator = 1,
        SalesTotalReportCardTotals = 2,
        SalesTotalsForTIDStarIndicator = 10,
        SalesTotalsForTIDEndIndicator = 11,
        SalesTotalsForTIDTransactionTotals = 12,
        TopUpSalesTotalsStartIndicator = 20,
        TopUpSalesTotalsEndIndicator = 21,
        TopUpSalesTotalsProductTotals = 22
    }
}
