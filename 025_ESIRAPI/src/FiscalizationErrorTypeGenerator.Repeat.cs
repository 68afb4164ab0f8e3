/*
 * Picks the error type for a failed fiscalization: a refund of a copy invoice is reported as a
 * warning, and every other combination as a plain fiscalization error.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class FiscalizationErrorTypeGenerator
    {
        public static ErrorType GeErrorType(IInvoiceFiscalizationRequestParameters invoiceRequest)
        {
            if (invoiceRequest.TransactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refundacija
                && invoiceRequest.InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Kopija)
            {
                return ErrorType.FiscalizationWarn;
            }
            else
            {
                return ErrorType.Fiscalization;
            }
        }

    }
}
