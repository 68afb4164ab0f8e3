/*
 * Cancels an earlier cash-back payment from stored cancel parameters, as a refund kept apart from
 * a sale. The constructor takes the transaction id, groups and amounts from
 * PaymentsCashBackCancelParameters, generates its own request id, and loads the configuration.
 * Request reads the stored token only then and passes it through TokenWebGenerator. It writes the
 * token back, calls Cancel, and maps the status in the same way as ProfitAppCommandCancel.
 * ProfitAppErrorResponseValidator, kept here as well, tells all three commands when an error text
 * should reset the stored token validity date.
 */
using Albeno.Pos.Formats;
using ProfitAppAPIv2;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// 2022-01-03 Refundacija
    /// 
    /// Potvrdjen kontroler:
    /// 20.3.5.2. ProfitApp
    /// 
    /// Json parametri
    /// {
    /// "Transaction_id": "c75d568a-c560-4b41-89b4-319845f90e30",
    /// "RequestId": 363,
    /// "Payment_Amount": 1050.25,
    /// "Currency": "RSD",
    /// "CashbackBase": 1050.25
    /// }
    /// </summary>
    internal class ProfitAppCommandDeletePayment
    {
        /// <summary>
        /// Kept so that ProfitAppCancel can log ProfitAppAmount alongside the parameters.
        /// </summary>
        private PaymentsCashBackCancelParameters paymentsCashBack;
        private ProfitAppCancelParameter parameter;
        private List<ProfitAppCashBackGroups> cashBackGroups;
        private IProfitAppConfiguration profitAppConfiguration;
        private ITokenWebDb tokenWebDB;
        // 2022-03-09
        private readonly ICommandErrorResponseValidator errorResponseValidator;

        /// <summary>
        /// paymentsCashBack must be non-null with ParameterPayment set, because both are read
        /// directly.
        /// </summary>
        internal ProfitAppCommandDeletePayment(Hosts.Host host, PaymentsCashBackCancelParameters paymentsCashBack)
        {
            tokenWebDB = new TokenWebDbProfitApp(host);
            this.paymentsCashBack = paymentsCashBack;
            // The groups are taken as stored in paymentsCashBack, not recomputed from a draft.
            cashBackGroups = paymentsCashBack.CashBackGroupList;
            // A new RequestIdGenerator supplies the id here, so unlike the draft-based cancel the
            // caller passes none.
            string RequestId = new RequestIdGenerator().RequestId;
            // Payment_Amount reuses the stored BaseAmount string as is, while CashbackBase formats
            // ProfitAppAmount with two decimals. For example, BaseAmount 600.00 and
            // ProfitAppAmount 450 send 600.00 and 450.00.
            parameter = new ProfitAppCancelParameter
            {
                Transaction_id = paymentsCashBack.TransactionId,
                RequestId = RequestId,
                Payment_Amount = paymentsCashBack.ParameterPayment.BaseAmount, // refund izolovano od prodaje
                Currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName,
                CashbackBase = paymentsCashBack.ProfitAppAmount.ToString("0.00", Digits.Neutral) //refund ProfitApp-a == iznos sa pocetne uplate
            };
            profitAppConfiguration = HostConfigurationConverter.ProfitAppConfiguration(
                host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp));
            // 2022-03-09 Ukidanje bagova
            this.errorResponseValidator = new ProfitAppErrorResponseValidator();
        }

        internal ProfitAppCancelResponceError Request()
        {
            return ProfitAppCancel();
        }

        private ProfitAppCancelResponceError ProfitAppCancel()
        {
            IProfitAppApi api = new ProfitAppApi(profitAppConfiguration);
            // The token and its validity are read when Request runs rather than at construction,
            // so a token stored in between by another command is picked up.
            DateTime tokenDbTemp = tokenWebDB.GetDateTimeTokenValid();
            string newtokenDb = tokenWebDB.GetStringToken();
            Logger.Log.InfoFormat("ProfitAppCommandDeletePayment/ProfitAppCancel parameters => " +
                "Transaction_id:{0},RequestId:{1},Payment_Amount:{2},Currency:{3},CashbackBase:{4},Payment_amount:{5}", 
                parameter.Transaction_id, parameter.RequestId, parameter.Payment_Amount, 
                parameter.Currency, parameter.CashbackBase, paymentsCashBack.ProfitAppAmount);
            ITokenWeb tknWeb = new TokenWebGenerator().Create(profitAppConfiguration, new TokenWeb()
            {
                TokenBuffer = newtokenDb,
                TokenDateValid = tokenDbTemp
            });
            // No token: both stored values are reset and Error is returned without calling Cancel.
            if (string.IsNullOrEmpty(tknWeb.TokenBuffer))
            {
                tokenWebDB.ResetStringToken();
                tokenWebDB.ResetDateTimeTokenValid();
                Logger.Log.InfoFormat(
                    "ProfitAppCommandDeletePayment/ProfitAppCancel ==> request_id: {0}, ErrorService: {1}",
                    parameter.RequestId, "NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA");
                return new ProfitAppCancelResponceError(new Errors(
                    "NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA"), ProfitAppStatusType.Error);
            }
            // The token is stored before Cancel so it persists whatever the result.
            tokenWebDB.SetDateTimeTokenValid(tknWeb.TokenDateValid);
            tokenWebDB.SetStringToken(tknWeb.TokenBuffer);
            IProfitAppTransaction appPayment = api.Cancel(parameter, tknWeb, cashBackGroups);

            // Mapping matches ProfitAppCommandCancel: Success wraps the transaction and parameter,
            // and ErrorService prefers its own text. Error is translated, Timeout and Declined
            // pass Error through, and anything else becomes a generic Error.
            if (appPayment.ProfitAppStatus == ProfitAppStatusType.Success)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandDeletePayment/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}",
                    appPayment.ProfitAppStatus, parameter.RequestId);
                return new ProfitAppCancelResponceError(appPayment, parameter);
            }

            if (appPayment.ProfitAppStatus == ProfitAppStatusType.ErrorService)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandDeletePayment/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}, error: {2}",
                    appPayment.ProfitAppStatus, parameter.RequestId, appPayment.ErrorService);
                return new ProfitAppCancelResponceError(new Errors(appPayment.ErrorService ?? appPayment.Error), appPayment.ProfitAppStatus);
            }

            if (appPayment.ProfitAppStatus == ProfitAppStatusType.Error)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandDeletePayment/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}, error: {2}",
                    appPayment.ProfitAppStatus, parameter.RequestId, appPayment.ErrorService);

                #region 2022-03-09 Ukidanje bagova

                // Only the validity date is reset on a match; the token string stays stored.
                if (errorResponseValidator.DoSomething(appPayment.Error))
                {
                    tokenWebDB.ResetDateTimeTokenValid(); // Resetuj DateTimeTokenValid svakako
                }

                #endregion

                return new ProfitAppCancelResponceError(new Errors(ProfitAppErrorMessageManager.GetMessage(appPayment)),
                    appPayment.ProfitAppStatus);
            }

            if ( (appPayment.ProfitAppStatus == ProfitAppStatusType.Timeout) ||
                (appPayment.ProfitAppStatus == ProfitAppStatusType.Declined))
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandDeletePayment/ProfitAppCancel ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                    appPayment.ProfitAppStatus, parameter.RequestId, appPayment.ErrorService);
                return new ProfitAppCancelResponceError(new Errors(appPayment.Error), appPayment.ProfitAppStatus);
            }

            // Fallback; the log reports Error instead of the actual status.
            Logger.Log.InfoFormat(
                "ProfitAppCommandDeletePayment/ProfitAppCancel ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                ProfitAppStatusType.Error, parameter.RequestId, "## GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA ##");
            return new ProfitAppCancelResponceError(new Errors(
                "GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA"), ProfitAppStatusType.Error);
        }

    }

    // 2022-03-09 Ukidanje bagova
    #region Validator

    internal class ProfitAppErrorResponseValidator : ICommandErrorResponseValidator
    {
        /// <summary>
        /// Returns true only when the message contains the exact text Niste autentifikovani.
        /// including its period, compared ordinally and case-sensitively. A null message throws
        /// NullReferenceException. Each of the three commands uses a true result to reset just the
        /// stored validity date.
        /// </summary>
        public bool DoSomething(string errorMessage)
        {
            if (errorMessage.Contains("Niste autentifikovani."))
                return true;
            return false;
        }
    }

    #endregion
}
