/*
 * Empty builder: ProfakturaBuilder ignores every argument and returns null, so callers get no
 * invoice request parameters.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class InvoiceRequestParametersBuilderNull : IInvoiceRequestParametersBuilder
    {
        #region Interface IInvoiceRequestParametersBuilder
        public ESIR_API.IInvoiceFiscalizationRequestParameters ProfakturaBuilder(string refDocument, DateTime refDateTime, Guid guidHeaderReceipt, string buyerId)
        {
            return null;
        }
        #endregion
    }
}
