namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Returned goods flags: Default is 0, and EFiscalOnBacksNewBill stands apart at 99.
    /// </summary>
    internal enum BacksReturnedGoodsFlag
    {
        Default = 0,
        EFiscalOnBacksNewBill = 99
    }
}
