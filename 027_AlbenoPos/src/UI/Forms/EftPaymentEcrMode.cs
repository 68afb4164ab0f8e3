/*
 * Turns a terminal authorization response into a Payment. The static item of the point selects a
 * parsing model, GetEftPayment matches the card type against the sector's ECR payment methods, and
 * the matched method then supplies the id, type and name of the Payment. The amount string iznos
 * is converted with the local digit format. If that conversion or any later step throws, the
 * method returns null instead of a Payment.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using log4net;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Hosts;

    internal class EftPaymentEcrMode
    {
        /// <summary>
        /// Lower-case ECRmode of the fallback entry, which is used when no card-specific entry
        /// matches.
        /// </summary>
        private string comparer = "ecrnn";

        internal Payment GetPaymentEcrMode(Albeno.Pos.Hosts.Host host, Albeno.Pos.Devices.AuthorizationReponse authorizationReponse, string iznos, EftTransactionType eftTransactionType, string description, decimal amount2)
        {
                PaymentMethodDictionary paymentMethods = host.User.Point.Sector.PaymentMethodsECR;

                ParsingModel parsingModel = ParsingModelFactory.Create(host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.PurchaseWithCashBackParseModel));

                // This call runs before the try below, so only errors from building the
                // transaction data and the Payment turn into a null result.
                EftPaymentMethod eftPayment = GetEftPayment(paymentMethods, authorizationReponse, parsingModel);
                Payment payment;

                try
                {
                    EftTransactionDataReceived eftTransactionDataReceived = new EftTransactionDataReceived(eftTransactionType, Convert.ToDecimal(iznos, Albeno.Pos.Formats.Digits.Local), eftPayment.Type, authorizationReponse.CardType,
                    authorizationReponse.CardNumber, true, authorizationReponse.TransactionNumber, authorizationReponse.AuthorizationCode, 0, description, (authorizationReponse.TransactionIdentifier == null ? String.Empty : authorizationReponse.TransactionIdentifier), 
                        amount2 , authorizationReponse);

                    payment = new Payment(eftPayment.Id, Convert.ToDecimal(iznos, Albeno.Pos.Formats.Digits.Local), eftPayment.Type, eftTransactionDataReceived);

                    string paymentMethodName = string.Empty;

                    if (!string.IsNullOrEmpty(eftPayment.Name))
                        paymentMethodName = eftPayment.Name;

                    // The display name is Strings.List[475], followed by two spaces and the method
                    // name in parentheses when that name is not empty.
                    payment.Name = Strings.List[475] + (paymentMethodName.Length > 0 ? "  (" + paymentMethodName + ")" : string.Empty);
                }
                catch
                {
                    payment = null;
                }

                return payment;
        }

        /// <summary>
        /// Matching compares, without regard to case, each ECRmode with CardType followed by the
        /// model's suffix; with the default model, CardType "XY" gives the key "XY#~PWCB". The loop
        /// has no break, so the last matching entry wins. A card match is used only if its Id is
        /// above zero. Otherwise the "ecrnn" entry is returned, or, if there is none, a default
        /// method with Id 0.
        /// </summary>
        private EftPaymentMethod GetEftPayment(PaymentMethodDictionary paymentMethodsECR, AuthorizationReponse authorizationReponse, ParsingModel parsingModel)
        {
            string cardType = string.Empty;

            EftPaymentMethod eftPaymentMethod0 = new EftPaymentMethod(), eftPaymentMethod1 = new EftPaymentMethod();

            try
            {
                cardType = string.Format("{0}{1}", authorizationReponse.CardType, parsingModel.Suffix);
            }
            catch
            {
                cardType = string.Empty;
            }

            try
            {
                for (int i = 0; i < paymentMethodsECR.Count; i++)
                {

                    if (paymentMethodsECR[i].ECRmode.ToLower() == cardType.ToLower())
                        eftPaymentMethod0 = new EftPaymentMethod(paymentMethodsECR[i].Id, paymentMethodsECR[i].Fiscal, paymentMethodsECR[i].ECRmode.Replace(parsingModel.Delimiter, parsingModel.Replacer));

                    if (paymentMethodsECR[i].ECRmode.ToLower() == comparer)
                        eftPaymentMethod1 = new EftPaymentMethod(paymentMethodsECR[i].Id, paymentMethodsECR[i].Fiscal, paymentMethodsECR[i].ECRmode);
                }
            }
            catch (Exception ex)
            {
                // A warning is logged, and any match found before the error is still used.
                Logger.Log.Warn(ex);
            }


            if (eftPaymentMethod0.Id > 0) return eftPaymentMethod0;

            return eftPaymentMethod1;
        }
    }
}
