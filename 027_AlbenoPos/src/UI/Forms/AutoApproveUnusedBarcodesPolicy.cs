namespace Albeno.Pos.UI.Forms
{
    using System.Collections.Generic;

    /// <summary>
    /// The payment goes on without showing the unused barcodes.
    /// </summary>
    internal class AutoApproveUnusedBarcodesPolicy : IUnusedBarcodesPolicy
    {
        public bool UnusedBarcodeChoice(IList<UnusedBarcode> unusedBarcodes)
        {
            return true;
        }
    }
}
