/*
 * Carries out one ProfitApp payment request for a receipt. It validates the amount, obtains or
 * renews the web token, calls the service and, on success, builds a Payment with EFT data and
 * tags. The constructor gathers everything up front from host and draft: the cached token and its
 * validity, the receipt link, the sector's payment method and the draft total. ProfitAppRequest is
 * the entry point. The parameter, group and Payment fields it fills are read through the Get
 * properties, which stay null until the matching step has run.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.SCO;

namespace Albeno.Pos.ProfitApp
{
    using ProfitApp = ProfitAppAPIv2;

    internal class ProfitAppCommand
    {
        private string qrCode;
        private decimal amount;
        private WaitProgress wait;
        private Host host;
        /// <summary>
        /// Cached token and validity, read when the command is built; ProfitAppPayment hands them
        /// to the token generator and writes back what it returns.
        /// </summary>
        private string tokenDb;
        private DateTime tokenValidDb;
        private ITokenWebDb tokenWebDB;
        private IWposDocument2ReceiptLink documentLink;
        private PaymentMethod paymentMethod;
        private Payment profitApp;
        private IPaymentValidator paymentValidator;
        private readonly decimal totalAmount;
        private readonly bool registeredLoyalty;
        private DraftToProfitAppHelper draftToHelper;
        /// <summary>
        /// Marker used both as the EFT custom info and as the value of tag 3486.
        /// </summary>
        private readonly string xPROFITAPP_FLAG = "ProfitApp";
        private readonly string LEX_KOD = "KOD";
        /// <summary>
        /// PaidHeader allows printed amounts up to this plus three characters, i.e. 13.
        /// </summary>
        private readonly int amountMaximalLength = 10;
        private ProfitApp.ProfitAppPaymentParameter parameter;
        private ProfitApp.ProfitAppPaymentGroupsParameter paymentGroups;
        private List<ProfitApp.ProfitAppCashBackGroups> cashBackGroups;
        private string request_id;
        private ProfitApp.IProfitAppConfiguration profitAppConfiguration;
        private readonly ICommandErrorResponseValidator errorResponseValidator;


        internal ProfitAppCommand(Host host, string qrCode, decimal amount, WaitProgress wait, IPaymentValidator paymentValidator,
            Draft draft, bool registeredLoyalty)
        {
            this.qrCode = qrCode;
            this.amount = amount;
            this.wait = wait;
            this.host = host;
            this.tokenWebDB = new TokenWebDbProfitApp(this.host);
            tokenValidDb = this.tokenWebDB.GetDateTimeTokenValid();
            tokenDb = this.tokenWebDB.GetStringToken();
            // Link from sector, POS number and the point's current receipt counter; it becomes the
            // receipt number sent to the service and the document link in the EFT data.
            this.documentLink = new WposDocument2ReceiptLink(host.User.Point.Sector.Id.ToString(), host.PosNumber.ToString(),
                                                host.User.Point.Receipt.ToString(), host.User.Ptr, "{1}-{2}", new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode));

            this.paymentMethod = host.User.Point.Sector.ProfitApp;
            this.paymentValidator = paymentValidator;
            this.totalAmount = draft.Items.Total;
            this.registeredLoyalty = registeredLoyalty;
            // The helper supplies the receipt total, the cash-back base and the cash-back groups.
            this.draftToHelper = new DraftToProfitAppHelper(draft);
            this.profitAppConfiguration = HostConfigurationConverter.ProfitAppConfiguration(this.host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp));
            this.errorResponseValidator = new ProfitAppErrorResponseValidator();
        }


        internal ProfitAppPaymentResponceError ProfitAppRequest(string request_id)
        {
            // Stored so that ProfitAppPayment puts it into the request parameters.
            this.request_id = request_id;

            // A missing code or failed validation returns Error before the progress window is
            // started.
            if (string.IsNullOrEmpty(this.qrCode))
            {
                return new ProfitAppPaymentResponceError(new Errors("Niste uneli identifikacioni kod."), ProfitApp.ProfitAppStatusType.Error);
            }

            Errors error = ValidatePayment();

            if (error != null)
            {
                return new ProfitAppPaymentResponceError(error, ProfitApp.ProfitAppStatusType.Error);
            }

            wait.StartUp();

            ProfitAppPaymentResponceError result = ProfitAppPayment();

            // A missing response counts as failure, and a null error gets the generic message. The
            // code is cleared, so a later call on this same command stops at the empty-code check.
            if (result.Error != null || result.Responce == null)
            {
                wait.SpeedUp();
                wait.Hide();
                wait.Close();
                this.qrCode = string.Empty;
                return new ProfitAppPaymentResponceError(result.Error ?? new Errors("NEOČEKIVANA GENERIČKA GREŠKA!!!"), result.StatusType);
            }

            // On success the scanned code goes into the card field, the service transaction id
            // becomes the aid, and the returned cashback is converted to decimal.
            string card = this.qrCode;
            string emvCode = "APPLICATION";
            string documentLink = this.documentLink.GetLink;
            string aid = result.Responce.transaction_id;
            string customInfo = this.xPROFITAPP_FLAG;
            decimal cashBack = Albeno.Pos.SCO.Converter.Convert2Decimal(result.Responce.cashback);
            EftTransactionDataReceived data = new EftTransactionDataReceived(EftTransactionType.ProfitAppCashBack,
                                                this.amount, this.paymentMethod.Fiscal, emvCode, card,
                                                true, documentLink, aid, 0, customInfo, string.Empty, cashBack, null);

            // Uses the sector's ProfitApp method id and fiscal flag with the requested amount.
            this.profitApp = new Payment(this.paymentMethod.Id, this.amount, this.paymentMethod.Fiscal, data);

            // The name is the mode heading followed by the code, e.g. heading plus "  [KOD:
            // 123456]".
            this.profitApp.Name = this.GetProfitAppPaymentInfo()
                + string.Format("  [{0}: {1}]", this.LEX_KOD, card);

            // Two tags are declared and then filled by number: 827 receives the transaction id and
            // 3486 the ProfitApp marker.
            PaymentMethod.TagCollection tags = new PaymentMethod.TagCollection()
            {
                new PaymentMethod.Tag(827, null, null), //Transkacija
                new PaymentMethod.Tag(3486, null, null)
            };

            Payment.TagCollection tagsa = new Payment.TagCollection(tags);

            foreach (Payment.Tag tag in tagsa)
            {
                switch (tag.Ptr.Ptr)
                {
                    case 827:
                        tag.Buffer = aid;
                        break;

                    case 3486:
                        tag.Buffer = this.xPROFITAPP_FLAG;
                        break;
                }
            }

            this.profitApp.Tags = tagsa;

            // The progress window is closed only on the success path here; the failure branch
            // above closes it itself.
            wait.SpeedUp();
            wait.Hide();
            wait.Close();

            return result;
        }

        /// <summary>
        /// Builds the request parameters and cash-back groups, secures a token, calls the service
        /// and maps its status to a ProfitAppPaymentResponceError, logging each outcome with the
        /// request id.
        /// </summary>
        private ProfitAppPaymentResponceError ProfitAppPayment()
        {
            ProfitApp.IProfitAppApi profitAppApi = 
                new ProfitApp.ProfitAppApi(profitAppConfiguration);
            
            var qrCodeBuffer = this.qrCode;
            var currency = this.host.User.Point.Sector.Unit.CurrencyDisplayShortName;
            // Amounts are formatted with two fixed decimals, so 1234.5 is sent as 1234.50.
            var amountFormatted = this.amount.ToString("0.00", Albeno.Pos.Formats.Digits.Neutral);
            var receiptNumber = this.documentLink.GetLink;
            // ReceiptAmount is the draft total over all items, while BaseAmount is the amount
            // being paid.
            var receiptamount = this.draftToHelper.GetTotals(TradeItemTotals.All, string.Empty)
                                                  .ToString("0.00", Albeno.Pos.Formats.Digits.Neutral);
            var cashierCode = this.host.User.Id.ToString();

            this.parameter = new ProfitApp.ProfitAppPaymentParameter()
            {
                RequestId = this.request_id,
                Code = qrCodeBuffer,
                ReceiptNumber = receiptNumber,
                BaseAmount = amountFormatted,
                ReceiptAmount = receiptamount,
                Currency = currency,
                CashierCode = cashierCode,
                TerminalId = this.host.PosNumber.ToString(),
                TerminalName = this.host.User.Point.Name
            };

            this.paymentGroups = new ProfitApp.ProfitAppPaymentGroupsParameter();

            // The CashBackTotal of the draft is the cash-back base; it is also passed into the
            // Completed response.
            decimal cashBackBase = this.draftToHelper.GetTotals(TradeItemTotals.CashBackTotal, string.Empty);
            
            this.paymentGroups.base_amount = cashBackBase.ToString("0.00", Albeno.Pos.Formats.Digits.Neutral);
            this.paymentGroups.cashback_groups = this.draftToHelper.GetCashBackGroups();
            this.cashBackGroups = this.draftToHelper.GetCashBackGroups();

            // Create receives the cached token and validity; its result decides whether the
            // service is called.
            ProfitApp.ITokenWeb tokenWeb = 
                new ProfitApp.TokenWebGenerator().Create(this.profitAppConfiguration,
                                                                               new ProfitApp.TokenWeb()
                                                                               {
                                                                                   TokenBuffer = this.tokenDb,
                                                                                   TokenDateValid = this.tokenValidDb
                                                                               });
            
            // Without a token the cached values are cleared and the service is not called. The
            // parameters above are already set at this point.
            if (string.IsNullOrEmpty(tokenWeb.TokenBuffer))
            {
                tokenWebDB.ResetStringToken();
                tokenWebDB.ResetDateTimeTokenValid();

                Logger.Log.InfoFormat("ProfitAppCommand/ProfitAppPayment ==> request_id: {0}, ErrorService: {1}", this.request_id, ("NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA"));
                return new ProfitAppPaymentResponceError(new Errors("NE POSTOJI GENERISAN TOKEN. FUNKCIJA NIJE DOSTUPNA"), ProfitApp.ProfitAppStatusType.Error);
            }
            
            // A usable token is written back so the next command starts from it.
            tokenWebDB.SetDateTimeTokenValid(tokenWeb.TokenDateValid);
            tokenWebDB.SetStringToken(tokenWeb.TokenBuffer);

            ProfitApp.IProfitAppTransaction appPayment = profitAppApi.ExecutePayment(this.parameter, tokenWeb, this.paymentGroups);

            // Completed returns the transaction with the parameters and cash-back base; every
            // other status becomes an error response.
            if (appPayment.ProfitAppStatus == ProfitApp.ProfitAppStatusType.Completed)
            {
                Logger.Log.InfoFormat("ProfitAppCommand/ProfitAppPayment ==> StatusProfitAppStatus: {0}, request_id: {1}", appPayment.ProfitAppStatus, this.request_id);

                return new ProfitAppPaymentResponceError(appPayment, this.parameter, cashBackBase);
            }
            if (appPayment.ProfitAppStatus == ProfitApp.ProfitAppStatusType.Insufficient)
            {
                Logger.Log.InfoFormat("ProfitAppCommand/ProfitAppPayment ==> StatusProfitAppStatus: {0}, request_id: {1}, error: {2}",
                                                appPayment.ProfitAppStatus, this.request_id, appPayment.ErrorService);
                // Prefers the service's own error text and falls back to the general error.
                return new ProfitAppPaymentResponceError(new Errors(appPayment.ErrorService ?? appPayment.Error ), appPayment.ProfitAppStatus);
            }
            if (appPayment.ProfitAppStatus == ProfitApp.ProfitAppStatusType.Error)
            {
                Logger.Log.InfoFormat("ProfitAppCommand/ProfitAppPayment ==> StatusProfitAppStatus: {0}, request_id: {1}, error: {2}",
                                                appPayment.ProfitAppStatus, this.request_id, appPayment.ErrorService);
                // When the validator flags the error, only the stored validity date is cleared;
                // the token string stays.
                if (this.errorResponseValidator.DoSomething(appPayment.Error))
                {
                    tokenWebDB.ResetDateTimeTokenValid();
                }
                return new ProfitAppPaymentResponceError(new Errors(ProfitAppErrorMessageManager.GetMessage(appPayment)), appPayment.ProfitAppStatus);
                
            }
            if (appPayment.ProfitAppStatus == ProfitApp.ProfitAppStatusType.NoConnection || appPayment.ProfitAppStatus == ProfitApp.ProfitAppStatusType.Timeout)
            {
                Logger.Log.InfoFormat("ProfitAppCommand/ProfitAppPayment ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                                                appPayment.ProfitAppStatus, this.request_id, appPayment.ErrorService);
                return new ProfitAppPaymentResponceError(new Errors(appPayment.Error), appPayment.ProfitAppStatus);
            }
            // Any status not handled above ends as a generic Error.
            Logger.Log.InfoFormat("ProfitAppCommand/ProfitAppPayment ==> appPayment.ProfitAppStatus: {0}, request_id: {1}, ErrorService: {2}",
                                            ProfitApp.ProfitAppStatusType.Error, this.request_id, ("## GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA ##"));

            return new ProfitAppPaymentResponceError(new Errors("GREŠKA PRILIKOM POZIVA SERVISA, OPERACIJA NIJE IZVRŠENA"), ProfitApp.ProfitAppStatusType.Error);
        }


        /// <summary>
        /// Checks run in order and the first failure wins: loyalty requirement, zero amount,
        /// printable length, the method's Start–Stop range, then the cash-back limit.
        /// </summary>
        private Errors ValidatePayment()
        {
            if (this.host.User.Point.Sector.ProfitApp.LoyaltyConditioned && !this.registeredLoyalty)
            {
                return new Errors(Albeno.Pos.UI.Strings.List[518] + Environment.NewLine + Albeno.Pos.UI.Strings.List[517]);
            }
            
            if (this.amount == 0)
            {
                return new Errors("Niste uneli iznos za ProfitApp plaćanje");
            }

            if (!this.PaidHeader(this.amount))
            {
                return new Errors(Albeno.Pos.UI.Strings.List[331]);
            }

            if (this.amount < this.paymentMethod.Start || this.amount > this.paymentMethod.Stop)
            {
                return new Errors(Albeno.Pos.UI.Strings.List[72] + Environment.NewLine + Albeno.Pos.UI.Strings.List[94]);
            }

            // An amount below the draft total skips the cash-back check; with a total of 100, an
            // amount of 80 returns here, while 100 or more goes on to ValidateCashback.
            if (this.amount - this.totalAmount < 0)
            {
                return null;
            }

            if (!this.paymentValidator.ValidateCashback(this.paymentMethod, this.amount))
            {
                return new Errors(Albeno.Pos.UI.Strings.List[72] + Environment.NewLine + Albeno.Pos.UI.Strings.List[95]);
            }

            return null;
        }

        /// <summary>
        /// Returns false when the filtered amount prints longer than 13 characters or filtering
        /// throws; 1234567890.12 (13 characters) passes, and 12345678901.12 (14) fails.
        /// </summary>
        private bool PaidHeader(decimal amount)
        {
            try
            {
                string s = Albeno.Pos.Devices.Fiscals.PaidFilter(amount).ToString(Albeno.Pos.Formats.Digits.Neutral);

                if (s.Length > (amountMaximalLength + 3))
                {
                    return false;
                }
            }
            catch { return false; }

            return true;
        }

        private string GetProfitAppPaymentInfo()
        {
            // The heading depends only on whether the payment method id is 651.
            return this.paymentMethod.Id == 651 ? "=== PROFITAPP /PLAĆANJE BODOVIMA/ ===" : " === PROFITAPP /UPIS BODOVA/ === ";
        }


        /// <summary>
        /// Null until ProfitAppRequest succeeds.
        /// </summary>
        public Payment GetProfitApp
        {
            get
            {
                return this.profitApp;
            }
        }

        /// <summary>
        /// Set by ProfitAppPayment before the token check, so it is filled even when the call fails
        /// later; it is null if validation stopped the request.
        /// </summary>
        public ProfitApp.ProfitAppPaymentParameter GetProfitAppPaymentParameter
        {
            get
            {
                return this.parameter;
            }
        }

        public ProfitApp.ProfitAppPaymentGroupsParameter GetProfitAppPaymentGroupsParameter
        {
            get
            {
                return this.paymentGroups;
            }
        }

        /// <summary>
        /// Obtained by a separate GetCashBackGroups call from the list placed in the payment
        /// groups.
        /// </summary>
        public List<ProfitApp.ProfitAppCashBackGroups> GetProfitAppCashBackGroupsList
        {
            get
            {
                return this.cashBackGroups;
            }
        }
    }
}
