/*
 * Chooses which virtual-receipt generator a sale uses. When DoGenerate allows generation, a TmSrb
 * fiscal device gets the journal-based generator built on the ESIR server, and any other device
 * gets VReceiptGenerator. In every remaining case the result is VReceiptGeneratorNone, so callers
 * never receive null.
 */
using Albeno.Pos.Devices;
using ESIR_API.Hosts;
using VR_API.ENUM;

using Albeno.Pos.LoyaltyWeb;
namespace Albeno.Pos
{
    internal class VReceiptGeneratorFactory
    {
        internal IVReceiptGenerator Generator(ILoyaltyCardValidator loyaltyCardValidator, IVReceiptConfiguration vReceiptConfiguration, IFiscal fiscal, IServer serverEsir)
        {
            // Generation is allowed only with a card response, a non-empty card number and
            // SaveAsFile storage.
            if (DoGenerate(loyaltyCardValidator, vReceiptConfiguration))
            {
                if (fiscal is TmSrb)
                {
                    // Only the card number string is passed here, together with a helper wrapping
                    // the ESIR server.
                    return new VReceiptGeneratorJournalRs(loyaltyCardValidator.CardNumber, vReceiptConfiguration, new VReceiptHelper(serverEsir));
                }
                else
                {
                    return new VReceiptGenerator(loyaltyCardValidator, vReceiptConfiguration);
                }
            }//if

            return new VReceiptGeneratorNone();
        }

        /// <summary>
        /// Any null input, a missing card response, an empty card number, a storage type other than
        /// SaveAsFile, or any exception while checking gives false.
        /// </summary>
        private bool DoGenerate(ILoyaltyCardValidator loyaltyCardValidator, IVReceiptConfiguration vReceiptConfiguration)
        {
            try
            {
                if (vReceiptConfiguration == null || loyaltyCardValidator == null)
                {
                    return false;
                }

                if (loyaltyCardValidator.LoyaltyCardInfoResponse == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(loyaltyCardValidator.CardNumber))
                {
                    return false;
                }

                if (vReceiptConfiguration.StorageType != VReceiptStorageType.SaveAsFile)
                {
                    //Automatsko kreiranje PDF kopija radimo jedino kada je SaveAsFile opcija
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
