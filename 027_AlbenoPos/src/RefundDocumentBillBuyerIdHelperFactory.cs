/*
 * Chooses the buyer-id helper for a refunded bill. Only a TmSrb fiscal device gets a real helper,
 * built from the bill's JIKR, DatumVremeRef and PIB with the regular-invoice validator type. Under
 * the embassy model that helper is a FiscalizationEmbassyHelper; otherwise
 * FiscalizationBuyerIdFactory picks it. Other devices get FiscalizationBuyerIdHelperNull.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using ESIR_API.Fiscals;

namespace Albeno.Pos
{
    internal class RefundDocumentBillBuyerIdHelperFactory
    {
        internal IFiscalizationBuyerIdHelper Create(Host host, EmbassiesNonFiscalModelConfiguration model, BackCollection backs, IFiscal fiscal)
        {
            if (fiscal is TmSrb)
            {
                var fiscalizationBuyerIdParameters = new FiscalizationBuyerIdParameters(backs.JIKR, backs.DatumVremeRef, backs.PIB, InvoiceRequestValidatorType.RegularInvoice);
                if (model == EmbassiesNonFiscalModelConfiguration.Embassy)
                {
                    return new FiscalizationEmbassyHelper(host, fiscalizationBuyerIdParameters, backs);
                }
                return FiscalizationBuyerIdFactory.Create(host, fiscalizationBuyerIdParameters, fiscal);
            }
            return new FiscalizationBuyerIdHelperNull();
        }
    }
}
