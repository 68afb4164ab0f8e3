namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Kinds of prompt span log entries, numbered from 1 to 5.
    /// </summary>
    internal enum PromptSpanLogType
    {
        PromptEanCode = 1,
        GetZReportsFreeSpace = 2,
        InvalidPriceOverPriceList = 3,
        BonitetOffLine = 4,
        AdvanceTolerance = 5
    }
}
