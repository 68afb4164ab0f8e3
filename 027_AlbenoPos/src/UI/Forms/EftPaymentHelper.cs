/*
 * Works out the payment method id, fiscal type and name that a card payment is booked under. The
 * constructor seeds both the card-specific values and the fallback values from the sector's
 * EftPayment, and sets idPayment to -1. GetPayment then copies the response fields and scans the
 * sector's ECR payment methods. The GetPaymentType and GetPaymentID properties, read afterwards,
 * use the card-specific values only when idPayment is above zero and the fallback values
 * otherwise.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Controls;
    using log4net;

    internal class EftPaymentHelper
    {
        /// <summary>
        /// ECRmode of the entry whose id and fiscal type replace the fallback values.
        /// </summary>
        private const string ecrNnFlag = "ecrnn";

        internal PaymentType paymentType;

        internal int idPayment = -1;
        internal int idPaymentEcrNN;
        internal PaymentType paymentTypeEcrNN;
        private Albeno.Pos.Hosts.Host host;
        private readonly IPosTerminalEcrPaymentFlag posTerminalEcrPaymentFlag;
        internal string CardType;
        internal string CardNumber;
        internal string TransactionNumber;
        internal string AuthorizationCode;
        internal string TransactionIdentifier;
        internal string paymentName = string.Empty;

        internal EftPaymentHelper(Albeno.Pos.Hosts.Host host)
        {
            this.host = host;

            idPayment = -1;
            paymentType = host.User.Point.Sector.EftPayment.Fiscal;
            idPaymentEcrNN = host.User.Point.Sector.EftPayment.Id;
            paymentTypeEcrNN = host.User.Point.Sector.EftPayment.Fiscal;
            paymentName = string.Empty;

            // Its EcrMode result is compared with the lower-cased ECRmode, so it can match only
            // when it is lower case itself.
            posTerminalEcrPaymentFlag = new PosTerminalEcrPaymentFactory().create(host);

            CardType = string.Empty;
            CardNumber = string.Empty;
            TransactionNumber = string.Empty;
            AuthorizationCode = string.Empty;
            TransactionIdentifier = string.Empty;
        }

        /// <summary>
        /// Each response field is read in its own try. A getter that throws leaves just that field
        /// empty and does not stop the lookup.
        /// </summary>
        internal bool GetPayment(AuthorizationReponse response)
        {
            try
            {
                CardType = response.CardType;
            }
            catch
            {
                CardType = string.Empty;
            }

            try
            {
                CardNumber = response.CardNumber;
            }
            catch
            {
                CardNumber = string.Empty;
            }

            try
            {
                TransactionNumber = response.TransactionNumber;
            }
            catch
            {
                TransactionNumber = string.Empty;
            }


            try
            {
                AuthorizationCode = response.AuthorizationCode;
            }
            catch
            {
                AuthorizationCode = string.Empty;
            }

            try
            {
                TransactionIdentifier = response.TransactionIdentifier;
            }
            catch
            {
                TransactionIdentifier = string.Empty;
            }

            // Every entry is checked against both conditions, and a later match overwrites an
            // earlier one. Both branches set paymentName, so it holds the ECRmode of whichever
            // matching entry comes last in the list.
            try
            {
                for (int i = 0; i < host.User.Point.Sector.PaymentMethodsECR.Count; i++)
                {

                    // EcrMode(response) is evaluated again for each entry.
                    if (host.User.Point.Sector.PaymentMethodsECR[i].ECRmode.ToLower() == posTerminalEcrPaymentFlag.EcrMode(response))
                    {
                        idPayment = host.User.Point.Sector.PaymentMethodsECR[i].Id;
                        paymentType = host.User.Point.Sector.PaymentMethodsECR[i].Fiscal;
                        paymentName = host.User.Point.Sector.PaymentMethodsECR[i].ECRmode;

                        if (Logger.Log.IsInfoEnabled)
                            Logger.Log.InfoFormat("== [1] ==> idPayment: {0}, paymentType: {1}, paymentName: {2}", idPayment, paymentType, paymentName);
                    }

                    if (host.User.Point.Sector.PaymentMethodsECR[i].ECRmode.ToLower() == ecrNnFlag.ToLower())
                    {
                        idPaymentEcrNN = host.User.Point.Sector.PaymentMethodsECR[i].Id;
                        paymentTypeEcrNN = host.User.Point.Sector.PaymentMethodsECR[i].Fiscal;
                        paymentName = host.User.Point.Sector.PaymentMethodsECR[i].ECRmode;

                        if (Logger.Log.IsInfoEnabled)
                            Logger.Log.InfoFormat("== [2] ==> idPaymentEcrNN: {0}, paymentTypeEcrNN: {1}, paymentName: {2}", idPaymentEcrNN, paymentTypeEcrNN, paymentName);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an error the method returns false, but values already set from earlier
                // entries remain in the fields.
                Logger.Log.Warn(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: with no matching entry idPayment stays -1, so this returns paymentTypeEcrNN.
        /// That is the fiscal type of the sector's EftPayment unless an ecrnn entry was found.
        /// </summary>
        internal PaymentType GetPaymentType
        {
            get
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("GetPayment(AuthorizationReponse response)...GetPaymentType property (PaymentType) : {0}", (idPayment <= 0 ? paymentTypeEcrNN : paymentType));

                if (idPayment <= 0) return paymentTypeEcrNN;

                return paymentType;
            }
        }

        internal int GetPaymentID
        {
            get
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("GetPayment(AuthorizationReponse response)...GetPaymentID property (int) : {0}", (idPayment <= 0 ? idPaymentEcrNN : idPayment));

                if (idPayment <= 0) return idPaymentEcrNN;
                return idPayment;
            }
        }

        /// <summary>
        /// Unlike the id and type, the name does not depend on idPayment. An empty name gives an
        /// empty string; otherwise the result is two spaces and the name in parentheses.
        /// </summary>
        internal string GetPaymentName
        {
            get
            {
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("GetPayment(AuthorizationReponse response)...GetPaymentName property (string) : {0}", (paymentName.Length > 0 ? "  (" + paymentName + ")" : string.Empty));

                if (paymentName.Length <= 0) return string.Empty;
                return "  (" + paymentName + ")";
            }
        }
    }
}
