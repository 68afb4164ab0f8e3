/*
 * Picks the embassy helper for a refunded bill from its document payments. Any payment with
 * Payment.Id 652 selects the embassy model and RefundDocumentBillEmbassiesHelper. Otherwise,
 * including a null or empty payment list, it returns RefundDocumentBillEmbassiesHelperNull.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal class RefundDocumentBillEmbassiesHelperFactory
    {
        internal IRefundDocumentBillEmbassiesHelper Create(BackCollection backs, IFiscal fiscal)
        {
            var model = EmbassiesNonFiscalModelConfiguration.None;

            if (backs.BacksDocumentPayments != null && backs.BacksDocumentPayments.Count > 0)
            {
                foreach (var p in backs.BacksDocumentPayments)
                {
                    // The first match ends the scan, and later payments are not examined.
                    if (p.Payment.Id == 652)
                    {
                        model = EmbassiesNonFiscalModelConfiguration.Embassy;
                        break;
                    }
                }
            }
            if (model == EmbassiesNonFiscalModelConfiguration.Embassy)
            {
                return new RefundDocumentBillEmbassiesHelper(backs, fiscal);
            }
            return new RefundDocumentBillEmbassiesHelperNull();
        }
    }
}
