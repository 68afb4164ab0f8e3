namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The cashier is shown the unused barcodes to confirm (show), or the payment goes on without asking
    /// (static item HideUnusedBarcodeInfo, UnusedBarcodesPolicyManager).
    /// </summary>
    internal static class UnusedBarcodesPolicyFactory
    {
        internal static IUnusedBarcodesPolicy Create(bool show, Master owner)
        {
            if (show)
            {
                return new ShowUnusedBarcodesPolicy(owner);
            }
            return new AutoApproveUnusedBarcodesPolicy();
        }
    }
}
