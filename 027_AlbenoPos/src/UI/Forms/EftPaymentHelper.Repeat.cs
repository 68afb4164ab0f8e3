/*
 * Resolves which configured payment method a card authorization belongs to and keeps the card
 * details from the response. The constructor seeds fallback values from the sector's EftPayment.
 * GetPayment copies the response fields and scans the sector's ECR method list, recording both the
 * entry that matches the terminal's ECR mode and any "ecrnn" entry. The Get* properties then
 * prefer the matched method when idPayment is positive and otherwise use the "ecrnn" or sector
 * values. Before GetPayment runs, they return the sector defaults.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;
    using Albeno.Pos.Hosts;

    internal class EftPaymentHelper
    {
        private const string ecrNnFlag = "ecrnn";
        /// <summary>
        /// -1 means no method has matched yet. The getters test for &gt; 0, so an Id of 0 also
        /// counts as unmatched.
        /// </summary>
        internal int idPayment = -1;
        internal PaymentType paymentType;
        internal int idPaymentEcrNN;
        internal PaymentType paymentTypeEcrNN;
        internal string paymentName = string.Empty;
    
        private Host host;
        private readonly IPosTerminalEcrPaymentFlag posTerminalEcrPaymentFlag;
        internal string CardType;
        internal string CardNumber;
        internal string TransactionNumber;
        internal string AuthorizationCode;
        internal string TransactionIdentifier;

        internal EftPaymentHelper(Host host)
        {
            this.host = host;
            idPayment = -1;
            // Until an "ecrnn" entry is found, the fallback id and type come from the sector's
            // EftPayment.
            paymentType = host.User.Point.Sector.EftPayment.Fiscal;
            idPaymentEcrNN = host.User.Point.Sector.EftPayment.Id;
            paymentTypeEcrNN = host.User.Point.Sector.EftPayment.Fiscal;
            paymentName = string.Empty;

            // The factory chooses, per host, how an ECR mode string is derived from a response.
            // GetPayment compares against it.
            posTerminalEcrPaymentFlag = new PosTerminalEcrPaymentFactory().create(host);

            CardType = string.Empty;
            CardNumber = string.Empty;
            TransactionNumber = string.Empty;
            AuthorizationCode = string.Empty;
            TransactionIdentifier = string.Empty;
        }

        internal bool GetPayment(AuthorizationReponse response)
        {
            // Each field is copied in its own try block, so one failing read, such as a null
            // response, only blanks that field. Null values are copied as they are.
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

            try
            {
                for (int k = 0; k < host.User.Point.Sector.PaymentMethodsECR.Count; k++)
                {
                    // EcrMode(response) is called on every pass. Only the configured side is
                    // lower-cased, so a match needs EcrMode to return lower-case text.
                    if (host.User.Point.Sector.PaymentMethodsECR[k].ECRmode.ToLower() == posTerminalEcrPaymentFlag.EcrMode(response))
                    {
                        idPayment = host.User.Point.Sector.PaymentMethodsECR[k].Id;
                        paymentType = host.User.Point.Sector.PaymentMethodsECR[k].Fiscal;
                        // paymentName is shared with the "ecrnn" branch below, so it holds
                        // whichever matching entry comes last in the list, even when idPayment is
                        // the one used.
                        paymentName = host.User.Point.Sector.PaymentMethodsECR[k].ECRmode;

                        if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                            Albeno.Pos.Logger.Log.InfoFormat("== [1] ==> idPayment: {0}, paymentType: {1}, paymentName: {2}", idPayment, paymentType, paymentName); 
                    }

                    if (host.User.Point.Sector.PaymentMethodsECR[k].ECRmode.ToLower() == ecrNnFlag.ToLower()) 
                    { 
                        idPaymentEcrNN = host.User.Point.Sector.PaymentMethodsECR[k].Id;
                        paymentTypeEcrNN = host.User.Point.Sector.PaymentMethodsECR[k].Fiscal;
                        paymentName = host.User.Point.Sector.PaymentMethodsECR[k].ECRmode;

                        if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                            Albeno.Pos.Logger.Log.InfoFormat("== [2] ==> idPaymentEcrNN: {0}, paymentTypeEcrNN: {1}, paymentName: {2}", idPaymentEcrNN, paymentTypeEcrNN, paymentName);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Albeno.Pos.Logger.Log.Warn(ex);
                // False reports a failed scan, but any matches made before the exception stay in
                // the fields.
                return false;
            }

            return true;
        }

        internal PaymentType GetPaymentType
        {
            get
            {
                if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                    Albeno.Pos.Logger.Log.InfoFormat("GetPayment(AuthorizationReponse response)...GetPaymentType property (PaymentType) : {0}", idPayment > 0 ? paymentType : paymentTypeEcrNN);

                // For example, idPayment 12 returns paymentType, while -1 falls back to
                // paymentTypeEcrNN.
                return idPayment > 0 ? paymentType : paymentTypeEcrNN;
            }
        }

        internal int GetPaymentID
        {
            get
            {
                if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                    Albeno.Pos.Logger.Log.InfoFormat("GetPayment(AuthorizationReponse response)...GetPaymentID property (int) : {0}", idPayment > 0 ? idPayment : idPaymentEcrNN);

                return idPayment > 0 ? idPayment : idPaymentEcrNN;
            }
        }

        internal string GetPaymentName
        {
            get
            {
                if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                    Albeno.Pos.Logger.Log.InfoFormat("GetPayment(AuthorizationReponse response)...GetPaymentName property (string) : {0}", paymentName.Length > 0 ? "  (" + paymentName + ")" : string.Empty);

                // The name is wrapped as "  (name)" so it can be appended to a label. It is empty
                // when no name was found.
                return paymentName.Length > 0 ? "  (" + paymentName + ")" : string.Empty;
            }
        }
    }
}
