/*
 * Immutable holder for a total description, a total amount and a list of ReceiptTaxRate rows, such
 * as the list ReceiptTaxRatesCalculator.Calculate returns. The list is kept as the same reference
 * passed in, so changes made to it afterwards show through TaxRates. Nothing checks that
 * TotalAmount matches the rows.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class PrePayments
    {
        #region Variables

        private readonly string totalDescription;

        private readonly decimal totalAmount;

        private readonly IList<ReceiptTaxRate> taxRates;

        #endregion

        public PrePayments(string totalDescription, decimal totalAmount, IList<ReceiptTaxRate> taxRates)
        {
            this.totalDescription = totalDescription;
            this.totalAmount = totalAmount;
            this.taxRates = taxRates;
        }

        #region Properties

        public string TotalDescription
        {
            get
            {
                return totalDescription;
            }
        }

        public decimal TotalAmount
        {
            get
            {
                return totalAmount;
            }
        }

        public IList<ReceiptTaxRate> TaxRates
        {
            get
            {
                return taxRates;
            }
        }

        #endregion
    }
}
