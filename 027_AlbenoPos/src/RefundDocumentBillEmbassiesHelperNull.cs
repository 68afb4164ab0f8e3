/*
 * Null-object helper for refunds outside the embassy model. It reports model None, null fiscal
 * parameter and partner info, and a new empty PartnersProxy on each read.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal class RefundDocumentBillEmbassiesHelperNull : IRefundDocumentBillEmbassiesHelper
    {
        public EmbassiesNonFiscalModelConfiguration Model
        {
            get { return EmbassiesNonFiscalModelConfiguration.None; }
        }

        public ReceiptFiscalParameter FiscalParameter
        {
            get { return null; }
        }

        public PartnerInfo PartnerInfo
        {
            get { return null; }
        }

        public PartnersProxy PartnersProxy
        {
            get { return new PartnersProxy(); }
        }
    }
}
