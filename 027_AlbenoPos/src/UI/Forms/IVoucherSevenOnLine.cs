namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Checks voucher input online and returns a VoucherSevenOnLineStatus.
    /// </summary>
    internal interface IVoucherSevenOnLine
    {
        VoucherSevenOnLineStatus VoucherOnLine(string input);
    }
}
