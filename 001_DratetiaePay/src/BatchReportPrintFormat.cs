/*
 * Batch report print styles, numbered 0 to 3, from short to acquirer-grouped detailed.
 */
namespace Dratetia.ePay
{
    public enum BatchReportPrintFormat
    {
        ShortReport = 0,
        DetailedReport = 1,
        GroupedByAcquirer = 2,
        GroupedByAcquirerDetailed = 3
    }
}
