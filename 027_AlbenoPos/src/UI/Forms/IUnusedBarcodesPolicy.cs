namespace Albeno.Pos.UI.Forms
{
    using System.Collections.Generic;

    /// <summary>
    /// What the till does with the discount barcodes a bill left unused before it is paid: true goes on with the
    /// payment.
    /// </summary>
    internal interface IUnusedBarcodesPolicy
    {
        bool UnusedBarcodeChoice(IList<UnusedBarcode> unusedBarcodes);
    }
}
