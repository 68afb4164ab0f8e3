namespace Albeno.Pos.UI.Forms
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// The unused barcodes are listed (BarcodesNotUsed) and the payment goes on when the cashier chooses to.
    /// </summary>
    internal class ShowUnusedBarcodesPolicy : IUnusedBarcodesPolicy
    {
        private readonly Master owner;

        internal ShowUnusedBarcodesPolicy(Master owner)
        {
            this.owner = owner;
        }

        public bool UnusedBarcodeChoice(IList<UnusedBarcode> unusedBarcodes)
        {
            using (BarcodesNotUsed unusedBarcodesToShow = new BarcodesNotUsed(unusedBarcodes))
            {
                unusedBarcodesToShow.ShowDialog(owner);
                return unusedBarcodesToShow.DialogResult == DialogResult.OK;
            }
        }
    }
}
