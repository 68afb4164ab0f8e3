/*
 * Builds buyer partner info from a card owner. Create first logs its inputs. It returns a
 * PartnerInfo with the owner's name and numeric tax code only when three things hold: the device
 * is TmSrb, some payment has id 101, and the owner has a non-empty tax code. In every other case
 * it returns null.
 */
using System;
using Albeno.Pos.CardsServer;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class PartnerInfoOnCards
    {
        internal UI.Forms.PartnerInfo Create(IFiscal fiscal, Card card, PaymentCollection payments)
        {
            LogParameters(card, payments);
            if (fiscal is TmSrb && HasInternalCardPayment(payments) && card.Owner != null && !string.IsNullOrEmpty(card.Owner.TaxCode))
            {
                Logger.Log.Debug("PartnerInfoOnCards PartnerInfo generated!");
                // Only the name and the tax code are filled, with the tax code converted through
                // Converter.Convert2Long; the other text fields are empty and the final flag is
                // false.
                return new UI.Forms.PartnerInfo(card.Owner.Name, string.Empty, string.Empty, string.Empty, Converter.Convert2Long(card.Owner.TaxCode), string.Empty, false); 
            }
            Logger.Log.Debug("PartnerInfoOnCards PartnerInfo is null");
            return null;
        }

        private bool HasInternalCardPayment(PaymentCollection payments)
        {
            // Returns at the first matching payment, and an empty collection yields false.
            foreach (Payment payment in payments)
            {
                if (payment.Id == 101)
                {
                    return true;
                }
            }
            return false;
        }

        private void LogParameters(Card card, PaymentCollection payments)
        {
            Logger.Log.Debug("PartnerInfoOnCards entering Create method on PartnerInfo response...");
            // A failure while logging is only logged at debug level, so Create continues to its
            // own checks.
            try
            {

                foreach (Payment payment in payments)
                {
                    Logger.Log.Debug("ParameterCheck ... payments = " + payment.Id);
                }
                if (card.Owner != null)
                {
                    Logger.Log.Debug("ParameterCheck ... card.Owner != null");
                }
                else
                {
                    Logger.Log.Debug("WARNING ParameterCheck ... card.Owner == null");
                }

                if (card.Owner != null && !string.IsNullOrEmpty(card.Owner.TaxCode))
                {
                    Logger.Log.Debug("ParameterCheck ... card.Owner.TaxCode");
                }
                else
                {
                    Logger.Log.Debug("WARNING ParameterCheck ... card.Owner.TaxCode");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug("Exception ParameterCheck ... PartnerInfoOnCards >>", ex);
            }
        }
    }
}
