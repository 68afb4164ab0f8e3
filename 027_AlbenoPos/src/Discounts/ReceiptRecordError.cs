/*
 * Pairs the receipt record a barcode targets with an error code, where -1 means success.
 */
namespace Albeno.Pos.Discounts
{
    class ReceiptRecordError
    {
        private readonly ReceiptRecord receiptRecord;
        private readonly int prterror;

        internal ReceiptRecordError(ReceiptRecord receiptRecord, int prterror)
        {
            this.receiptRecord = receiptRecord;
            this.prterror = prterror;
        }

        internal ReceiptRecord ReceiptRecord
        {
            get { return receiptRecord; }
        }

        /// <summary>
        /// 521 comes with a null record.
        /// </summary>
        internal int ErrorPtr
        {
            get { return prterror; }
        }
    }
}
