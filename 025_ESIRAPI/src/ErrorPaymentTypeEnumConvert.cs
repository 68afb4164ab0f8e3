/*
 * Holds the result of a payment type conversion: either a payment type with a null error, or an
 * error with the payment type left at its enum default.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class ErrorPaymentTypeEnumConvert
    {
        private Errors error;
        private InvoiceFiscalizationRequest.PaymentTypeEnum paymentType;

        public ErrorPaymentTypeEnumConvert(InvoiceFiscalizationRequest.PaymentTypeEnum paymentType)
        {
            this.paymentType = paymentType;
            error = null;
        }

        public ErrorPaymentTypeEnumConvert(Errors error)
        {
            // default is the enum's zero value, so callers must check Error before relying on
            // PaymentType.
            this.paymentType = default(InvoiceFiscalizationRequest.PaymentTypeEnum);
            this.error = error;
            
        }

        public Errors Error { get => error;}
        public InvoiceFiscalizationRequest.PaymentTypeEnum PaymentType { get => paymentType;}
    }
}
