/*
 * Pairs an invoice response with an optional error. The constructors are internal, so only this
 * assembly creates instances, and both properties are read-only.
 */
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class ErrorInvoiceResponse
    {

        private Errors errors;
        private IInvoiceResponse invoiceResponse;
        internal ErrorInvoiceResponse() {
            this.errors = null;
            this.invoiceResponse = null;
        }

        internal ErrorInvoiceResponse(Errors errors, IInvoiceResponse invoiceResponse)
        {
            this.errors = errors;
            this.invoiceResponse = invoiceResponse;
        }      

        /// <summary>
        /// Leaves errors at its default null, so it matches the parameterless form except for the
        /// response.
        /// </summary>
        internal ErrorInvoiceResponse(IInvoiceResponse invoiceResponse)
        {
            this.invoiceResponse = invoiceResponse;
        }

        public Errors Error { get => errors;}
        public IInvoiceResponse InvoiceResponse { get => invoiceResponse;}
    }
}
