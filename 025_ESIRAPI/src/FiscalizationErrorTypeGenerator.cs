/*
 * Picks the error category for a failed fiscalization: only a refund copy is downgraded to
 * FiscalizationWarn, and everything else, including a null transaction or invoice type, is
 * Fiscalization.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class FiscalizationErrorTypeGenerator
    {
        public static ErrorType GeErrorType(IInvoiceFiscalizationRequestParameters invoiceRequest)
        {
            if (invoiceRequest.TransactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund
                && invoiceRequest.InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy)
            {
                return ErrorType.FiscalizationWarn;
            }
            return ErrorType.Fiscalization;
        }
    }
}
