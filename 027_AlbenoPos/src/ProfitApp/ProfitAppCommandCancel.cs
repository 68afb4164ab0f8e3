/*
 * Builds and sends a cancel request for a cash-back transaction through the ProfitAppAPIv2 client,
 * starting either from a sale draft or from a collection of backs. Each constructor reads the
 * stored token and gathers the transaction id, request id, two-decimal amounts, currency,
 * cash-back groups and configuration. Request then checks any precomputed validation result and
 * the request id, and passes the stored token through TokenWebGenerator. It writes the resulting
 * token back, calls Cancel, and maps the returned status to a ProfitAppCancelResponceError. A
 * validation result from the backs constructor ends the request before any token work.
 */
using ProfitAppAPIv2;
using System.Collections.Generic;
using System;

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
    internal class ProfitAppCommandCancel
    {
        /// <summary>
        /// The stored token and its validity are read once at construction and handed to
        /// TokenWebGenerator as the starting point when Request runs.
        /// </summary>
        private string tokenDb;
        private DateTime tokenValidDb;
        private ITokenWebDb tokenWebDB;
        private IDraftToProfitAppHelper draftToHelper;
        private decimal payment_amount;
        private List<ProfitAppCashBackGroups> cashBackGroups;
        private ProfitAppCancelParameter parameter;
        /// <summary>
        /// Set only by the backs constructor through ValidateError; the draft constructor leaves it
        /// null, so draft-based cancels never stop at that check.
        /// </summary>
        private ProfitAppCancelResponceError validationError;
        /// <summary>
        /// The cash-back base, taken from the helper's CashBackTotal; it is sent as CashbackBase
        /// and checked by ValidateError.
        /// </summary>
        private decimal baseamountcheck;
        private IProfitAppConfiguration profitAppConfiguration;
        private ProfitAppRequestType profitAppRequestType;
        // 2022-03-09
        private readonly ICommandErrorResponseValidator errorResponseValidator;

        /// <summary>
        /// Draft-based cancel: the caller supplies request_id, and payment_amount is sent as given,
        /// even at zero or below. draft.Payments.PaymentsCashBack must be set, because its
        /// AppRequestType and TransactionId are read directly.
        /// </summary>
        internal ProfitAppCommandCancel(Hosts.Host host, Draft draft, decimal payment_amount,
            string request_id)
        {
            draftToHelper = new DraftToProfitAppHelper(draft);
            tokenWebDB = new TokenWebDbProfitApp(host);
            tokenValidDb = tokenWebDB.GetDateTimeTokenValid();
            tokenDb = tokenWebDB.GetStringToken();
            this.payment_amount = payment_amount;
            profitAppRequestType = draft.Payments.PaymentsCashBack.AppRequestType;
            baseamountcheck = draftToHelper.GetTotals(TradeItemTotals.CashBackTotal, string.Empty);
            validationError = null;
            // Amounts go out as strings with two decimals, so 12.5 becomes 12.50, using the
            // separator that Formats.Digits.Neutral supplies.
            parameter = new ProfitAppCancelParameter
            {
                Transaction_id = draft.Payments.PaymentsCashBack.TransactionId,
                RequestId = request_id,
                Payment_Amount = this.payment_amount.ToString("0.00", Formats.Digits.Neutral),
                Currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName,
                CashbackBase = baseamountcheck.ToString("0.00", Formats.Digits.Neutral)
            };
            cashBackGroups = draftToHelper.GetCashBackGroups();
            profitAppConfiguration = HostConfigurationConverter.ProfitAppConfiguration(
                host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp));
            // 2022-03-09 Ukidanje bagova
            this.errorResponseValidator = new ProfitAppErrorResponseValidator();

        }

        // 2021-04-30 - Refundacija
        internal ProfitAppCommandCancel(Hosts.Host host, BackCollection backs, decimal payment_amount)
        {
            // 2022-03-09 Ukidanje bagova
            this.errorResponseValidator = new ProfitAppErrorResponseValidator();

            draftToHelper = new BacksToProfitAppHelper(backs);
            tokenWebDB = new TokenWebDbProfitApp(host);
            tokenValidDb = tokenWebDB.GetDateTimeTokenValid();
            tokenDb = tokenWebDB.GetStringToken();
            profitAppRequestType = backs.ProfitAppOnBacks.AppRequestType;
            this.payment_amount = payment_amount;
            baseamountcheck = draftToHelper.GetTotals(TradeItemTotals.CashBackTotal, string.Empty);
            // ValidateError reads profitAppRequestType, payment_amount and baseamountcheck, so it
            // must run after all three are set. Called any earlier, it would see the default
            // request type and zeros.
            validationError = ValidateError();
            // Payment_Amount carries the amount only for a Payment request with a positive amount;
            // every other case sends 0 formatted. For example, Payment with 300 sends 300.00,
            // Payment with -5 sends 0.00, and a CashBack request with 300 sends 0.00.
            parameter = new ProfitAppCancelParameter
            {
                Transaction_id = backs.ProfitAppOnBacks.TransactionId,
                RequestId = backs.RequestIdGenerator.RequestId,
                Payment_Amount = (backs.ProfitAppOnBacks.AppRequestType == ProfitAppRequestType.Payment)
                    ? (payment_amount > 0)
                        ? payment_amount.ToString("0.00", Formats.Digits.Neutral)
                        : 0.ToString("0.00", Formats.Digits.Neutral)
                    : 0.ToString("0.00", Formats.Digits.Neutral),
                Currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName,
                CashbackBase = baseamountcheck.ToString("0.00", Formats.Digits.Neutral)
            };
            cashBackGroups = draftToHelper.GetCashBackGroups();
            profitAppConfiguration = HostConfigurationConverter.ProfitAppConfiguration(
                host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp));

        }

        /// <summary>
        /// Decides whether the service call can be skipped, returning an Unregistered result to
        /// skip or null to proceed. For Payment requests, both the cash-back base and
        /// payment_amount must be zero or below, so base 0 with amount 200 still calls the service.
        /// For any other request type, a base of zero or below is enough on its own.
        /// </summary>
        private ProfitAppCancelResponceError ValidateError()
        {
            // imamo neke validacije po pitanju iznosa drafta tj. profitapp-formule
            if (profitAppRequestType == ProfitAppRequestType.Payment)
            {
                if (baseamountcheck <= 0)
                {
                    if (payment_amount <= 0)
                    {
                        Logger.Log.InfoFormat("ProfitAppCommandCancel/ProfitAppCancel ----> " +
                            "ValidateError (info) = poziv servisu nije neophodan");
                        return new ProfitAppCancelResponceError(new Errors("poziv servisu nije neophodan"), ProfitAppStatusType.Unregistered);
                    }
                }
            }
            else if (baseamountcheck <= 0)
            {
                Logger.Log.InfoFormat("ProfitAppCommandCancel/ProfitAppCancel ----> " +
                    "ValidateError (info) = Iznos osnovice za obračun cashback je nula");
                return new ProfitAppCancelResponceError(new Errors("Iznos osnovice za obračun cashback je nula"), ProfitAppStatusType.Unregistered);
            }
            return null;
        }

        internal ProfitAppCancelResponceError Request()
        {
            return ProfitAppCancel();
        }

        /// <summary>
        /// Poziv apija za otkazivanje.
        /// </summary>
        private ProfitAppCancelResponceError ProfitAppCancel()
        {
            IProfitAppApi api = new ProfitAppApi(profitAppConfiguration);
            // A stored validation result is returned before the request id or token is looked at,
            // so a skipped call neither fetches nor writes a token.
            if (validationError != null)
                return validationError;
            // An empty request id, whether it came from the caller or from backs, ends with a
            // generic Error before any token work.
            if (string.IsNullOrEmpty(parameter.RequestId))
            {
                Logger.Log.InfoFormat("Parametar RequestId nije popunjen. Generička greška (ProfitAppCommandCancel/ProfitAppCancel)");
                return new ProfitAppCancelResponceError(new Errors(
                    "Parametar RequestId nije popunjen. Generička greška"), ProfitAppStatusType.Error);
            }

            Logger.Log.InfoFormat("ProfitAppCollectCommand/ProfitAppCancel parameters => " +
                "Transaction_id:{0},RequestId:{1},Payment_Amount:{2},Currency:{3},CashbackBase:{4},Payment_amount:{5}",
                parameter.Transaction_id, parameter.RequestId, parameter.Payment_Amount, parameter.Currency,
                parameter.CashbackBase, payment_amount);

            // The generator receives the stored token and validity and returns the token to use;
            // an empty buffer means none was obtained.
            ITokenWeb tokenWeb = new TokenWebGenerator().Create(profitAppConfiguration, new TokenWeb()
            {
                TokenBuffer = tokenDb,
                TokenDateValid = tokenValidDb
            });
            // Both stored token values are reset so the next read starts from reset values, and
            // the cancel is reported as Error without calling the service.
            if (string.IsNullOrEmpty(tokenWeb.TokenBuffer))
            {
                tokenWebDB.ResetStringToken();
                tokenWebDB.ResetDateTimeTokenValid();
                Logger.Log.InfoFormat(
                    "ProfitAppCommand/ProfitAppPayment ==> request_id: {0}, ErrorService: {1}",
                    parameter.RequestId, "NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA");
                return new ProfitAppCancelResponceError(new Errors(
                    "NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA"), ProfitAppStatusType.Error);
            }
            // The token is written back before the call, so it stays stored even when the cancel
            // itself does not succeed.
            tokenWebDB.SetDateTimeTokenValid(tokenWeb.TokenDateValid);
            tokenWebDB.SetStringToken(tokenWeb.TokenBuffer);

            IProfitAppTransaction appCancel = api.Cancel(parameter, tokenWeb, cashBackGroups);

            // Status mapping: Success wraps the transaction with the sent parameter, and
            // ErrorService prefers the ErrorService text over Error. Timeout and Declined pass
            // Error through, Error is translated by ProfitAppErrorMessageManager, and any other
            // status becomes a generic Error.
            if (appCancel.ProfitAppStatus == ProfitAppStatusType.Success)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCancel/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}",
                    appCancel.ProfitAppStatus, parameter.RequestId);

                return new ProfitAppCancelResponceError(appCancel, parameter);
            }

            if (appCancel.ProfitAppStatus == ProfitAppStatusType.ErrorService)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCancel/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}, error: {2}",
                    appCancel.ProfitAppStatus, parameter.RequestId, appCancel.ErrorService);

                return new ProfitAppCancelResponceError(new Errors(appCancel.ErrorService ?? appCancel.Error),appCancel.ProfitAppStatus);
            }

            if ((appCancel.ProfitAppStatus == ProfitAppStatusType.Timeout) ||
                (appCancel.ProfitAppStatus == ProfitAppStatusType.Declined))
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCancel/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                    appCancel.ProfitAppStatus, parameter.RequestId, appCancel.ErrorService);
                return new ProfitAppCancelResponceError(new Errors(appCancel.Error),appCancel.ProfitAppStatus);
            }

            if (appCancel.ProfitAppStatus == ProfitAppStatusType.Error)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCancel/ProfitAppCancel ==> StatusProfitAppStatus: {0}, request_id: {1}, error: {2}",
                    appCancel.ProfitAppStatus, parameter.RequestId, appCancel.ErrorService);

                #region 1 korak - validacija grešaka u SpecificityOfBusinessLogic-u na osnovu prosleđene greške (appCancel.Error)

                // If the Error text contains the marker that ProfitAppErrorResponseValidator looks
                // for, only the stored validity date is reset; the token string stays stored.
                if (errorResponseValidator.DoSomething(appCancel.Error))
                {
                    tokenWebDB.ResetDateTimeTokenValid(); // Resetuj DateTimeTokenValid svakako
                }

                #endregion

                return new ProfitAppCancelResponceError(
                    new Errors(ProfitAppErrorMessageManager.GetMessage(appCancel)),
                    appCancel.ProfitAppStatus);
            }

            // Fallback for any status not handled above; the log line reports Error rather than
            // the actual status.
            Logger.Log.InfoFormat(
                "ProfitAppCommandCancel/ProfitAppCancel ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                ProfitAppStatusType.Error, parameter.RequestId, "## GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA ##");
            return new ProfitAppCancelResponceError(new Errors(
                "GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA"), ProfitAppStatusType.Error);
        }

    }
}
