namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Bits of a receipt record's Flags that the self-checkout scale code tests: 2 the item is
    /// sold by quantity, 4 the quantity comes from the weight in the bar code (the K flag). The
    /// other copy of the same code, Master.ScoLaneOperations.cs, tests them as (Flags &amp; 2) and (Flags &amp; 4).
    /// </summary>
    internal enum RecordFlags : long
    {
        Fiscal = 2,
        RoundTotal = 4
    }
}
