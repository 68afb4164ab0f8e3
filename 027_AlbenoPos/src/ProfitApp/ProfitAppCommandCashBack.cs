/*
 * Runs a cash-back request for the current draft through the ProfitAppAPIv2 client, using a code
 * entered at the till. The constructor captures the draft helper, the stored token, a receipt link
 * built from host and user data, and the host configuration. Request checks the code and runs
 * ProfitAppCashBack between starting and closing the WaitProgress dialog. ProfitAppCashBack
 * computes the amounts, builds the payment parameter and cash-back groups, and passes the token
 * through TokenWebGenerator and back to storage. It then calls ExecuteCashBack and maps the status
 * to a ProfitAppPaymentResponceError. The sent parameter and groups stay readable through
 * properties after the call.
 */
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Forms;
using ProfitAppAPIv2;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// 2022-01-03
    /// 
    /// Refundacija
    /// 
    /// 20.3.5.1.ProfitApp
    /// </summary>
    internal class ProfitAppCommandCashBack
    {
        private string qrCode;
        /// <summary>
        /// Progress dialog driven by Request: it is started before ProfitAppCashBack, then sped up,
        /// hidden and closed in that order once ProfitAppCashBack returns.
        /// </summary>
        private WaitProgress wait;
        private Hosts.Host host;
        private string tokenDb;
        private DateTime tokenValidDb;
        private ITokenWebDb tokenWebDB;
        private IWposDocument2ReceiptLink documentLink;
        private Payment profitApp;
        private DraftToProfitAppHelper draftToHelper;
        /// <summary>
        /// Null until ProfitAppCashBack gets past the zero-base check; after that,
        /// GetProfitAppPaymentParameter exposes what was sent.
        /// </summary>
        private ProfitAppPaymentParameter parameter;
        /// <summary>
        /// Filled at the same point as parameter, from the draft's cash-back groups, and exposed by
        /// GetProfitAppCashBackGroupsList.
        /// </summary>
        private List<ProfitAppCashBackGroups> cashBackGroups;
        private string request_Id;
        private IProfitAppConfiguration profitAppConfiguration;
        // 2022-03-09
        private readonly ICommandErrorResponseValidator errorResponseValidator;

        private readonly string xPROFITAPP_FLAG = "ProfitApp";
        private readonly string LEX_KOD = "KOD";

        internal ProfitAppCommandCashBack(Hosts.Host host, string qrCode, Draft draft, WaitProgress wait)
        {
            this.qrCode = qrCode;
            draftToHelper = new DraftToProfitAppHelper(draft);
            this.wait = wait;
            this.host = host;
            tokenWebDB = new TokenWebDbProfitApp(host);
            tokenValidDb = tokenWebDB.GetDateTimeTokenValid();
            tokenDb = tokenWebDB.GetStringToken();
            // The receipt link built here supplies ReceiptNumber through GetLink when the request
            // is assembled.
            documentLink = new WposDocument2ReceiptLink
            (
                host.User.Point.Sector.Id.ToString(),
                host.PosNumber.ToString(),
                host.User.Point.Receipt.ToString(),
                host.User.Ptr, "{1}-{2}",
                new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(
                    host.GetCompany.PUBusinessUnitCode,
                    host.User.Point.PUTcrCode)
            );
            profitAppConfiguration = HostConfigurationConverter.ProfitAppConfiguration(
                host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp));
            // 2022-03-09 Ukidanje bagova
            this.errorResponseValidator = new ProfitAppErrorResponseValidator();
        }

        /// <summary>
        /// request_Id is stored before the code check so that the service call can use it. A null
        /// or empty code returns Error before the wait dialog is started, so the dialog is never
        /// shown in that case.
        /// </summary>
        internal ProfitAppPaymentResponceError Request(string request_Id)
        {
            this.request_Id = request_Id;
            if (string.IsNullOrEmpty(qrCode))
            {
                return new ProfitAppPaymentResponceError(new Errors("Niste uneli kod."),
                    ProfitAppStatusType.Error);
            }
            wait.StartUp();
            ProfitAppPaymentResponceError Error = ProfitAppCashBack();
            wait.SpeedUp();
            wait.Hide();
            wait.Close();
            return Error;
        }

        /// <summary>
        /// Poziv apija za cashback.
        /// 
        /// 20.3.5.1.ProfitApp
        /// </summary>
        private ProfitAppPaymentResponceError ProfitAppCashBack()
        {
            IProfitAppApi api = new ProfitAppApi(profitAppConfiguration);
            // CashBackTotal is the cash-back base; zero or below returns Error before parameter,
            // groups or token are touched. The getters then still hold earlier values, or null on
            // a fresh command.
            decimal totalsDrafts = draftToHelper.GetTotals(TradeItemTotals.CashBackTotal, string.Empty);
            if (totalsDrafts <= 0)
            {
                return new ProfitAppPaymentResponceError(new Errors("Iznos osnovice za obračun cashback je nula"),
                    ProfitAppStatusType.Error);
            }

            string Code = qrCode;
            string Currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName;
            // ReceiptAmount uses the All total while BaseAmount uses CashBackTotal. For example, a
            // draft totalling 1000 with a CashBackTotal of 600 sends ReceiptAmount 1000.00 and
            // BaseAmount 600.00, with separators set by Digits.Neutral.
            string Receipt_Amount = draftToHelper.GetTotals(TradeItemTotals.All, string.Empty).ToString("0.00", Digits.Neutral);
            string BaseAmount = totalsDrafts.ToString("0.00", Digits.Neutral);
            string ReceiptNumber = documentLink.GetLink;
            string cashierCode = host.User.Id;
            // TerminalId is the POS number and TerminalName is the point name, both taken from the
            // host.
            parameter = new ProfitAppPaymentParameter
            {
                RequestId = request_Id,
                Code = Code,
                BaseAmount = BaseAmount,
                Currency = Currency,
                ReceiptNumber = ReceiptNumber,
                ReceiptAmount = Receipt_Amount,
                CashierCode = cashierCode,
                TerminalId = host.PosNumber.ToString(),
                TerminalName = host.User.Point.Name
            };
            cashBackGroups = draftToHelper.GetCashBackGroups();
            Logger.Log.InfoFormat(
                "ProfitAppCollectCommand/ProfitAppPayment parameters => " +
                "BaseAmount:{0},Code:{1},Currency:{2},PaymentType:{3},ReceiptNumber:{4}",
                parameter.BaseAmount, parameter.Code, parameter.Currency, ProfitAppRequestType.CashBack, parameter.ReceiptNumber);

            // The token and validity read at construction go through TokenWebGenerator, which
            // returns the token to use.
            ITokenWeb tokenWeb = new TokenWebGenerator().Create(profitAppConfiguration, new TokenWeb()
            {
                TokenBuffer = tokenDb,
                TokenDateValid = tokenValidDb
            });

            // No token: both stored values are reset and Error is returned without calling
            // ExecuteCashBack.
            if (string.IsNullOrEmpty(tokenWeb.TokenBuffer))
            {
                tokenWebDB.ResetStringToken();
                tokenWebDB.ResetDateTimeTokenValid();
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCashBack/ProfitAppCashBack ==> request_id: {0}, ErrorService: {1}",
                    request_Id, "NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA");
                return new ProfitAppPaymentResponceError(new Errors(
                    "NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA"), ProfitAppStatusType.Error);
            }
            // The token is written back before the call so it stays stored whatever
            // ExecuteCashBack returns.
            tokenWebDB.SetDateTimeTokenValid(tokenWeb.TokenDateValid);
            tokenWebDB.SetStringToken(tokenWeb.TokenBuffer);

            IProfitAppTransaction appPayment = api.ExecuteCashBack(parameter, tokenWeb, cashBackGroups);

            // Success returns the transaction with the sent parameter. The branches below map
            // ErrorService, Error, Timeout and Declined as the cancel commands do, and any other
            // status becomes a generic Error.
            if(appPayment.ProfitAppStatus == ProfitAppStatusType.Success)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCashBack/ProfitAppCashBack ==> appPayment.ProfitAppStatus: {0}, request_id: {1}",
                    appPayment.ProfitAppStatus, request_Id);

                return new ProfitAppPaymentResponceError(appPayment, parameter, 0);
            }

            if (appPayment.ProfitAppStatus == ProfitAppStatusType.ErrorService)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCashBack/ProfitAppCashBack ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                    appPayment.ProfitAppStatus, request_Id, appPayment.ErrorService);
                return new ProfitAppPaymentResponceError(new Errors(appPayment.ErrorService ?? appPayment.Error), appPayment.ProfitAppStatus);
            }

            if(appPayment.ProfitAppStatus == ProfitAppStatusType.Error)
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCashBack/ProfitAppCashBack ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                    appPayment.ProfitAppStatus, request_Id, appPayment.ErrorService);

                #region 1 korak - validacija grešaka u SpecificityOfBusinessLogic-u na osnovu prosleđene greške (appPayment.Error)
                // A match from ProfitAppErrorResponseValidator resets only the validity date; the
                // token string remains stored.
                if (errorResponseValidator.DoSomething(appPayment.Error))
                    tokenWebDB.ResetDateTimeTokenValid(); // Resetuj DateTimeTokenValid svakako
                #endregion

                return new ProfitAppPaymentResponceError(new Errors(ProfitAppErrorMessageManager.GetMessage(appPayment)),
                    appPayment.ProfitAppStatus);
            }

            if ((appPayment.ProfitAppStatus == ProfitAppStatusType.Timeout) ||
                (appPayment.ProfitAppStatus == ProfitAppStatusType.Declined))
            {
                Logger.Log.InfoFormat(
                    "ProfitAppCommandCashBack/ProfitAppCashBack ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                    appPayment.ProfitAppStatus, request_Id, appPayment.ErrorService);
                return new ProfitAppPaymentResponceError(new Errors(appPayment.Error), appPayment.ProfitAppStatus);
            }

            // Fallback for statuses not handled above; the log names Error rather than the real
            // status.
            Logger.Log.InfoFormat(
                "ProfitAppCommandCashBack/ProfitAppCashBack ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                ProfitAppStatusType.Error, request_Id, "## GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA ##");
            return new ProfitAppPaymentResponceError(new Errors(
                "GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA"), ProfitAppStatusType.Error);
        }

        public Payment GetProfitApp
        {
            get
            {
                return profitApp;
            }
        }

        /// <summary>
        /// Meant to be read after Request; it is null when the call stopped at the code check or
        /// the zero-base check before any earlier call set it.
        /// </summary>
        public ProfitAppPaymentParameter GetProfitAppPaymentParameter
        {
            get
            {
                return parameter;
            }
        }

        public List<ProfitAppCashBackGroups> GetProfitAppCashBackGroupsList
        {
            get
            {
                return cashBackGroups;
            }
        }

    }
}
