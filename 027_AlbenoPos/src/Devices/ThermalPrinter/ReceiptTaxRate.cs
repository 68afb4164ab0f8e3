/*
 * One row of a per-rate tax summary: the rate's name, its percentage, the tax amount and the gross
 * amount including tax for items with that rate. ReceiptTaxRatesCalculator fills AmountTax from an
 * IGetTaxAmount and AmountWithTax from AmountPerTaxRate. At 20%, a gross 1.20 carries 0.20 tax.
 * All values are fixed at construction.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class ReceiptTaxRate
    {
        #region Variables

        private readonly string name;

        private readonly decimal rate;

        private readonly decimal amountTax;

        private readonly decimal amountWithTax;

        #endregion

        public ReceiptTaxRate(string name, decimal rate, decimal amountTax, decimal amountWithTax)
        {
            this.name = name;
            this.rate = rate;
            this.amountTax = amountTax;
            this.amountWithTax = amountWithTax;
        }

        #region Properties

        public string Name
        {
            get
            {
                return name;
            }
        }

        public decimal Rate
        {
            get
            {
                return rate;
            }
        }

        public decimal AmountTax
        {
            get
            {
                return amountTax;
            }
        }

        public decimal AmountWithTax
        {
            get
            {
                return amountWithTax;
            }
        }

        #endregion
    }
}
