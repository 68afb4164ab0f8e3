/*
 * Extends TaxRate with a tax amount and a total amount for one rate, and Report.GetTotalTaxAmount
 * and GetTotalAmount add these up across a report's rows. Both amounts are fixed at construction.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class TaxRateItem : TaxRate
    {
        #region Variables

        private readonly decimal taxAmount;

        private readonly decimal totalAmount;

        #endregion

        public TaxRateItem(int code, string name, decimal rate, decimal taxAmount, decimal totalAmount)
            : base(code, name, rate)
        {
            this.taxAmount = taxAmount;
            this.totalAmount = totalAmount;
        }

        #region Properties

        public decimal TaxAmount
        {
            get
            {
                return taxAmount;
            }
        }

        public decimal TotalAmount
        {
            get
            {
                return totalAmount;
            }
        }

        #endregion
    }
}
