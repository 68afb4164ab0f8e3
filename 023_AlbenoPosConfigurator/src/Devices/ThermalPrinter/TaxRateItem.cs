/*
 * Adds precomputed tax and total amounts to a tax rate for one report line. The amounts come from
 * the caller and are not derived from Rate, and Report sums them for its totals.
 */
namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class TaxRateItem : TaxRate
    {
        private readonly decimal taxAmount;
        private readonly decimal totalAmount;

        public TaxRateItem(int code, string name, decimal rate, decimal taxAmount, decimal totalAmount) : base(
            code, name, rate)
        {
            this.taxAmount = taxAmount;
            this.totalAmount = totalAmount;
        }

        public decimal TaxAmount
        {
            get { return taxAmount; }
        }

        public decimal TotalAmount
        {
            get { return totalAmount; }
        }
    }
}
