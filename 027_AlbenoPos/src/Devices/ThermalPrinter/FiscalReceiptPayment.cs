/*
 * Pairs a Payment with the amount paid by it and builds the payment's printed label. The label
 * chain checks payment Ids 651 and 699 before the payment type, so those Ids win over any type.
 * Card, Cheque and Cash get fixed labels ending in a colon, passed through the AsciiConverter
 * created in the constructor.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class FiscalReceiptPayment
    {
        #region Variables

        private readonly Payment payment;

        private readonly decimal amount;

        private IEncodingConverter converter = null;

        #endregion

        public FiscalReceiptPayment(Payment payment, decimal amount)
        {
            this.payment = payment;
            this.amount = amount;
            this.converter = new AsciiConverter();
        }

        #region Properties

        public PaymentType PaymentType
        {
            get
            {
                return payment.Fiscal;
            }
        }

        public Payment GetPayment
        {
            get { return this.payment; }
        }

        public string NameLanguageDisplay(IFiscal fiscal)
        {
            return GetNonFiscalPaymentDisplay(fiscal);

        }

        private string GetNonFiscalPaymentDisplay(IFiscal fiscal)
        {
            if (payment.Id == 651)
            {
                return this.converter.Convert(string.Format("{0}:", "ProfitApp"));
            }
            if (payment.Id == 699)
            {
                return this.converter.Convert(string.Format("{0}:", "PA-Povrat"));
            }
            if (payment.Fiscal == PaymentType.Card)
            {
                return this.converter.Convert(string.Format("{0}:", "Kartica"));
            }
            if (payment.Fiscal == PaymentType.Cheque)
            {
                // The cheque label depends on the fiscal device: "Ostalo" when OnLineFiscalization
                // is true, otherwise "Ček".
                return this.converter.Convert(string.Format("{0}:", fiscal.OnLineFiscalization ? "Ostalo" : "Ček"));
            }
            if (payment.Fiscal == PaymentType.Cash)
            {
                return this.converter.Convert(string.Format("{0}:", "Gotovina"));
            }
            // Any other type falls back to the enum name with no colon and without the converter,
            // the same text Name returns.
            return payment.Fiscal.ToString();
        }

        public string Name
        {
            get
            {
                return payment.Fiscal.ToString();
            }
        }

        public decimal Amount
        {
            get
            {
                return amount;
            }
        }

        #endregion

    }
}
