namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Header ids for manual numeric code prompts: 918, 934 and 937.
    /// </summary>
    internal enum ManualCodeNumericHeaderType
    {
        ScanCodeMobileApps = 918,
        StartLifeCardScan = 934,
        StartLifeLogSearchByReceipt = 937,
    }
}
