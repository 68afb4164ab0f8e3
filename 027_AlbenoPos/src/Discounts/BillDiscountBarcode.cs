/*
 * Holds a bill discount barcode: the raw string fixed at construction plus the values read out of
 * it. BillDiscountBarcodeParser.Parse fills the other fields from fixed positions; an object built
 * from a number alone, as in BarCodesDiscountOnLine, keeps default values in them.
 */
using System;

namespace Albeno.Pos.Discounts
{
    public class BillDiscountBarcode
    {
        /// <summary>
        /// The only value the constructor sets; it cannot change afterwards.
        /// </summary>
        private readonly string number;
        private string serialNumber;
        private bool unique;
        private decimal percent;
        private string discountId;
        private DateTime date;
        private decimal minimalAmount;
        private int controlDigit;

        public BillDiscountBarcode(string number)
        {
            this.number = number;
        }

        public string Number
        {
            get { return this.number; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { this.serialNumber = value; }
        }

        public bool IsUnique
        {
            get { return this.unique; }
            set { this.unique = value; }
        }

        public decimal Percent
        {
            get { return this.percent; }
            set { this.percent = value; }
        }

        public string DiscountId
        {
            get { return this.discountId; }
            set { this.discountId = value; }
        }

        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        public decimal MinimalAmount
        {
            get { return this.minimalAmount; }
            set { this.minimalAmount = value; }
        }

        public int ControlDigit
        {
            get { return this.controlDigit; }
            set { this.controlDigit = value; }
        }

        /// <summary>
        /// Lists all eight fields, formatting the date and decimals with the current culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format("BillDiscountBarcode [Number: {0}, SerialNumber: {1}, Unique: {2}, Percent: {3}, " +
                "DiscountId: {4}, Date: {5}, MinimalAmount: {6}, ControlDigit: {7}]",
                this.number, this.serialNumber, this.unique, this.percent,
                this.discountId, this.date, this.minimalAmount, this.controlDigit);
        }
    }
}
