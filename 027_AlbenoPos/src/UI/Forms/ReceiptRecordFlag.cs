namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Bits of a receipt record's Flags that Master's packaging check (Cover) tests: 1 the item
    /// has a package, 16 the item is weighed (the other copy of Cover, Master.Kpos2CardPaymentAndBillHelpers.Repeat.cs, tests them
    /// as Flags &amp; 1 and Flags &amp; 16).
    /// </summary>
    internal enum ReceiptRecordFlag
    {
        HasPackage = 1,
        IsItemWeighted = 16
    }
}
