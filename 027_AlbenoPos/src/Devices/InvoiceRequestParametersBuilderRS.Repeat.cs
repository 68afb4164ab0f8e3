/*
 * Builds the request parameters for a normal sale invoice. It uses an optional reference document,
 * its time, a receipt GUID and an optional buyer id, and takes the POS number and user details
 * from the host.
 */
using System;
using Albeno.Pos.Hosts;
using ESIR_API;
using Albeno.Fiscal.Srb;

namespace Albeno.Pos.Devices
{
    internal class InvoiceRequestParametersBuilderRS : IInvoiceRequestParametersBuilder
    {
        #region Fields
        private Host host;
        #endregion

        #region Constructors
        internal InvoiceRequestParametersBuilderRS(Host host)
        {
            this.host = host;
        }
        #endregion

        #region Interface IInvoiceRequestParametersBuilder
        public ESIR_API.IInvoiceFiscalizationRequestParameters ProfakturaBuilder(string refDocument, DateTime refDateTime, Guid guidHeaderReceipt, string buyerId)
        {
            string referentDocumentNumber = null;
            DateTime? referentDocumentDt = new DateTime?();
            string buyerId12 = null;
            // Empty strings become null here and below, so an empty value and a missing one look
            // the same to the request.
            if (!string.IsNullOrEmpty(refDocument))
            {
                referentDocumentNumber = refDocument;
            }
            // Only years after 2000 count. default(DateTime), which is year 1, leaves the
            // reference time null.
            if (refDateTime.Year > 2000)
            {
                referentDocumentDt = refDateTime;
            }
            if (!string.IsNullOrEmpty(buyerId))
            {
                buyerId12 = buyerId;
            }
            // The text argument is "[PosNumber-(Receipt-1)]", so POS 3 with Receipt 15 gives
            // "[3-14]". The receipt GUID and the user's name are passed as well.
            ESIR_API.IInvoiceFiscalizationRequestParameters invoiceFiscalizationRequest = new ESIR_API.InvoiceFiscalizationRequestAll(
                    null,
                    buyerId12,
                    null,
                    string.Format("[{0}-{1}]", host.PosNumber, (host.User.Point.Receipt - 1)),
                    InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                    InvoiceFiscalizationRequest.TransactionTypeEnum.Sale,
                    referentDocumentNumber,
                    referentDocumentDt,
                    guidHeaderReceipt,
                    host.User.Name,
                    null,
                    null,
                    null);
            return invoiceFiscalizationRequest;

        }
        #endregion
    }
}
