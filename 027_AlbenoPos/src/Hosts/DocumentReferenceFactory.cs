/*
 * Chooses the reference helper for a document. When the receipt statistics carry an invoice
 * response, the basket's reference id and time are used; otherwise a no-reference helper decides
 * whether printing goes through the service.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Hosts
{
  internal class DocumentReferenceFactory
  {
    internal IDocumentReferenceHelper Create(ReceiptsStatistics open, Host host, bool drop, IFiscal fiscal, long documentId, bool isReferenceDocId, Basket basket)
    {
      if (open.InvoiceResponse != null)
      {
        return new DocumentReferenceFiscSrb(basket.ReferenceId, basket.ReferenceDateTime);
      }

      return new DocumentReferenceNone(host, drop, fiscal);
    }
  }
}
