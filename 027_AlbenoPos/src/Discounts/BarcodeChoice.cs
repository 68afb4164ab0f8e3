/*
 * Mutable pair holding a parsed bill-discount barcode together with a receipt record; both
 * properties only get and set their backing fields.
 */
namespace Albeno.Pos.Discounts
{
    internal class BarcodeChoice
    {
        private BillDiscountBarcode barcode;
        private ReceiptRecord record;

        #region Properties

        public BillDiscountBarcode Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }

        public ReceiptRecord Record
        {
            get { return record; }
            set { record = value; }
        }

        #endregion
    }
}
