using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Lists the discount barcodes the receipt did not use, each with its reason; Choose closes it
    /// with DialogResult OK (go on with the payment), End with Cancel.
    /// </summary>
    class BarcodesNotUsed : ChoiceDialog
    {
        public BarcodesNotUsed(IList<UnusedBarcode> unusedBarcodes)
        {
            this.header.Ptr = 547;
            for (int i = 0; i < unusedBarcodes.Count; i++)
            {
                AddChoice(i.ToString(), string.Format("{0}  {1}", unusedBarcodes[i].Barcode, unusedBarcodes[i].Reason));
            }
        }
    }
}
