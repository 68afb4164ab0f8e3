/*
 * Plain data holder for a report result. It carries a receipt number, an overall total and nine
 * decimal totals, one per tax-rate slot numbered 1 to 9. Each property only reads or writes its
 * backing field, with no checks and no derived values. Every amount therefore stays 0 until it is
 * assigned. The receipt number is likewise 0 until assigned.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class ReportResult
    {
        private int receiptNumber;
        private decimal total;

        /// <summary>
        /// The nine slots are separate fields rather than an array. Adding a slot therefore means
        /// adding both a field and a property, and code that reads slots must name each one.
        /// </summary>
        private decimal totalTaxRate1;
        private decimal totalTaxRate2;
        private decimal totalTaxRate3;
        private decimal totalTaxRate4;
        private decimal totalTaxRate5;
        private decimal totalTaxRate6;
        private decimal totalTaxRate7;
        private decimal totalTaxRate8;
        private decimal totalTaxRate9;

        public int ReceiptNumber
        {
            get { return receiptNumber; }
            set { receiptNumber = value; }
        }

        public decimal Total
        {
            get { return total; }
            set { total = value; }
        }

        public decimal TotalTaxRate1
        {
            get { return totalTaxRate1; }
            set { totalTaxRate1 = value; }
        }

        public decimal TotalTaxRate2
        {
            get { return totalTaxRate2; }
            set { totalTaxRate2 = value; }
        }

        public decimal TotalTaxRate3
        {
            get { return totalTaxRate3; }
            set { totalTaxRate3 = value; }
        }

        public decimal TotalTaxRate4
        {
            get { return totalTaxRate4; }
            set { totalTaxRate4 = value; }
        }

        public decimal TotalTaxRate5
        {
            get { return totalTaxRate5; }
            set { totalTaxRate5 = value; }
        }

        public decimal TotalTaxRate6
        {
            get { return totalTaxRate6; }
            set { totalTaxRate6 = value; }
        }

        public decimal TotalTaxRate7
        {
            get { return totalTaxRate7; }
            set { totalTaxRate7 = value; }
        }

        public decimal TotalTaxRate8
        {
            get { return totalTaxRate8; }
            set { totalTaxRate8 = value; }
        }

        public decimal TotalTaxRate9
        {
            get { return totalTaxRate9; }
            set { totalTaxRate9 = value; }
        }
    }
}
