/*
 * Builds the partner data and fiscal parameter for refunding a bill under the embassy model. The
 * constructor copies embassy fields from the BackCollection into a PartnerInfo. For a TmSrb device
 * it also fills a PartnersProxy with buyer and cost-center ids and wraps it in a
 * ReceiptFiscalParameter that has tax base reduction enabled.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using ESIR_API.Fiscals;

namespace Albeno.Pos
{
    internal class RefundDocumentBillEmbassiesHelper : IRefundDocumentBillEmbassiesHelper
    {
        /// <summary>
        /// Stays null unless the device is TmSrb, so FiscalParameter returns null for any other
        /// device.
        /// </summary>
        private ReceiptFiscalParameter parameter;

        private PartnerInfo pi;

        private PartnersProxy partnerProxy = new PartnersProxy();

        internal RefundDocumentBillEmbassiesHelper(BackCollection backs, IFiscal fiscal)
        {
            // PIB is converted through Converter.Convert2Int. AmbasadePodatak3 goes into the
            // PartnerInfo and AmbasadePodatak4 into its TIC.
            pi = new PartnerInfo(backs.NazivPartnerAmbasada, "", "", "", Converter.Convert2Int(backs.PIB), backs.AmbasadePodatak3, true);
            pi.TIC = backs.AmbasadePodatak4;
            if (fiscal is TmSrb)
            {
                partnerProxy.BuyerId = backs.AmbasadePodatak1;
                partnerProxy.BuyerCostCenterId = backs.AmbasadePodatak2;
                parameter = new ReceiptFiscalParameter(partnerProxy, new ReceiptFiscalParameterReduceTaxBase(true));
            }
        }

        public EmbassiesNonFiscalModelConfiguration Model
        {
            get { return EmbassiesNonFiscalModelConfiguration.Embassy; }
        }

        public ReceiptFiscalParameter FiscalParameter
        {
            get { return parameter; }
        }

        public PartnerInfo PartnerInfo
        {
            get { return pi; }
        }

        /// <summary>
        /// Each read creates a new PartnersProxy. The proxy filled in the constructor reaches
        /// callers only through FiscalParameter.
        /// </summary>
        public PartnersProxy PartnersProxy { get { return new PartnersProxy(); } }
    }
}
