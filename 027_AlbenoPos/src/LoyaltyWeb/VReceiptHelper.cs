/*
 * Wraps an invoice register built from the given server with a null control object, and exposes
 * that register to callers.
 */
using ESIR_API;
using ESIR_API.Fiscals;

namespace Albeno.Pos.LoyaltyWeb
{
    class VReceiptHelper
    {
        private IInvoiceRegister invoiceRegister;

        internal VReceiptHelper(ESIR_API.Hosts.IServer serverEsir)
        {
            invoiceRegister = new InvoiceRegister(serverEsir, new InvoiceRegisterControlNull());
        }

        internal IInvoiceRegister InvoiceRegister
        {
            get { return invoiceRegister; }
        }
    }
}
