/*
 * Copies fiscal invoice details from a ReceiptsStatistics result into a draft's properties, going
 * through DraftPropertyItems so entries already present are kept.
 */
using System;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    /// <summary>
    /// Builds DraftPropertyItem [] from ReceiptsStatistics object.
    /// </summary>
    internal class DraftPropertyItemsReceiptsStatisticsBuild : IDraftPropertyItemsReceiptsStatisticsBuild
    {
        private Hosts.Host host;
        internal DraftPropertyItemsReceiptsStatisticsBuild(Hosts.Host host)
        {
            this.host = host;
        }

        public void AddItems(ReceiptsStatistics statistics, Draft draft)
        {
            // Nothing is added unless there is an invoice response with a non-empty reference
            // invoice number; statistics itself must not be null.
            if (statistics.InvoiceResponse != null && !String.IsNullOrEmpty(statistics.InvoiceResponse.ReferenceInvoiceNumber))
            {
                var draftPropertyItems = new DraftPropertyItems(draft);
                draftPropertyItems.ItemSet(new DraftPropertyItem(DraftPropertyType.ReferenceDocumentFiscal, statistics.InvoiceResponse.ReferenceInvoiceNumber));
                draftPropertyItems.ItemSet(new DraftPropertyItem(DraftPropertyType.ReferenceDocumentDateFiscal, statistics.InvoiceResponse.ReferenceDateTime));
                // Stores the point's receipt counter less one, e.g. counter 15 stores 14, the same
                // value EmbassiesNonFiscal prints as the internal receipt number.
                draftPropertyItems.ItemSet(new DraftPropertyItem(DraftPropertyType.ReceiptNumber, host.User.Point.Receipt - 1));
                draftPropertyItems.ItemSet(new DraftPropertyItem(DraftPropertyType.PayloadOnFiscal, statistics.InvoiceResponse.PayLoadJSon));
                draftPropertyItems.ItemSet(new DraftPropertyItem(DraftPropertyType.ReceiptNumberFiscal, statistics.InvoiceResponse.InvoiceNumber));
                draftPropertyItems.ItemSet(new DraftPropertyItem(DraftPropertyType.Journal, statistics.InvoiceResponse.Journal));
            }
        }
    }
}
