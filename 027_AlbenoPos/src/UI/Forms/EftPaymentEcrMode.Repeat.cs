/*
 * Turns a terminal authorization response into a Payment. GetPaymentEcrMode first picks an
 * EftPaymentMethod through GetEftPayment, then parses the amount string with the local digit
 * format and wraps the response in EftTransactionDataReceived and a Payment. GetEftPayment scans
 * the ECR method list for an entry whose ECRmode equals the card type plus "#~PWCB", ignoring
 * case, and also remembers any "ecrnn" entry as a fallback. Any exception while building the
 * payment makes the result null.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;
    using Albeno.Pos.Hosts;

    internal class EftPaymentEcrMode
    {
        /// <summary>
        /// replacer and delimiter only reshape the name of a card-type match: "VISA#~PWCB" becomes
        /// "VISA - PWCB".
        /// </summary>
        private string replacer = " - ";
        private string delimiter = "#~";
        private string sufix_pwcb = "#~PWCB";
        private string comparer = "ecrnn";

        internal Payment GetPaymentEcrMode(PaymentMethodDictionary paymentMethodsECR, AuthorizationReponse authorizationReponse, string iznos, EftTransactionType eftTransactionType, string description, decimal amount2)
        {
            // GetEftPayment handles its own errors, so this call always yields a method; when
            // nothing matched it is the default with Id 0.
            EftPaymentMethod eftPayment = this.GetEftPayment(paymentMethodsECR, authorizationReponse);
            Payment paymentEftCash;

            try
            {
                // An amount that Convert.ToDecimal cannot parse throws here and lands in the catch
                // below. A null TransactionIdentifier is passed on as an empty string.
                EftTransactionDataReceived eftTransactionDataReceived = new EftTransactionDataReceived(eftTransactionType, System.Convert.ToDecimal(iznos, Albeno.Pos.Formats.Digits.Local), eftPayment.Type, authorizationReponse.CardType, authorizationReponse.CardNumber, true, authorizationReponse.TransactionNumber, authorizationReponse.AuthorizationCode, 0, description, authorizationReponse.TransactionIdentifier ?? string.Empty, amount2, authorizationReponse);
                paymentEftCash = new Payment(eftPayment.Id, System.Convert.ToDecimal(iznos, Albeno.Pos.Formats.Digits.Local), eftPayment.Type, eftTransactionDataReceived);

                string namePayment = string.Empty;
                if (!string.IsNullOrEmpty(eftPayment.Name))
                    namePayment = eftPayment.Name;

                // The display name is Strings.List[475], followed by "  (name)" only when the
                // method has a non-empty name.
                paymentEftCash.Name = Albeno.Pos.Strings.List[475] + (namePayment.Length > 0 ? "  (" + namePayment + ")" : string.Empty);
            }
            catch
            {
                // Callers must expect null whenever parsing or construction fails.
                paymentEftCash = null;
            }

            return paymentEftCash;
        }

        private EftPaymentMethod GetEftPayment(PaymentMethodDictionary paymentMethodsECR, AuthorizationReponse authorizationReponse)
        {
            string authorizationReponseCardType = string.Empty;

            // Both candidates start as the default method (Id 0, Card, empty name), and Id 0 is
            // what marks "not found" at the end.
            EftPaymentMethod d1 = new EftPaymentMethod();
            EftPaymentMethod d2 = new EftPaymentMethod();

            try
            { authorizationReponseCardType = string.Format("{0}{1}", authorizationReponse.CardType, sufix_pwcb); }
            catch { authorizationReponseCardType = string.Empty; }

            try
            {
                for (int k = 0; k < paymentMethodsECR.Count; k++)
                {
                    // The loop has no break, so when several entries match, the last one in the
                    // list wins. The "ecrnn" check below follows the same rule.
                    if (paymentMethodsECR[k].ECRmode.ToLower() == authorizationReponseCardType.ToLower())
                    {
                        d1 = new EftPaymentMethod(paymentMethodsECR[k].Id, paymentMethodsECR[k].Fiscal, paymentMethodsECR[k].ECRmode.Replace(this.delimiter, this.replacer));
                    }

                    if (paymentMethodsECR[k].ECRmode.ToLower() == comparer)
                    {
                        d2 = new EftPaymentMethod(paymentMethodsECR[k].Id, paymentMethodsECR[k].Fiscal, paymentMethodsECR[k].ECRmode);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception partway through the list keeps whatever d1 and d2 had already
                // matched.
                Albeno.Pos.Logger.Log.Warn(ex);
            }

            // A card-type match is used only when its Id is positive. Otherwise the "ecrnn" entry
            // is returned, or the default with Id 0 when there is none.
            if (d1.Id > 0)
                return d1;

            return d2;
        }
    }
}
