/*
 * Chooses the embassy-data validator for a refund. Under the embassy model, a TmSrb device gets
 * the Rs validator and an NCR7199 device gets the Mne validator. Every other model or device gets
 * the validator that reports no errors.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using ESIR_API.Fiscals;

namespace Albeno.Pos
{
    internal class RefundDocumentBillValidatorFactory
    {
        internal IRefundDocumentBillValidator Create(EmbassiesNonFiscalModelConfiguration model, BackCollection backs, IFiscal fiscal)
        {
            if (model == EmbassiesNonFiscalModelConfiguration.Embassy)
            {
                if (fiscal is TmSrb)
                {
                    return new RefundDocumentBillValidatorRs(backs);
                }
                if (fiscal is NCR7199)
                {
                    return new RefundDocumentBillValidatorMne(backs);
                }
            }
            return new RefundDocumentBillValidatorNull();
        }

    }
}
