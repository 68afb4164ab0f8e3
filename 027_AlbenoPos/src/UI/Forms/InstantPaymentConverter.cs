// Create a class to do the conversion from one type to another
using Albeno.Pos;
using Albeno.Pos.CardsServer;
using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Static helpers that copy the helper library's pay, status and return responses into the one
    /// InstantPaymentResponse shape, and write diagnostic Info-level log lines about responses,
    /// payments, EFT data and tags.
    /// </summary>
    class InstantPaymentConverter
    {
        /// <summary>
        /// Copies each field of a pay response into a new InstantPaymentResponse, including
        /// TransactionAmount, and maps CreditTransferIdentificator onto RP_Tag. It then passes the
        /// result to InstantPaymentResponseLog before returning it. A null _payResponse throws at
        /// the first copy, after the enter line is logged but before the leave line.
        /// </summary>
        internal static InstantPaymentResponse ConvertAuthorisation(InstantPaymentHelperUtil.InstantPaymentHelper.RequestPayResponse _payResponse)
        {
            InstantPaymentResponse _paymentResponse = new InstantPaymentResponse();

            Logger.Log.InfoFormat("#IPS# InstantPaymentResponse ==> ConvertAuthorisation enter");

            _paymentResponse.CashRegisterID = _payResponse.CashRegisterID;
            _paymentResponse.ErrorMessage = _payResponse.ErrorMessage;
            _paymentResponse.IsOK = _payResponse.IsOK;
            _paymentResponse.MerchantID = _payResponse.MerchantID;
            _paymentResponse.RequestResponseType = _payResponse.RequestResponseType;
            _paymentResponse.ResponseCode = _payResponse.ResponseCode;
            _paymentResponse.ResponseDescription = _payResponse.ResponseDescription;
            _paymentResponse.TerminalID = _payResponse.TerminalID;
            _paymentResponse.TransactionAmount = _payResponse.TransactionAmount;
            _paymentResponse.TransactionDateTime = _payResponse.TransactionDateTime;
            _paymentResponse.TransactionID = _payResponse.TransactionID;
            _paymentResponse.httpStatusCode = _payResponse.httpStatusCode;
            // RP_Tag is filled only here; the status and void conversions leave it null.
            _paymentResponse.RP_Tag = _payResponse.CreditTransferIdentificator;
            
            Logger.Log.InfoFormat("#IPS# InstantPaymentResponse ==> ConvertAuthorisation leave");

            // Runs after the leave line, so the field checks follow the conversion's leave entry
            // in the log; it only reports and does not change the response.
            InstantPaymentResponseLog(_paymentResponse);

            return _paymentResponse;
        }

        /// <summary>
        /// Same copy as ConvertAuthorisation for a status response, except that TransactionAmount
        /// and RP_Tag are never set, so they keep their defaults of 0 and null. Nothing is logged
        /// here.
        /// </summary>
        internal static InstantPaymentResponse ConvertCheckStatus(InstantPaymentHelperUtil.InstantPaymentHelper.CheckCreditTransferStatusResponse _statusResponse)
        {
            InstantPaymentResponse _paymentResponse = new InstantPaymentResponse();
            _paymentResponse.CashRegisterID = _statusResponse.CashRegisterID;
            _paymentResponse.ErrorMessage = _statusResponse.ErrorMessage;
            _paymentResponse.IsOK = _statusResponse.IsOK;
            _paymentResponse.MerchantID = _statusResponse.MerchantID;
            _paymentResponse.RequestResponseType = _statusResponse.RequestResponseType;
            _paymentResponse.ResponseCode = _statusResponse.ResponseCode;
            _paymentResponse.ResponseDescription = _statusResponse.ResponseDescription;
            _paymentResponse.TerminalID = _statusResponse.TerminalID;
            _paymentResponse.TransactionDateTime = _statusResponse.TransactionDateTime;
            _paymentResponse.TransactionID = _statusResponse.TransactionID;
            _paymentResponse.httpStatusCode = _statusResponse.httpStatusCode;

            return _paymentResponse;
        }

        /// <summary>
        /// Mirrors ConvertCheckStatus for a payment-return response: TransactionAmount stays 0,
        /// RP_Tag stays null, and no log lines are written.
        /// </summary>
        internal static InstantPaymentResponse ConvertPaymentVoid(InstantPaymentHelperUtil.InstantPaymentHelper.PaymentReturnResponse _voidResponse)
        {
            InstantPaymentResponse _paymentResponse = new InstantPaymentResponse();
            _paymentResponse.CashRegisterID = _voidResponse.CashRegisterID;
            _paymentResponse.ErrorMessage = _voidResponse.ErrorMessage;
            _paymentResponse.IsOK = _voidResponse.IsOK;
            _paymentResponse.MerchantID = _voidResponse.MerchantID;
            _paymentResponse.RequestResponseType = _voidResponse.RequestResponseType;
            _paymentResponse.ResponseCode = _voidResponse.ResponseCode;
            _paymentResponse.ResponseDescription = _voidResponse.ResponseDescription;
            _paymentResponse.TerminalID = _voidResponse.TerminalID;
            _paymentResponse.TransactionDateTime = _voidResponse.TransactionDateTime;
            _paymentResponse.TransactionID = _voidResponse.TransactionID;
            _paymentResponse.httpStatusCode = _voidResponse.httpStatusCode;

            return _paymentResponse;
        }

        /// <summary>
        /// Writes one #IPS_ERROR# line for each string property that is null. The value-type fields
        /// (amount, date, HTTP status) cannot be null, so they are logged with their values
        /// instead. IsOK is not logged. All lines use Info, even the ones tagged as errors.
        /// </summary>
        internal static void InstantPaymentResponseLog(InstantPaymentResponse response)
        {
            Logger.Log.Info("#IPS# enter InstantPaymentResponseLog checker");

            // A null response logs a single line and returns early, so no matching leave line
            // appears.
            if(response == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response IS NULL");
                return;
            }

            if(response.CashRegisterID == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.CashRegisterID IS NULL");
            }

            if(response.ErrorMessage == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.ErrorMessage IS NULL");
            }
            if(response.MerchantID == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.MerchantID IS NULL");
            }
            if(response.RequestResponseType == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.RequestResponseType IS NULL");
            }

            if(response.ResponseCode == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.ResponseCode IS NULL");
            }

            if(response.ResponseDescription == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.ResponseDescription IS NULL");
            }

            if(response.TerminalID == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.TerminalID IS NULL");
            }

            // A response built by the status or void conversion logs an amount of 0 here, because
            // the amount is never copied for those.
            Logger.Log.Info("InstantPaymentResponse -> response.TransactionAmount = " + response.TransactionAmount.ToString());
            Logger.Log.Info("InstantPaymentResponse -> response.TransactionDateTime = " + response.TransactionDateTime.ToString());

            if(response.TransactionID == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.TransactionID IS NULL");
            }

            Logger.Log.Info("InstantPaymentResponse -> response.httpStatusCode = " + response.httpStatusCode.ToString());

            if(response.RP_Tag == null)
            {
                Logger.Log.Info("#IPS_ERROR# InstantPaymentResponse -> response.RP_Tag IS NULL");
            }

            Logger.Log.Info("#IPS# leave InstantPaymentResponseLog checker");
        }

        /// <summary>
        /// Logs the payment's void flag, fiscal flag, id and total. It then hands the attached
        /// EftTransactionDataReceived to the EFT logger with solo set to false, so those enter and
        /// leave lines carry no suffix and sit inside this method's own pair.
        /// </summary>
        internal static void InstantPaymentOnPaymentLog(Payment payment)
        {
            Logger.Log.Info("#IPS# enter InstantPaymentOnPaymentLog checker");

            if(payment == null)
            {
                Logger.Log.Info("#IPS_ERROR# Payment -> payment IS NULL");
                return;
            }

            Logger.Log.Info("payment.EnableVoid = " + payment.EnableVoid);
            Logger.Log.Info("payment.Fiscal = " + payment.Fiscal);
            Logger.Log.Info("payment.Id = " + payment.Id);
            Logger.Log.Info("payment.Total = " + payment.Total);

            InstantPaymentOnEftTransactionDataReceivedLog(payment.EftTransactionDataReceived, false);

            Logger.Log.Info("#IPS# leave InstantPaymentOnPaymentLog checker");
        }

        /// <summary>
        /// Logs each EFT property. When solo is true, "__solo" is appended to the enter and leave
        /// lines, so a standalone call can be told apart from one nested in
        /// InstantPaymentOnPaymentLog.
        /// </summary>
        internal static void InstantPaymentOnEftTransactionDataReceivedLog(EftTransactionDataReceived eftTransactionDataReceived, bool solo)
        {
            Logger.Log.Info("#IPS# enter InstantPaymentOnEftTransactionDataReceivedLog checker" + (solo ? "__solo" : ""));

            if(eftTransactionDataReceived == null)
            {
                Logger.Log.Info("#IPS_ERROR# EftTransactionDataReceived -> eftTransactionDataReceived IS NULL");
                return;
            }

            // An exception while reading any property is caught and logged with its message and
            // inner exception. Lines written before the failure stay in the log, and the leave
            // line is still written.
            try
            {
                Logger.Log.Info("EftTransactionDataReceived.EnableVoid = " + eftTransactionDataReceived.EnableVoid);
                Logger.Log.Info("EftTransactionDataReceived.Fiscal = " + eftTransactionDataReceived.Fiscal);
                Logger.Log.Info("EftTransactionDataReceived.Id = " + eftTransactionDataReceived.Id);
                Logger.Log.Info("EftTransactionDataReceived.Total = " + eftTransactionDataReceived.Total);
                Logger.Log.Info("EftTransactionDataReceived.CardType = " + eftTransactionDataReceived.CardType);
                Logger.Log.Info("EftTransactionDataReceived.CardNumber = " + eftTransactionDataReceived.CardNumber);
                Logger.Log.Info("EftTransactionDataReceived.TransactionNumber = " + eftTransactionDataReceived.TransactionNumber);
                Logger.Log.Info("EftTransactionDataReceived.AuthorizationCode = " + eftTransactionDataReceived.AuthorizationCode);
                Logger.Log.Info("EftTransactionDataReceived.ErrorState = " + eftTransactionDataReceived.ErrorState);
                Logger.Log.Info("EftTransactionDataReceived.Name = " + eftTransactionDataReceived.Name);
                Logger.Log.Info("EftTransactionDataReceived.TransactionIdentifier = " + eftTransactionDataReceived.TransactionIdentifier);
            }
            catch(Exception ex)
            {
                Logger.Log.Info("#IPS_ERROR# EXCEPTION EftTransactionDataReceived -> " + ex.Message + " [*] " + ex.InnerException);

            }
            Logger.Log.Info("#IPS# leave InstantPaymentOnEftTransactionDataReceivedLog checker" + (solo ? "__solo" : ""));
        }
       
        /// <summary>
        /// Logs each tag string in the collection. An empty collection adds a warning but still
        /// reaches the leave line; a null collection returns early without it.
        /// </summary>
        internal static void InstantPaymentOnTagCollectionLog(Payment.TagCollection tagCollection)
        {
            Logger.Log.Info("#IPS# enter InstantPaymentOnTagCollectionLog checker");


            if (tagCollection == null)
            {
                Logger.Log.Info("#IPS_ERROR# TagCollection -> tagCollection IS NULL");
                return;
            }

            if (tagCollection.Count == 0)
            {
                Logger.Log.Info("#IPS_WARN# TagCollection -> tagCollection count = 0");
            }

            foreach (string tag in tagCollection)
            {
                Logger.Log.Info("tags are -> " + tag);
            }

            Logger.Log.Info("#IPS# leave InstantPaymentOnTagCollectionLog checker");
        }
    }
}
