/*
 * Connects the point of sale to a remote loyalty service for one card type. It prompts for and
 * checks a card code, fetches the account, posts the finished receipt as a loyalty transaction,
 * pays with points and cancels such payments, reverses transactions, and builds a PDF virtual
 * receipt that it archives through the service. Identify or IdentifyReceiptRecover first stores
 * the card number, QR data and transaction code that the later calls reuse. SetTransaction builds
 * the item list with one of two builders, chosen by a configuration flag, and stores the reply,
 * which VirtualReceipt reads together with the account reply to decide whether to build a PDF.
 * Each remote call turns the HTTP status into a message kept in messageGUI, which
 * DisplayInfoMessage shows.
 */
namespace Albeno.Pos
{
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.LoyaltyWeb;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Graphics;
    using Albeno.Pos.UI.Controls;
    using VR_API.CLASS_OBJECT;
    using VR_API.ENUM;
    using IxdaTia;
    using Point = System.Drawing.Point;

    /// <summary>
    /// Keeps the current card's state between calls: its number, QR data, transaction code and the
    /// last account and set-transaction replies. Identify must therefore succeed before
    /// SetTransaction, Payment or VirtualReceipt can use the card, and
    /// DeactivateLoyaltyCardResponse drops that state again.
    /// </summary>
    internal class LoyaltySuperCardValidator : ILoyaltyCardValidator
    {
        /// <summary>
        /// Form that owns the input dialog and the alerts, whose input buffer is redirected during
        /// Identify, and whose screen is used to place the progress windows.
        /// </summary>
        private readonly Albeno.Pos.UI.Forms.Master owner;
        /// <summary>
        /// Supplies the sector, POS number, receipt counter, static settings and connection string,
        /// and also the payment method mapping and the receipt product lines used when items are
        /// built.
        /// </summary>
        private readonly Albeno.Pos.Hosts.Host host;
        /// <summary>
        /// Last message for the user; empty means there is nothing to show, and DisplayInfoMessage
        /// then does nothing. Identify, SetTransaction, ReverseTransaction, GetCardInfo and
        /// IdentifyReceiptRecover reset it before they fill it.
        /// </summary>
        private string messageGUI = string.Empty;
        /// <summary>
        /// Set by Identify only after parsing and regex checks pass, or by IdentifyReceiptRecover
        /// without spaces; null or empty makes SetTransaction send nothing unless an external
        /// number is passed.
        /// </summary>
        private string cardNumber;
        /// <summary>
        /// Created anew by each identification and sent with the account request; SetTransaction
        /// builds its own code instead of reusing this one.
        /// </summary>
        private string transactionCode = string.Empty;
        /// <summary>
        /// Holds the API credentials, timeout, currency, unit and product codes and the test flag
        /// that every service call reads.
        /// </summary>
        private Albeno.Pos.LoyaltyWeb.ILoyaltyCardConfiguration configuration;
        /// <summary>
        /// Last account reply; null before GetCardInfo runs and after a reset. DoGenerateVReceipt
        /// reads its virtual-receipt helper first.
        /// </summary>
        private Albeno.Pos.LoyaltyWeb.ILoyaltyCardInfoResponse cardInfoResponce;
        /// <summary>
        /// Last set-transaction reply; VirtualReceipt reads its helper for points, document id and
        /// offline status codes.
        /// </summary>
        private Albeno.Pos.LoyaltyWeb.LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
        private System.Drawing.Point infoLabelLocation;
        private Size infoLabelSize;
        /// <summary>
        /// Starts as LogOnPosNone and is replaced in the constructor by the factory's logger; scan
        /// and virtual-receipt steps are logged through it.
        /// </summary>
        private ILogOnPos logOnPos = new LogOnPosNone();

        /// <summary>
        /// PDF generator for virtual receipts; it is configured and initialized again for each
        /// receipt in VirtualReceipt.
        /// </summary>
        private Albeno.Pos.LoyaltyWeb.IVReceiptExecutor PDF_V1;

        /// <summary>
        /// Stays at its default unless the point's static setting equals 1, which sets Send;
        /// TransactionItemProductInput sends no product lines while the value is Empty.
        /// </summary>
        private SendReceiptItemsViaService sendItemsViaService;

        /// <summary>
        /// Optional display for the card tag; OnDisplayLabel does nothing when it is null.
        /// </summary>
        private IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty;
        /// <summary>
        /// Read once in the constructor; true selects ItemsSetTransactionV2 and false selects
        /// ItemsSetTransaction when SetTransaction builds its items.
        /// </summary>
        bool loyaltyCardActivateNewModel = false;
        /// <summary>
        /// Fields are assigned before the calls that need them: Initialize reads configuration and
        /// host, and VirtualReceiptInitialization calls PDF_V1, which is set just before it.
        /// </summary>
        public LoyaltySuperCardValidator(Albeno.Pos.UI.Forms.Master owner, Albeno.Pos.Hosts.Host host, Albeno.Pos.LoyaltyWeb.ILoyaltyCardConfiguration configuration, IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty, Albeno.Pos.LoyaltyWeb.IVReceiptExecutor PDF_V1)
        {
            this.owner = owner;
            this.host = host;
            this.configuration = configuration;
            this.shortsCutsDisplayLoyalty = shortsCutsDisplayLoyalty;

            // Sets up the service library, the timeout and the fraud-management path before any
            // card call can run.
            this.Initialize();

            // The factory's logger for this host replaces the no-op one; LoyaltyCardInfo and
            // VirtualReceipt write scan and action entries through it.
            this.logOnPos = new LogOnPosFactory().CreateMLP(host);

            this.PDF_V1 = PDF_V1;

            // Runs the PDF generator once on an empty receipt with a dummy host; it needs PDF_V1,
            // which is assigned above.
            this.VirtualReceiptInitialization();

            // The results of these two calls with a null host are not kept; only the call below,
            // made with the real host, sets the field.
            LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(null);
            LoyaltySuperCardConfiguration.SuperCardReportModel(null);

            // The flag is read once here, so a later change to the setting reaches the item
            // builders only through a new instance, while Identify reads the setting again for its
            // parser.
            this.loyaltyCardActivateNewModel = LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host);

            // A value of 1 in this point's static setting turns on sending the receipt product
            // lines with the set-transaction request.
            if(this.host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.SendToLoyaltyServiceReceiptItemsWithDiscount )==1)
            {
                this.sendItemsViaService = SendReceiptItemsViaService.Send;
            }
        }

        /// <summary>
        /// Passes the library the test flag, the connection string, the unit pointer and language,
        /// the service path and a fixed 60, then applies a positive configured timeout and sets the
        /// fraud-management path.
        /// </summary>
        private void Initialize()
        {
            IxdaTia.TelmeTec.InitializePaths(this.configuration.Istest, host.ConnectionString, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang,
                                                                       this.configuration.LoyaltyServicePath, 60);

            if (this.configuration != null)
            {
                // The configured timeout goes through SetTimeout, which skips zero and negative
                // values.
                this.SetTimeout(this.configuration.TimeOutMillisec);
            }

            // The factory picks the fraud-management initializer for this host and test mode, and
            // its path is set once per instance.
            IFraudManagementInitializator fraudManagementInitializator =  FraudManagementInitializatorFactory.Create(this.host, this.configuration.Istest);
            fraudManagementInitializator.InitializePath();
            
        }

        /// <summary>
        /// Only positive values reach the library, so 0 or a negative timeout leaves the library's
        /// current setting as it is.
        /// </summary>
        private void SetTimeout(int timeOutMillisec)
        {
            if (timeOutMillisec > 0)
            {
                IxdaTia.TelmeTec.SetTimeout(timeOutMillisec);
            }
        }


        /// <summary>
        /// Clears the previous card, shows the input dialog, parses and regex-checks the code, then
        /// asks the service for the account. It returns false on cancel, on a parse or regex
        /// failure and on a failed lookup, with messageGUI holding the reason when one is set; on
        /// success it shows the masked card tag.
        /// </summary>
        public bool Identify()
        {
            // Old replies are dropped first, so a failed identification leaves no stale data for
            // SetTransaction or VirtualReceipt.
            this.cardInfoResponce = null;
            this.cardSetTransactionResponce = null;

            // Each identification gets a new code built from the sector, POS number, current
            // receipt number and the current time; GetCardInfo sends it with the account request.
            this.transactionCode = WebLoyaltySuperCardConfiguratorHelper.GetTransactionCodeSuperCard(this, this.host.User.Point.Sector.Id, this.host.PosNumber, this.host.User.Point.Receipt, DateTime.Now);

            // Number and QR data are cleared before the dialog opens, so a cancelled dialog leaves
            // no card attached and the tag empty.
            this.cardNumber = null;
            this.QR_DATA = null;
            this.messageGUI = string.Empty;


            // The factory chooses the dialog implementation for this host.
            IOnSuperCardInputDialog onSuperCardInputDialog = new OnSuperCardInputDialogfactory().Create(this.host);

            // While the dialog is open, the owner's input buffer points at the dialog; it is set
            // back to the owner right after the dialog closes.
            owner.Buffer = onSuperCardInputDialog.Buffer;

            DialogResult result = onSuperCardInputDialog.OnShowDialog(this.owner);

            owner.Buffer = owner;

            // Hides the tag during identification; only a successful lookup shows it again.
            this.OnDisplayLabel(false);

            // Any result other than OK, such as Cancel, ends identification with no message and no
            // card.
            if (result != DialogResult.OK)
            {
                return false;
            }

 
            // Parses the dialog text; the new-model setting is read again from configuration with
            // the host rather than taken from the cached field.
            IScanInputOnPromptSpecial parser = new RegisterPromptOnSuperCard().CreateSuperCard(onSuperCardInputDialog.DialogResultText, LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host));
            if (Albeno.Pos.Logger.Log.IsInfoEnabled)
            {
                Albeno.Pos.Logger.Log.InfoFormat("Identifying loyalty Super card: {0}", onSuperCardInputDialog.DialogResultText);
            }

            // Any parser result other than Yes rejects the input with a fixed message and a log
            // entry that holds the buffer.
            if (parser.DoPromptLoyaltyRegister() != PromptSpecialRegistration.Yes)
            {
                Albeno.Pos.SCO.OnLogger.OnInfoLog("Card number parse not valid. CARD NUMBER >> " + parser.Buffer);
                this.messageGUI = "SKENIRANI (UNETI) KOD SUPER KARTICE NEISPRAVAN.";
                return false;
            }

            RegexRegisterLoyaltyCheck regexRegisterLoyalty = new RegexRegisterLoyaltyCheck(this.host);

            // A null result means the buffer passed the host's regex rules; otherwise the error's
            // message is logged with the buffer and becomes the user message.
            Errors errorsValidation = regexRegisterLoyalty.Validate(parser.Buffer);

            if (errorsValidation != null)
            {
                Albeno.Pos.SCO.OnLogger.OnInfoLog(errorsValidation.Message + parser.Buffer);
                this.messageGUI = errorsValidation.Message;
                return false;
            }


            // Number and QR data are stored only after both checks pass, since GetCardInfo,
            // Payment and the set-transaction call read these fields.
            this.cardNumber = parser.Buffer;
            this.QR_DATA = parser.QR_DATA;

            // GetCardInfo also returns true for 500, 408 and 503 and for a 200 failure with status
            // -20999, so true here means the sale may go on with the card, not that a balance
            // arrived.
            if (this.GetCardInfo(parser))
            {
                if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                {
                    Albeno.Pos.Logger.Log.DebugFormat("Loyalty Super card: {0} has been identified successfully.", this.cardNumber);
                }


                // The tag is shown only on this path; failures keep it hidden.
                this.OnDisplayLabel(true);
                return true;
            }
            else
            {
                Albeno.Pos.Logger.Log.Debug(string.Format("Loyalty Super card:  {0} identification has failed.", this.cardNumber));

                return false;
            }
        }

        /// <summary>
        /// Sends an empty tag when hiding or when no number is set; otherwise the prefixed text
        /// carries the number as returned by GetMaskedNumber with '*', a count of 4 and
        /// VisibeFromRight.
        /// </summary>
        private void OnDisplayLabel(bool visible)
        {
            if (this.shortsCutsDisplayLoyalty != null)
                this.shortsCutsDisplayLoyalty.DisplayTag(DisplayTagType.Cards, string.IsNullOrEmpty(this.cardNumber) || !visible ? string.Empty : string.Format("VELSAREN:  {0}", Albeno.Pos.SCO.StringExtension.GetMaskedNumber(this.cardNumber, 4, '*', Albeno.Pos.SCO.Converter.GetMaskedNumerType.VisibeFromRight)));
        }

        /// <summary>
        /// Reverses a posted transaction by its code behind a progress window. It returns true on
        /// success and for 500 and 408, and false for no reply, a 200 failure, 401, 503 and any
        /// other status, each failure except no reply leaving a message in messageGUI.
        /// </summary>
        public bool ReverseTransaction(string transactionCode)
        {
            Rectangle screenBounds = Screen.FromControl(owner).Bounds;
            // Offsets of 240 and 120 from the screen's middle give the window's top-left corner;
            // on a 1920x1080 screen that is (960-240, 540-120) = (720, 420).
            Point screenCenter = new Point(screenBounds.Width / 2 - 240, screenBounds.Height / 2 - 120);

            // The configured timeout in seconds is passed as the duration of the progress display;
            // for example 30000 ms gives 30.
            WaitProgress wait = WaitProgress.Show("STORNIRANJE BODOVA SUPER KARTICE U TOKU...MOLIM SAČEKAJTE",
                                                   screenCenter,
                                                    (int)(this.configuration.TimeOutMillisec / 1000),
                                                    0f,
                                                    100,
                                                    new Point(365, 5),
                                                    new Point(132, 5),
                                                    Fonts.Bold8,
                                                    Fonts.Regular8);
            wait.StartUp();

            // LoyaltyCardReverseTransaction catches its own exceptions and returns null, so the
            // wait window below is closed on failure as well.
            Albeno.Pos.LoyaltyWeb.LoyaltyCardReverseTransactionResponse Responce = this.LoyaltyCardReverseTransaction(transactionCode);
            
            // SpeedUp, Hide and Close end the progress display once the reply is in, in that
            // order.
            wait.SpeedUp();
            wait.Hide();
            wait.Close();

            // Cleared only after the call, so the message set before this call stays visible until
            // the reply arrives.
            this.messageGUI = string.Empty;

            // Null means the call threw, which was already shown in a message box, or the
            // converter gave null; only a log entry follows and messageGUI stays empty.
            if (Responce == null)
            {
                if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                {
                    Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card reverse transaction responce /no reply/ Transaction Code: {0}", transactionCode);
                }

                return false;
            }

            if (!Responce.IsOK)
            {
                string errorCodeMsg = string.Empty;

                // A 200 status with a failed result counts as a rejected reversal and returns
                // false.
                if( Responce.HttpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    this.messageGUI = "GREŠKA PRILIKOM STORNIRANJA BODOVA SUPER KARTICE";
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", transactionCode);
                    return false;
                }
                // 401 means the request's credentials were refused; the message is logged with the
                // transaction code.
                if (Responce.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    this.messageGUI = "NEISPRAVNA AUTORIZACIJA ZAHTEVA /greška 401/" + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", transactionCode);
                    return false;
                }

                // A 500 returns true, so the caller carries on; only the message tells the user
                // about the outcome.
                if (Responce.HttpStatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    this.messageGUI = "* INTERNA GREŠKA SERVERA /greška 500/\n" +
                                    "STORNIRANJE BODOVA BIĆE NAKNADNO ODRAĐENO (automatski)" +
                                     errorCodeMsg;

                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", transactionCode);
                    return true;
                }

                // A 408 is handled like the 500 case and also returns true.
                if (Responce.HttpStatusCode == HttpStatusCode.RequestTimeout)
                {
                    this.messageGUI = "* TIMEOUT PREDVIDJEN ZA PRIJAVU KARTICE ISTEKAO /greška 408/\n" +
                                       "STORNIRANJE BODOVA BIĆE NAKNADNO ODRAĐENO (automatski)" +
                                         errorCodeMsg;

                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", transactionCode);
                    return true;

                }
                // Unlike 500 and 408, a 503 returns false.
                if (Responce.HttpStatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    this.messageGUI = "SERVIS ZA STORNIRANJE BODOVA KARTICA NIJE DOSTUPAN /greška 503/" + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", transactionCode);
                    return false;
                }

                // Any other failing status gets the generic message, which is not logged, and
                // false.
                this.messageGUI = "SERVIS ZA STORNIRANJE BODOVA KARTICA NIJE DOSTUPAN" + errorCodeMsg;
                return false;
                

            }


            return true;
        }

        /// <summary>
        /// Calls the library's reverse with the API credentials, the code and two null arguments,
        /// then converts the raw reply; any exception is shown in a message box and yields null.
        /// </summary>
        private LoyaltyCardReverseTransactionResponse LoyaltyCardReverseTransaction(string tbTransactionCode)
        {
            try
            {

                IxdaTia.TelmeTec.ResponseReverseTransaction Responce = IxdaTia.TelmeTec.Reverse_Transaction(this.configuration.ApiUser,
                                                                                                                                                          this.configuration.ApiPassword,
                                                                                                                                                          tbTransactionCode,
                                                                                                                                                          null,
                                                                                                                                                          null);

                LoyaltyCardReverseTransactionResponse callResult = LoyaltyCardReverseTransactionResponseConverter.Convert(Responce);

                return callResult;

            }
            catch (Exception ex)
            {
                // The exception text goes straight to a message box, not through messageGUI.
                MessageBox.Show(ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Shows the last message in an alert with fixed colours and does nothing when there is
        /// none, so callers can call it after every operation.
        /// </summary>
        public void DisplayInfoMessage(IWin32Window owner)
        {
            if (string.IsNullOrEmpty(this.messageGUI))
            {
                return;
            }

            MessageAlert.Show(owner, this.messageGUI, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(255, 255, 100));
        }

        /// <summary>
        /// Passes an empty transaction code, an empty card number and zero extra points, so the
        /// stored card number and a newly built transaction code are used.
        /// </summary>
        public bool SetTransaction(Albeno.Pos.Draft draft, LoyaltyCardRedeemOfferResponse LoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts)
        {
            return SetTransaction(draft, string.Empty, string.Empty, 0, LoyaltySuperCardRedeemOffer, total, totalBeforeDiscounts);

        }

        /// <summary>
        /// Posts the finished receipt: sums earned points, builds the payment, coupon, points and
        /// saving items plus optional product lines, sends them and maps the reply. It returns true
        /// when there is no card, on success and for 500 and 408, and false for no reply and for
        /// other failures, with messageGUI set for every failure except no reply.
        /// </summary>
        public bool SetTransaction(Albeno.Pos.Draft draft,
                                   string _transactioncode,
                                   string cardNumberExternal,
                                   int pointsLoyalty,
                                   Albeno.Pos.LoyaltyWeb.LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer,
                                   Decimal total,
                                   decimal totalBeforeDiscounts)
        {
            // Cleared first, so a message from identification is gone once the receipt is posted.
            this.messageGUI = string.Empty;
            string cardNumber = this.cardNumber;
            // A non-empty external number replaces the identified one; null is not string.Empty,
            // so a null argument also lands here and then stops at the empty check below.
            if (cardNumberExternal != string.Empty)
                cardNumber = cardNumberExternal;
            // With no card nothing is sent and true lets the sale finish.
            if (string.IsNullOrEmpty(cardNumber))
            {
                return true;
            }

            // Same window placement as in ReverseTransaction, 240 and 120 left of and above the
            // screen's middle.
            Rectangle screenBounds = Screen.FromControl(owner).Bounds;
            Point screenCenter = new Point(screenBounds.Width / 2 - 240, screenBounds.Height / 2 - 120);

            WaitProgress wait = WaitProgress.Show("UPIS BODOVA SUPER KARTICE U TOKU...MOLIM SAČEKAJTE",
                                                  screenCenter,
                                                (int)(this.configuration.TimeOutMillisec / 1000),
                                                0f,
                                                100,
                                                new Point(365, 5),
                                                new Point(132, 5),
                                                Fonts.Bold8,
                                                Fonts.Regular8);
            wait.StartUp();

            // Building and sending share one try, so any exception leaves a null reply, which is
            // reported as no reply below; the finally block closes the wait window in every case.
            try
            {
            Albeno.Pos.PaymentCollection payments = draft.Payments;
            

            decimal totalPoints = 0;
            // Item total minus payments, handed to the builders as backs; a negative value,
            // meaning change was given, is taken off the cash payment. Example: items 950 and
            // payments 1000 give -50.
            decimal totalCash = draft.Items.Total - draft.Payments.Total;

            // Adds up the points of the draft's loyalty trade items; an exception while reading
            // them is swallowed and the sum reached so far is kept.
            try
            {
                foreach (var item in draft.Loyalty.TradeItems)
                {
                    totalPoints += item.Points;
                }
            }
            catch { }
           
            // Extra points from the caller are added; the total becomes the points item and is
            // also passed to the reply converter.
            totalPoints += pointsLoyalty;
 
            decimal totalDiscount = Albeno.Pos.SCO.GetValues.GetDiscountAmount(draft);

            // The sector id is sent as the location code, while the terminal code is sent empty.
            string sectorId = this.host.User.Point.Sector.Id.ToString();
            string terminalCode = "";
            DateTime RecupartionDate;
            // Takes the first item's date for the transaction code; an empty item list or any
            // error falls back to the current time.
            try
            {
                RecupartionDate = draft.Items[0].Date;
            }
            catch
            {
                RecupartionDate = DateTime.Now;
            }

            // A code given by the caller is kept; otherwise one is built from the sector, the POS
            // number, the current receipt number minus one and the first item's date, unlike
            // Identify, which uses the current receipt number and the current time.
            string _tbTransactionCode = _transactioncode != string.Empty ? _transactioncode :   WebLoyaltySuperCardConfiguratorHelper.GetTransactionCodeSuperCard(this, this.host.User.Point.Sector.Id,
                                                                                          this.host.PosNumber,
                                                                                          this.host.User.Point.Receipt - 1, //receipt nije inkrementovan
                                                                                          RecupartionDate);

            // The builder is chosen by loyaltyCardActivateNewModel; both builders can lower the
            // cash payment's Total in the draft itself when change is due.
            List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT> ItemsArray = ItemsSetTransactionSelection(payments,
                                                                                                        _tbTransactionCode,
                                                                                                        totalPoints,
                                                                                                        totalDiscount,
                                                                                                         totalCash,
                                                                                                        draft,
                                                                                                        ILoyaltySuperCardRedeemOffer);
            // Product lines come from the host for the receipt's header GUID, or stay empty while
            // the service-send setting is off.
            List < IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT > ItemsProductInputArray= TransactionItemProductInput(draft);
            // The request carries the current time as its date, while the code may carry the first
            // item's date; draft.Ptr is sent as the receipt id and the caller's total as the
            // receipt amount.
            this.cardSetTransactionResponce = this.LoyaltyCardSetTransaction(this.configuration.ApiUser,
                                                                             this.configuration.ApiPassword,
                                                                             cardNumber,
                                                                             _tbTransactionCode,
                                                                             DateTime.Now,
                                                                             terminalCode,
                                                                             sectorId,
                                                                             ItemsArray.ToArray(),
                                                                             totalPoints,
                                                                             ItemsProductInputArray.ToArray(),
                                                                             draft.Ptr,
                                                                             total);
            }
            catch (Exception ex)
            {
                // Clears any reply from an earlier call, so the failure below is reported as no
                // reply.
                this.cardSetTransactionResponce = null;
                Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card LoyaltyCardSetTransaction call: {0} {1}", cardNumber, ex.Message);
            }
            finally
            {
                // Runs after both success and exception, so the progress window never stays open.
                wait.SpeedUp();
                wait.Hide();
                wait.Close();
            }


            // Covers both a caught exception and a null from the converter; no user message is set
            // for this case.
            if (this.cardSetTransactionResponce == null)
            {
                if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                {
                    Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card LoyaltyCardSetTransaction responce /no reply/: {0}", cardNumber);
                }

                return false;
            }
            // For a failed reply the status description, when present, is logged and added to the
            // message.
            if (!this.cardSetTransactionResponce.IsOK)
            {
                string errorCodeMsg = string.Empty;
                
                // The description goes after two line breaks and TrimEnd removes trailing
                // whitespace, so an empty description gives "" while "X" gives "\n\nX".
                if (this.cardSetTransactionResponce.Status != null)
                {
                    errorCodeMsg = this.cardSetTransactionResponce.Status.description ?? string.Empty;
                    
                    errorCodeMsg = "\n\n" + errorCodeMsg;

    
                    errorCodeMsg = errorCodeMsg.TrimEnd();
                    Albeno.Pos.Logger.Log.InfoFormat("Error card LoyaltyCardSetTransaction responce number: {0} name: {1}  description: {2}",
                                                                 cardNumber,
                                                                 this.cardSetTransactionResponce.Status.name,
                                                                 this.cardSetTransactionResponce.Status.description);
                }
                else
                {
                    Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card LoyaltyCardSetTransaction responce /null Responce.Status/: {0}", cardNumber);
                }

                // A 200 status with a failed result counts as rejected input and returns false.
                if (this.cardSetTransactionResponce.HttpStatusCode == HttpStatusCode.OK)
                {
                    this.messageGUI = "NEISPRAVAN BROJ SUPER KARTICE /greška 200/ " + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0} (ili pogresni ulazni parametri; valuta, sifarnici)", cardNumber);
                    return false;
                }
                // A 401 means the credentials were refused and returns false.
                if (this.cardSetTransactionResponce.HttpStatusCode == HttpStatusCode.Unauthorized)
                {
                    this.messageGUI = "NEISPRAVNA AUTORIZACIJA ZAHTEVA /greška 401/" + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", cardNumber);
                    return false;
                }

                // A 500 returns true so the sale completes; DoGenerateVReceipt also lets this
                // status produce an offline virtual receipt.
                if (this.cardSetTransactionResponce.HttpStatusCode == HttpStatusCode.InternalServerError)
                {
                    this.messageGUI = "* INTERNA GREŠKA SERVERA /greška 500/.\n" +
                                    "BODOVI BIĆE NAKNADNO UPISANI NA VAŠU KARTICU." +
                                     errorCodeMsg;

                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", cardNumber);
                    return true;
                }

                // A 408 is handled like the 500 case and returns true.
                if (this.cardSetTransactionResponce.HttpStatusCode == HttpStatusCode.RequestTimeout)
                {
                    this.messageGUI = "* TIMEOUT PREDVIDJEN ZA PRIJAVU KARTICE ISTEKAO /greška 408/\n" +
                                       "BODOVI BIĆE NAKNADNO UPISANI NA VAŠU KARTICU." +
                                         errorCodeMsg;

                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", cardNumber);
                    return true;

                }

                // A 503 returns false here, though DoGenerateVReceipt still lets it produce an
                // offline receipt.
                if (this.cardSetTransactionResponce.HttpStatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    this.messageGUI = "SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN /greška 503/" + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", cardNumber);
                    return false;
                }

                // Any other failing status gets the generic message and false, without a log
                // entry.
                this.messageGUI = "SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN" + errorCodeMsg;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty list while sending product lines is off; otherwise the host fills the
        /// list for the receipt's header GUID.
        /// </summary>
        private List<IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT> TransactionItemProductInput(Draft draft)
        {
            List<IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT> transactionItemProductInputs = new List<IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT>();
            if( this.sendItemsViaService == SendReceiptItemsViaService.Empty)
                return transactionItemProductInputs;

            this.host.GetTransactionItemProductInput(draft.GuidHeaderReceipt, transactionItemProductInputs);
            return transactionItemProductInputs;
        }



        // vraca niz stavki
        private List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT> ItemsSetTransactionSelection(PaymentCollection paymentcollection,
                                                                                                                    string transactionItemCode,
                                                                                                                    decimal points,
                                                                                                                    decimal totalDiscount,
                                                                                                                    decimal backs,
                                                                                                                    Draft draft,
                                                                                                                    Albeno.Pos.LoyaltyWeb.LoyaltyCardRedeemOfferResponse RedeemOfferResponce

                                                                                                                    )
        {
            // Dispatches on the cached flag. V2 sends voucher payments (id 301) as type 20 and
            // coupons as types 22 and 9, while the older builder sends everything as type 1, with
            // payment code 999 for coupons, and adds a separate type 9 saving total.
            if (loyaltyCardActivateNewModel)
            {
                return ItemsSetTransactionV2(paymentcollection, transactionItemCode, points, totalDiscount, backs
                                          , draft, RedeemOfferResponce);
            }
            else
            {
                return ItemsSetTransaction(paymentcollection, transactionItemCode, points, totalDiscount, backs
                                          , draft, RedeemOfferResponce);
            }
        }

        // vraca niz stavki
        private List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT> ItemsSetTransactionV2(PaymentCollection paymentcollection,
                                                                                                                    string transactionItemCode,
                                                                                                                    decimal points,
                                                                                                                    decimal totalDiscount,
                                                                                                                    decimal backs,
                                                                                                                    Draft draft,
                                                                                                                    Albeno.Pos.LoyaltyWeb.LoyaltyCardRedeemOfferResponse RedeemOfferResponce

                                                                                                                    )
        { 
            // Counter added to the transaction code as a suffix, raised before each item, so items
            // are numbered _1, _2 and so on in the order they are added. Example: code ABC, two
            // payments and a points item give ABC_1, ABC_2, ABC_3.
            int transaction_item_cd = 0;
            List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT> transaction_item_array = new List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT>();

            // First pass: every payment except id 301 becomes a type 1 item; the 301 payments
            // follow in a second pass.
            foreach (Payment payment in paymentcollection)
            {
                // Voucher payments are skipped here and sent in the second pass.
                if (payment.Id == 301)
                {
                    continue;
                }

                transaction_item_cd++;
                string paymentMethodCode = payment.Id.ToString();

                // A payment with EFT card data gets its method code from the host's external
                // service flag for that card number; any exception falls back to the payment id.
                try
                {
                    if (payment.EftTransactionDataReceived != null && !string.IsNullOrEmpty(payment.EftTransactionDataReceived.CardNumber))
                        paymentMethodCode = this.host.ExternalServiceFlag.GetOutParameter(payment.EftTransactionDataReceived.CardNumber, payment.Id.ToString());
                }
                catch
                {
                    paymentMethodCode = payment.Id.ToString();
                }

                // Negative backs is added to the first cash payment (id 1) once, and that
                // payment's Total in the draft is changed in place. Example: cash 1000 and backs
                // -50 send 950 and leave 950 on the draft.
                if (backs < 0)
                {
                    if (payment.Id == 1) // kesh
                    {
                        payment.Total = payment.Total + backs; // backs je negativna vrednost
                        // nemogu backs da dodam ispod zbog limita naplate bonusima, jer kupac vise nema na kauntu
                        // tu smanjuju kesh plac, posto ne dohvate novac i sve to smanje za ukupan iznos bodova koji kupuje
                        backs = 0;
                    }
                }

                // A type 1 item carries the payment amount, the configured currency and the method
                // code worked out above.
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 1,
                    amount = payment.Total,
                    currencyCode = configuration.CurrencyCode,
                    paymentMethodCode = paymentMethodCode
                });
            }

            // Second pass for id 301 only, so voucher payments are numbered after all ordinary
            // payments.
            foreach (Payment payment in paymentcollection)
            {
                if (payment.Id != 301)
                {
                    continue;
                }

                transaction_item_cd++;
                string paymentMethodCode = payment.Id.ToString();

                try
                {
                    if (payment.EftTransactionDataReceived != null && !string.IsNullOrEmpty(payment.EftTransactionDataReceived.CardNumber))
                        paymentMethodCode = this.host.ExternalServiceFlag.GetOutParameter(payment.EftTransactionDataReceived.CardNumber, payment.Id.ToString());
                }
                catch
                {
                    paymentMethodCode = payment.Id.ToString();
                }

                // The voucher number becomes the barcode when present, otherwise an empty string.
                string barcode = payment.LoyaltyVoucher != null && !string.IsNullOrEmpty(payment.LoyaltyVoucher.Number) ?
                    payment.LoyaltyVoucher.Number : string.Empty;

                // Voucher payments go out as type 20 items with their barcode.
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 20,
                    amount = payment.Total,
                    currencyCode = configuration.CurrencyCode,
                    paymentMethodCode = paymentMethodCode,
                    barcode = barcode
                });
            }

            string AddCountersInfoItemLabel = "";
            string AddInfoItemLabel = "";

            decimal counterItemVoucher32AmountSum = 0;
            decimal counterItemVoucher31AmountSum = 0;
            decimal counterItemVoucher13AmountSum = 0;
            decimal counterItemVoucherNewCouponAmountSum = 0;


            // The draft's single coupon barcode, or an empty string when there is none.
            string BarCodeCoupon = draft.UsedBarcode != null && !string.IsNullOrEmpty(draft.UsedBarcode.Number) ? draft.UsedBarcode.Number : string.Empty;

            Redeem_Offer PackagingOffersCoupon = null;

            // Looks up a redeem offer for the barcode only when the service returned offers; a
            // match fills the flow, redemption and authorization ids of the coupon item, otherwise
            // 0 and null are sent.
            if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
            {

                PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(BarCodeCoupon);
            }


            // Any exception while summing or adding is swallowed, so a failing coupon only leaves
            // its item out.
            try
            {
                // Sums every barcode discount of the draft whose barcode equals the coupon's; an
                // empty barcode matches only discounts with an empty barcode.
                counterItemVoucherNewCouponAmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == BarCodeCoupon).Sum(x => x.Amount);

                // Only a positive sum produces the coupon item, which V2 sends as type 22.
                if (counterItemVoucherNewCouponAmountSum > 0)
                {
                    transaction_item_cd++;
                    transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                    {
                        transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                        transactionItemTypeId = 22, //2024-02-16 metoda placanja 99 (COUPONN) vise ne postoji u loyalty tabeli 
                        amount = counterItemVoucherNewCouponAmountSum,
                        currencyCode = configuration.CurrencyCode,
                        barcode = BarCodeCoupon,
                        packageElementFlowId = PackagingOffersCoupon == null? 0: PackagingOffersCoupon.subjectOfferId,
                        couponRedemptionItemId = PackagingOffersCoupon == null ? (long?)null : PackagingOffersCoupon.subjectOfferId,
                        authorizationTransactionId = PackagingOffersCoupon == null ? (long?)null : RedeemOfferResponce.transactionId,
                    });
                }
            }
            catch {  }
            string infoBarcode10multiple = counterItemVoucherNewCouponAmountSum > 0 ? "NA DEVET (" + BarCodeCoupon + ")= " + counterItemVoucherNewCouponAmountSum : "";
            
            // Each used barcode starting with 31 becomes a type 22 item with its summed discounts;
            // there is no positive-amount check, so a sum of 0 is sent too.
            foreach (string barcode31 in draft.UsedBarcodes)
            {
                if (barcode31.StartsWith("31"))
                {
                    counterItemVoucher31AmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == barcode31).Sum(x => x.Amount);
                    AddCountersInfoItemLabel = AddCountersInfoItemLabel + "NA 31 (" + barcode31 + ")= " + counterItemVoucher31AmountSum + "\n";

                    // The offer is reset for each barcode, so one barcode's offer is never reused
                    // for the next.
                    PackagingOffersCoupon = null;

                    if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
                    {

                        PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(barcode31);
                    }

                    try
                    {
                        // The counter is raised inside the try, so an exception while adding still
                        // uses up a number and leaves a gap in the suffixes.
                        transaction_item_cd++;
                        transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                        {
                            transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                            transactionItemTypeId = 22,//2024-02-16 metoda placanja 99 (COUPONN) vise ne postoji u loyalty tabeli  
                            amount = counterItemVoucher31AmountSum,
                            currencyCode = configuration.CurrencyCode,
                            barcode = barcode31,
                            packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            couponRedemptionItemId = PackagingOffersCoupon == null ? (long?)null : PackagingOffersCoupon.subjectOfferId,
                            authorizationTransactionId = PackagingOffersCoupon == null ? (long?)null : RedeemOfferResponce.transactionId,
                        });
                    }
                    catch {  }
                }
            }

            decimal counterItemVoucher32AmountSumTVS = 0;

            // Used barcodes starting with 32 become type 9 items, again without a positive-amount
            // check.
            foreach (string barcode31 in draft.UsedBarcodes)
            {
                if (barcode31.StartsWith("32"))
                {
                    // The sum is recomputed for each barcode, so every item carries only its own
                    // barcode's discounts.
                    counterItemVoucher32AmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == barcode31).Sum(x => x.Amount);
                    AddCountersInfoItemLabel = AddCountersInfoItemLabel + "NA 32 (" + barcode31 + ")= " + counterItemVoucher32AmountSum + "\n";

                    PackagingOffersCoupon = null;

                    if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
                    {

                        PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(barcode31);
                    }
                    try
                    {
                        transaction_item_cd++;
                        counterItemVoucher32AmountSumTVS += counterItemVoucher32AmountSum;
                        transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                        {
                            transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                            transactionItemTypeId = 9,
                            amount = counterItemVoucher32AmountSum,
                            currencyCode = configuration.CurrencyCode,
                            barcode = barcode31,
                            packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            couponRedemptionItemId = PackagingOffersCoupon == null ? (long?)null : PackagingOffersCoupon.subjectOfferId,
                            authorizationTransactionId = PackagingOffersCoupon == null ? (long?)null : RedeemOfferResponce.transactionId,
                        });
                    }
                    catch {  }
                }
            }

            decimal item13VoucherAmount = 0;

            // Draft items whose AdditionalData is exactly 13 characters are sent as type 9 items
            // with that value's summed discounts; the same value on two items gives two items,
            // each with the full sum.
            foreach (DraftItem item in draft.Items)
            {
                if (!string.IsNullOrEmpty(item.AdditionalData) && item.AdditionalData.Length == 13)
                {
                    // Reset per item, as in the barcode loops, so an offer found for one item is
                    // not carried to the next.
                    PackagingOffersCoupon = null;

                    if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
                    {

                        PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(item.AdditionalData);
                    }

                    try
                    {
                        transaction_item_cd++;
                        
                        counterItemVoucher13AmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == item.AdditionalData).Sum(x => x.Amount);

                        item13VoucherAmount += counterItemVoucher13AmountSum;
                        AddInfoItemLabel = AddInfoItemLabel + "duzina 13 (" + item.AdditionalData + ")= " + counterItemVoucher13AmountSum + "\n";

                        transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                        {
                            transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                            transactionItemTypeId = 9,
                            amount = counterItemVoucher13AmountSum,
                            currencyCode = configuration.CurrencyCode,
                            barcode = item.AdditionalData,
                            packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            couponRedemptionItemId = PackagingOffersCoupon == null ? (long?)null : PackagingOffersCoupon.subjectOfferId,
                            authorizationTransactionId = PackagingOffersCoupon == null ? (long?)null : RedeemOfferResponce.transactionId,
                        });
                    }
                    catch {  }
                }
            }

            // The points item is added for any non-zero total, negative values included, and
            // carries unit data from configuration instead of an amount.
            if (points != 0)
            {
                transaction_item_cd++;

                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 8, // loyalty points
                    unitAmount = 1,
                    unitCode = configuration.UnitCode,
                    productCode = configuration.ProductCode,
                    points = points
                });
            }

            // total saving

            decimal savingDiscount = 0;

            //1. ako je VIP kartica 110 - ako je diskont od racuna
            savingDiscount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BillDiscount, DraftTotalDiscountAppliedAnalyticsType.Loyalty);
            //2. ako je BCG kartica 102 - ako je diskont od racuna
            decimal BCG_BillDiscount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.ConditionedDiscountByGroups, DraftTotalDiscountAppliedAnalyticsType.Loyalty);
            //3. ako je BCG kartica 11, 15, 23, 29, 47, 65 - ako je diskont od racuna
            decimal ConditionedDiscount_BillDiscount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.ConditionedDiscount, DraftTotalDiscountAppliedAnalyticsType.Loyalty);

            // The loyalty share of the bill discount, the discount by groups and the conditioned
            // discount are added into one type 10 saving item, which is sent only when positive.
            savingDiscount = savingDiscount + BCG_BillDiscount + ConditionedDiscount_BillDiscount;
            

            // usteda cena
            if (savingDiscount > 0)
            {
                transaction_item_cd++;
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 10, // usteda ostalo
                    amount = savingDiscount,
                    currencyCode = configuration.CurrencyCode
                });
            }


            // The loyalty discount total goes out as a type 5 item when it is positive.
            decimal lpBarcodeTradeItemAmount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.LoyaltyDiscount, DraftTotalDiscountAppliedAnalyticsType.Loyalty);
            if (lpBarcodeTradeItemAmount > 0)
            {
                transaction_item_cd++;
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 5, //5-cena 
                    amount = lpBarcodeTradeItemAmount,
                    currencyCode = configuration.CurrencyCode
                });
            }


            // A loyalty payment recorded on the draft is sent as a type 1 item with payment code
            // 998, its redeemed amount and the service's transaction id.
            if (draft != null && draft.DraftLoyaltyPayment != null)
            {


                    transaction_item_cd++;
                    transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                    {
                        transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                        transactionItemTypeId = 1,
                        amount = draft.DraftLoyaltyPayment.AmountPaymentRedeemed,
                        currencyCode = configuration.CurrencyCode,
                        paymentMethodCode = "998",
                        authorizationTransactionId = draft.DraftLoyaltyPayment.IdTransaction
                    });
            }
            string infoSaving05 = $"ID=5 (usteda cena) = ";
            string infoSaving09 = $"ID=9 (usteda kuponi) = ";
            string infoSaving10 = $"ID=10 (usteda ostalo) = ";
            foreach (IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT c in transaction_item_array)
            {
                if (c.transactionItemTypeId == 5)
                {
                    infoSaving05 += c.amount.ToString("N2");
                }
                if (c.transactionItemTypeId == 9)
                {
                    infoSaving09 += c.amount.ToString("N2");
                }
                if (c.transactionItemTypeId == 10)
                {
                    infoSaving10 += c.amount.ToString("N2");
                }
            }
            // Order of the list: ordinary payments, voucher payments, coupon, 31, 32 and
            // 13-character vouchers, points, type 10 saving, type 5 saving, loyalty payment.
            return transaction_item_array;
        }

        // vraca niz stavki
        private List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT> ItemsSetTransaction(PaymentCollection paymentcollection, 
                                                                                                                    string transactionItemCode,
                                                                                                                    decimal points,
                                                                                                                    decimal totalDiscount,
                                                                                                                    decimal backs,
                                                                                                                    Draft draft,
                                                                                                                    Albeno.Pos.LoyaltyWeb.LoyaltyCardRedeemOfferResponse RedeemOfferResponce

                                                                                                                    )
        {
            // Same counter scheme as V2; here every payment, id 301 included, is a type 1 item,
            // and coupons are type 1 with payment code 999 and 0 instead of null in the offer
            // fields.
            int transaction_item_cd = 0;
            List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT> transaction_item_array = new List<IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT>();

            // A single pass over all payments in collection order; only id 301 gets a barcode from
            // its voucher.
            foreach (Payment payment in paymentcollection)
            {

                transaction_item_cd++;
                string paymentMethodCode = payment.Id.ToString();

                // As in V2, an EFT card number maps to a method code through the host, and any
                // exception falls back to the payment id.
                try
                {
                    if (payment.EftTransactionDataReceived != null && !string.IsNullOrEmpty(payment.EftTransactionDataReceived.CardNumber))
                        paymentMethodCode = this.host.ExternalServiceFlag.GetOutParameter(payment.EftTransactionDataReceived.CardNumber, payment.Id.ToString());
                }
                catch
                {
                    paymentMethodCode = payment.Id.ToString();
                }


                {
                    // Same change handling as V2: negative backs is taken off the first cash
                    // payment (id 1), and that payment is changed in the draft itself.
                    if (backs < 0)
                    {
                        if (payment.Id == 1) // kesh
                        {
                            payment.Total = payment.Total + backs; // backs je negativna vrednost
                            // nemogu backs da dodam ispod zbog limita naplate bonusima, jer kupac vise nema na kauntu
                            // tu smanjuju kesh plac, posto ne dohvate novac i sve to smanje za ukupan iznos bodova koji kupuje
                            backs = 0;
                        }
                    }

                    string barcode = string.Empty;
                    if (payment.Id == 301)
                    {
                        barcode = payment.LoyaltyVoucher != null && !string.IsNullOrEmpty(payment.LoyaltyVoucher.Number) ?
                        payment.LoyaltyVoucher.Number : string.Empty;
                    }

                    // Voucher payments keep type 1 here, with only the barcode setting them apart.
                    transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                    {
                        transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                        transactionItemTypeId = 1,
                        amount = payment.Total,
                        currencyCode = configuration.CurrencyCode,
                        paymentMethodCode = paymentMethodCode,
                        barcode = barcode
                    });

                }
            }

            string AddCountersInfoItemLabel = "";
            string AddInfoItemLabel = "";

            decimal counterItemVoucher32AmountSum = 0;
            decimal counterItemVoucher31AmountSum = 0;
            decimal counterItemVoucher13AmountSum = 0;
            decimal counterItemVoucherNewCouponAmountSum = 0;


            // The draft's single coupon barcode, or empty when none is set.
            string BarCodeCoupon = draft.UsedBarcode != null && !string.IsNullOrEmpty(draft.UsedBarcode.Number) ? draft.UsedBarcode.Number : string.Empty;

            Redeem_Offer PackagingOffersCoupon = null;

            if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
            {

                // With a matching offer its ids fill the coupon item; otherwise 0 is sent in all
                // three fields.
                PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(BarCodeCoupon);
            }


            try
            {
                counterItemVoucherNewCouponAmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == BarCodeCoupon).Sum(x => x.Amount);

                // A positive coupon sum becomes a type 1 payment item with code 999 in this model.
                if (counterItemVoucherNewCouponAmountSum > 0)
                {
                    transaction_item_cd++;
                    transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                    {
                        transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                        transactionItemTypeId = 1,
                        amount = counterItemVoucherNewCouponAmountSum,
                        currencyCode = configuration.CurrencyCode,
                        paymentMethodCode = "999",
                        barcode = BarCodeCoupon,
                        packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                        couponRedemptionItemId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                        authorizationTransactionId = PackagingOffersCoupon == null ? 0 : RedeemOfferResponce.transactionId,
                    });
                }
            }
            catch
            {
            }
            string infoBarcode10multiple = counterItemVoucherNewCouponAmountSum > 0 ? "NA DEVET (" + BarCodeCoupon + ")= " + counterItemVoucherNewCouponAmountSum : "";

            // Barcodes starting with 31 become code 999 payment items whatever their amount, zero
            // included.
            foreach (string barcode31 in draft.UsedBarcodes)
            {
                if (barcode31.StartsWith("31"))
                {
                    counterItemVoucher31AmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == barcode31).Sum(x => x.Amount);
                    AddCountersInfoItemLabel = AddCountersInfoItemLabel + "NA 31 (" + barcode31 + ")= " + counterItemVoucher31AmountSum + "\n";

                    // Offer reset per barcode, as in V2.
                    PackagingOffersCoupon = null;

                    if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
                    {

                        PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(barcode31);
                    }

                    try
                    {
                        transaction_item_cd++;
                        transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                        {
                            transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                            transactionItemTypeId = 1,
                            amount = counterItemVoucher31AmountSum,
                            currencyCode = configuration.CurrencyCode,
                            paymentMethodCode = "999",
                            barcode = barcode31,
                            packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            couponRedemptionItemId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            authorizationTransactionId = PackagingOffersCoupon == null ? 0 : RedeemOfferResponce.transactionId,
                        });
                    }
                    catch
                    {
                    }
                }
            }

            decimal counterItemVoucher32AmountSumTVS = 0;

            // Barcodes starting with 32 are handled in the same way as the 31 ones, as code 999
            // payment items.
            foreach (string barcode31 in draft.UsedBarcodes)
            {
                if (barcode31.StartsWith("32"))
                {
                    counterItemVoucher32AmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == barcode31).Sum(x => x.Amount);
                    AddCountersInfoItemLabel = AddCountersInfoItemLabel + "NA 32 (" + barcode31 + ")= " + counterItemVoucher32AmountSum + "\n";

                    PackagingOffersCoupon = null;

                    if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
                    {

                        PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(barcode31);
                    }
                    try
                    {
                        transaction_item_cd++;
                        counterItemVoucher32AmountSumTVS += counterItemVoucher32AmountSum;
                        transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                        {
                            transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                            transactionItemTypeId = 1,
                            amount = counterItemVoucher32AmountSum,
                            currencyCode = configuration.CurrencyCode,
                            paymentMethodCode = "999",
                            barcode = barcode31,
                            packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            couponRedemptionItemId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            authorizationTransactionId = PackagingOffersCoupon == null ? 0 : RedeemOfferResponce.transactionId,
                        });
                    }
                    catch
                    {
                    }
                }
            }



            decimal item13VoucherAmount = 0;

            foreach (DraftItem item in draft.Items)
            {


                // Items with 13-character AdditionalData are matched as in V2 but sent as code 999
                // payment items.
                if (!string.IsNullOrEmpty(item.AdditionalData) && item.AdditionalData.Length == 13)
                {
                    PackagingOffersCoupon = null;

                    if ((RedeemOfferResponce != null) && (RedeemOfferResponce.redeemOffers != null))
                    {

                        PackagingOffersCoupon = RedeemOfferResponce.Is_Redeem_Offer(item.AdditionalData);
                    }

                    try
                    {
                        

                        transaction_item_cd++;
                        // Sums only the discounts whose barcode equals this item's data; an
                        // exception leaves the item out but still uses up a counter value.
                        counterItemVoucher13AmountSum = draft.BarCodeItemsDiscounts.Where(x => x.BarCode == item.AdditionalData).Sum(x => x.Amount);

                        item13VoucherAmount += counterItemVoucher13AmountSum;
                        AddInfoItemLabel = AddInfoItemLabel + "duzina 13 (" + item.AdditionalData + ")= " + counterItemVoucher13AmountSum + "\n";

                        

                        transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                        {
                            transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                            transactionItemTypeId = 1,
                            amount = counterItemVoucher13AmountSum,
                            currencyCode = configuration.CurrencyCode,
                            paymentMethodCode = "999",
                            barcode = item.AdditionalData,
                            packageElementFlowId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            couponRedemptionItemId = PackagingOffersCoupon == null ? 0 : PackagingOffersCoupon.subjectOfferId,
                            authorizationTransactionId = PackagingOffersCoupon == null ? 0 : RedeemOfferResponce.transactionId,
                        });
                    }
                    catch
                    {
                    }
                }
            }

            // Points item, added for any non-zero total, as in V2.
            if (points != 0)
            {
                transaction_item_cd++;

                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 8, // loyalty points
                    unitAmount = 1,
                    unitCode = configuration.UnitCode,
                    productCode = configuration.ProductCode,
                    points = points
                });
            }

            // total saving

            decimal savingDiscount = 0;

            //1. ako je VIP kartica 110 - ako je diskont od racuna
            savingDiscount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BillDiscount, DraftTotalDiscountAppliedAnalyticsType.Loyalty);
            //2. ako je BCG kartica 102 - ako je diskont od racuna
            decimal BCG_BillDiscount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.ConditionedDiscountByGroups, DraftTotalDiscountAppliedAnalyticsType.Loyalty);
            //3. ako je BCG kartica 11, 15, 23, 29, 47, 65 - ako je diskont od racuna
            decimal ConditionedDiscount_BillDiscount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.ConditionedDiscount, DraftTotalDiscountAppliedAnalyticsType.Loyalty);

            // Same three loyalty discounts as in V2, sent as one type 10 item when positive.
            savingDiscount = savingDiscount + BCG_BillDiscount + ConditionedDiscount_BillDiscount;

            // usteda cena
            if (savingDiscount > 0)
            {
                transaction_item_cd++;
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 10, // usteda ostalo
                    amount = savingDiscount,
                    currencyCode = configuration.CurrencyCode
                });
            }

            // Total of the voucher payments (id 301); it goes into the type 9 saving below, so
            // these amounts appear both as type 1 payment items and inside that saving.
            decimal counterItemLeavedAmount = 0;

            foreach (Payment payment in paymentcollection)
            {
                if (payment.Id == 301)
                {
                    counterItemLeavedAmount += payment.Total;
                }
            }


            /* nagrade */
            // ukupan iznos koji je rasteran i korisno je za ispravnost naplatnih masina
            // 1. dokumenta prodaje sa kolonom id_usluzni_program != NULL i != 0    - Usteda  na osnovu 9-k 32-k 31-zk vauhceri i kupon stampan na slipu
            // USTEDA - VAUCHER I KUPON STAMPAN NA RACUNU - ID 9

            decimal savingBarcodeTradeItem = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeTradeItemChoice, DraftTotalDiscountAppliedAnalyticsType.Loyalty);

            // 2. dokumenta prodaje sa kolonom id_usluzni_program != NULL i != 0    - Usteda kupon stampan na slipu - 
            // USTEDA - VAUCHER I KUPON STAMPAN NA RACUNU - ID 9

            decimal savingBarcodeTradeItemCps = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeTradeItemFinalPrice, DraftTotalDiscountAppliedAnalyticsType.Loyalty);

            // 3. dokumenta prodaje sa kolonom id_usluzni_program != NULL i != 0    - Usteda kupon iznad stavke
            // USTEDA - VAUCHER I KUPON STAMPAN NA RACUNU - ID 9

            decimal savingBarcodeBillCoupon = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeBill, DraftTotalDiscountAppliedAnalyticsType.Loyalty);

            // 4. dokumenta prodaje sa kolonom id_usluzni_program != NULL i != 0    - Usteda kupon iznad stavke
            // USTEDA - VAUCHER I KUPON STAMPAN NA RACUNU - ID 9

            decimal savingBarcodeTradeItemBarcodeAmount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeTradeItem, DraftTotalDiscountAppliedAnalyticsType.Loyalty);

            // The type 9 saving adds the voucher payments to four loyalty barcode discount totals.
            // Example: vouchers 200, trade item choice 50 and the rest 0 give a 250 item; a zero
            // or negative sum adds nothing.
            savingBarcodeTradeItem = counterItemLeavedAmount + savingBarcodeTradeItem + savingBarcodeTradeItemCps + savingBarcodeBillCoupon + savingBarcodeTradeItemBarcodeAmount;

            if (savingBarcodeTradeItem > 0)
            {
                transaction_item_cd++;
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 9, // usteda money maker i voucher
                    amount = savingBarcodeTradeItem,
                    currencyCode = configuration.CurrencyCode
                });
            }


            // The loyalty discount goes out as a type 5 item when positive, as in V2.
            decimal lpBarcodeTradeItemAmount = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.LoyaltyDiscount, DraftTotalDiscountAppliedAnalyticsType.Loyalty);
            if (lpBarcodeTradeItemAmount > 0)
            {
                transaction_item_cd++;
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    //id 11 ide 10 dodat ID 5
                    transactionItemTypeId = 5,
                    amount = lpBarcodeTradeItemAmount,
                    currencyCode = configuration.CurrencyCode
                });
            }

            // The loyalty payment is sent as code 998 with the service transaction id, as in V2.
            if (draft != null && draft.DraftLoyaltyPayment != null)
            {


                transaction_item_cd++;
                transaction_item_array.Add(new IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT()
                {
                    transactionItemCode = transactionItemCode + "_" + transaction_item_cd.ToString(),
                    transactionItemTypeId = 1,
                    amount = draft.DraftLoyaltyPayment.AmountPaymentRedeemed,
                    currencyCode = configuration.CurrencyCode,
                    paymentMethodCode = "998",
                    authorizationTransactionId = draft.DraftLoyaltyPayment.IdTransaction
                });
            }
            string infoSaving = $"ID=5 (usteda cena) = ";
            string infoSaving09 = $"ID=9 (usteda kuponi) = ";
            string infoSaving10 = $"ID=10 (usteda ostalo) = ";
            foreach (IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT c in transaction_item_array)
            {
                if (c.transactionItemTypeId == 5)
                {
                    infoSaving += c.amount.ToString("N2");
                }
                if (c.transactionItemTypeId == 9)
                {
                    infoSaving09 += c.amount.ToString("N2");
                }
                if (c.transactionItemTypeId == 10)
                {
                    infoSaving10 += c.amount.ToString("N2");
                }
            }

            // Order: payments, coupon, 31, 32 and 13-character vouchers, points, type 10 saving,
            // type 9 saving, type 5 saving, loyalty payment.
            return transaction_item_array;
        }

        /// <summary>
        /// Calls the library's set-transaction with the card, code, date, terminal and location,
        /// items, product lines, receipt id and amount, the configured currency and the QR data
        /// from identification; the converter also receives the code and points.
        /// </summary>
        private LoyaltyCardSetTransactionResponse LoyaltyCardSetTransaction(string apiuser,
                                                                            string apipassword,
                                                                            string card,
                                                                            string transCode,
                                                                            DateTime transDate,
                                                                            string terminalCode,
                                                                            string locationCode,
                                                                            IxdaTia.TelmeTec.TRANSACTION_ITEM_INPUT[] stavke,
                                                                            decimal points,
                                                                            IxdaTia.TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT[] itemsItemProductInput,
                                                                            long ReceiptId,
                                                                            decimal receiptAmount) // TipTransakcije==1 za prijavu bodova i za prijavu bodova i placanje
        {
            IxdaTia.TelmeTec.ResponseSetTransaction Responce = IxdaTia.TelmeTec.SET_TRANSACTION(apiuser,
                                                                                                                                                  apipassword,
                                                                                                                                                  1,
                                                                                                                                                  card,
                                                                                                                                                  false,
                                                                                                                                                  transCode,
                                                                                                                                                  transDate,
                                                                                                                                                  terminalCode,
                                                                                                                                                  locationCode,
                                                                                                                                                  stavke.ToArray(),
                                                                                                                                                  itemsItemProductInput.ToArray(),
                                                                                                                                                  ReceiptId,
                                                                                                                                                  receiptAmount,
                                                                                                                                                  null,
                                                                                                                                                  this.configuration.CurrencyCode,
                                                                                                                                                  QR_DATA,
                                                                                                                                                  null);

            // The converter also gets the transaction code and points, which the raw reply is
            // combined with.
            LoyaltyCardSetTransactionResponse callResult = LoyaltyCardSetTransactionResponseConverter.Convert(Responce, transCode, points);

            return callResult;
        }

        /// <summary>
        /// Pays with points. When both amounts add up to more than zero it sends a type 3 payment
        /// under a new GUID request code and wraps the reply; the result carries that GUID even on
        /// failure. Otherwise no call is made and the result holds an empty code and an error.
        /// </summary>
        public LoyaltySuperCardPayment Payment(decimal amountredemption, string cardno,decimal amountbonusredemption)
        {
            // Example: 100 and 0 send a request, while 0 and 0, or -10 and 5, return the error
            // result without calling the service.
            if (amountredemption + amountbonusredemption > 0)
            {
                string sectorId = host.User.Point.Sector.Id.ToString();
                string terminalCode = "";

                // The new GUID is the paymentRequestCode sent to the service, the same kind of
                // value CancelPayment takes.
                string transactionCodePayment = System.Guid.NewGuid().ToString();

                Albeno.Pos.LoyaltyWeb.LoyaltyCardPaymentResponse Responce = this.LoyaltyCardPayment(configuration.ApiUser, configuration.ApiPassword, cardno, 3, terminalCode, sectorId, transactionCodePayment, amountredemption, amountbonusredemption, null);

                // Null from the conversion gives a failed result with the no-reply message and the
                // amounts.
                if (Responce == null)
                {
                    if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                    {
                        Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card LoyaltyCardPaymentResponse responce /no reply/: [card= {0}] [amout= {1}]", cardno, amountredemption);
                    }

                    return new Albeno.Pos.LoyaltyWeb.LoyaltySuperCardPayment(amountredemption,
                              transactionCodePayment,
                              new ErrorsValidation(@"NEMA ODGOVORA OD STRANE SERVISA. PLAĆANJE BODOVIMA NEDOSTUPNO.", false)
                              ,amountbonusredemption
                              );
                }

                // For a failed reply the description is added as in SetTransaction and a status
                // message is chosen; these checks do not return early, and a status none of them
                // matches gets the generic text.
                if (!Responce.IsOK)
                {

                    string errorCodeMsg = string.Empty;

                    if (Responce.Status != null)
                    {
                        errorCodeMsg = Responce.Status.description ?? string.Empty;
                        errorCodeMsg = "\n\n" + errorCodeMsg;
                        errorCodeMsg = errorCodeMsg.TrimEnd();
                        Albeno.Pos.Logger.Log.InfoFormat("Error card LoyaltyCardPaymentResponse responce number: {0} name: {1}  description: {2}",cardno,
                                                                                                Responce.Status.name, Responce.Status.description);
                    }
                    else
                    {
                        Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card LoyaltyCardPaymentResponse responce /null Responce.Status/: {0}", cardno);
                    }

                    string returnMsg = string.Empty;
                    if (Responce.HttpStatusCode == HttpStatusCode.OK)
                    {
                        returnMsg = "NEISPRAVAN BROJ SUPER KARTICE /greška 200/ " + errorCodeMsg; ;
                        Albeno.Pos.Logger.Log.InfoFormat(returnMsg + ": {0}", cardno);

                    }
                    if (Responce.HttpStatusCode == HttpStatusCode.Unauthorized)
                    {
                        returnMsg = "NEISPRAVNA AUTORIZACIJA ZAHTEVA /greška 401/" + errorCodeMsg;
                        Albeno.Pos.Logger.Log.InfoFormat(returnMsg + ": {0}", cardno);

                    }

                    if (Responce.HttpStatusCode == HttpStatusCode.InternalServerError)
                    {
                        returnMsg = "* INTERNA GREŠKA SERVERA /greška 500/." + errorCodeMsg;
                        Albeno.Pos.Logger.Log.InfoFormat(returnMsg + ": {0}", cardno);


                    }

                    if (Responce.HttpStatusCode == HttpStatusCode.RequestTimeout)
                    {
                        returnMsg = "* TIMEOUT PREDVIDJEN ZA PLAĆANJE BODOVIMA JE ISTEKAO /greška 408/" + errorCodeMsg;
                        Albeno.Pos.Logger.Log.InfoFormat(returnMsg + ": {0}", cardno);

                    }

                    if (Responce.HttpStatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        returnMsg = "* SERVIS ZA PLAĆANJE BODOVIMA KARTICA NIJE DOSTUPAN /greška 503/" + errorCodeMsg;
                        Albeno.Pos.Logger.Log.InfoFormat(returnMsg + ": {0}", cardno);
                    }

                    if (string.IsNullOrEmpty(returnMsg))
                    {
                        returnMsg = "SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN" + errorCodeMsg;
                    }

                    // Failures return the request code, the amounts and an error marked not valid.
                    return new Albeno.Pos.LoyaltyWeb.LoyaltySuperCardPayment(amountredemption,
                              transactionCodePayment,
                              new ErrorsValidation(returnMsg , false), amountbonusredemption);

                }

                // On success the result carries the balance expiry as a short date string, the
                // balance amount and the service transaction id, all read from the reply's account
                // summary.
                return new Albeno.Pos.LoyaltyWeb.LoyaltySuperCardPayment(amountredemption,
                                              transactionCodePayment,
                                              new ErrorsValidation(string.Empty, true),
                                              Responce.AccountSummary.balance.validTo.ToShortDateString(),
                                              Responce.AccountSummary.balance.amount,
                                              Responce.TransactionId,
                                              amountbonusredemption);

            }

            // Reached only when the sum of the two amounts is zero or negative.
            return new Albeno.Pos.LoyaltyWeb.LoyaltySuperCardPayment(amountredemption,
                                                         string.Empty,
                                                         new ErrorsValidation("IZNOS ZA PLAĆANJE MORA BITI VEĆE OD NULA.", false),
                                                         amountbonusredemption
                                                         );
        }


        /// <summary>
        /// Calls the library payment with the QR data saved at identification and converts the
        /// reply.
        /// </summary>
        private LoyaltyCardPaymentResponse LoyaltyCardPayment(string apiuser,
                                                                     string apipassword,
                                                                     string card,
                                                                     int transTypeId,
                                                                     string terminalCode,
                                                                     string locationCode,
                                                                     string paymentRequestCode,
                                                                     decimal amount,
                                                                     decimal amountDiscount,
                                                                     List<IxdaTia.TelmeTec.PAYMENT_ITEM_INPUT> payTransItemInput)
        {


            IxdaTia.TelmeTec.ResponsePayment Responce = IxdaTia.TelmeTec.PAYMENT(apiuser,
                                                                                       apipassword,
                                                                                        card,
                                                                                        false,
                                                                                        transTypeId,
                                                                                        terminalCode,
                                                                                        locationCode,
                                                                                        paymentRequestCode,
                                                                                        amount,
                                                                                        amountDiscount,
                                                                                        payTransItemInput,
                                                                                        QR_DATA
                                                                                       );

            LoyaltyCardPaymentResponse callResult = LoyaltyCardPaymentResponseConverter.Convert(Responce);

            return callResult;
        }


        /// <summary>
        /// Cancels a points payment by its request code, with up to three tries, and returns the
        /// service's OK flag; the log entry is written after the call.
        /// </summary>
        public bool CancelPayment(string paymentRequestCode)
        {
            Albeno.Pos.LoyaltyWeb.LoyaltyCardCancelPaymentResponse Responce = this.LoyaltyCardCancelPayment(this.configuration.ApiUser, this.configuration.ApiPassword, paymentRequestCode);

            if (Albeno.Pos.Logger.Log.IsInfoEnabled)
            {
                Albeno.Pos.Logger.Log.InfoFormat("Method CancelPayment has been called [paymentRequestCode]: {0}", paymentRequestCode);
            }

            return Responce.IsOK;
        }


        /// <summary>
        /// Retries the cancel up to three times and stops at the first OK; the last reply is
        /// converted whether it succeeded or not.
        /// </summary>
        private LoyaltyCardCancelPaymentResponse LoyaltyCardCancelPayment(string apiuser,
                                                                                 string apipassword,
                                                                                 string paymentRequestCode)
        {


            IxdaTia.TelmeTec.ResponseCancelPayment Responce = null;


            // Each failure waits 500 ms before the next try, the third included, so three failures
            // spend 1.5 s sleeping.
            for (int i = 1; i <= 3; i++)
            {


                Responce = IxdaTia.TelmeTec.Cancel_Payment(apiuser, apipassword, paymentRequestCode);




                if (Responce.IsOK)
                {
                    break;
                }
                else
                {
                    if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                    {
                        Albeno.Pos.Logger.Log.InfoFormat("Method LoyaltyCardCancelPayment has failed in its attempt no: {0}, [paymentRequestCode]: {1}", i, paymentRequestCode);
                    }


                    System.Threading.Thread.Sleep(500);
                }
            }

            LoyaltyCardCancelPaymentResponse callResult = LoyaltyCardCancelPaymentResponseConverter.Convert(Responce);

            return callResult;
        }


        /// <summary>
        /// Shows a progress window, requests the account for the stored number with the
        /// identification code and maps the reply. It returns true on success and for 500, 408 and
        /// 503 and for a 200 failure with status -20999, so the sale can go on without a balance;
        /// it returns false for no reply, other 200 failures, 401 and any other status.
        /// </summary>
        private bool GetCardInfo(Albeno.Pos.UI.IScanInputOnPromptSpecial parser)
        {

            // Uses the code set by Identify or IdentifyReceiptRecover, so one of them runs first.
            string transactionCodeSuperCard = this.transactionCode;

            this.messageGUI = string.Empty;


            Rectangle screenBounds = Screen.FromControl(owner).Bounds;
            Point screenCenter = new Point(screenBounds.Width / 2 - 240, screenBounds.Height / 2 - 120);

            WaitProgress wait = WaitProgress.Show("PRIJAVA SUPER KARTICE U TOKU...MOLIM SAČEKAJTE",
                                        screenCenter,
                                            (int)(this.configuration.TimeOutMillisec / 1000),
                                            0f,
                                            100,
                                            new Point(365, 5),
                                            new Point(132, 5),
                                            Fonts.Bold8,
                                            Fonts.Regular8);
            wait.StartUp();

            // LoyaltyCardInfo catches its own exceptions and returns null, so the window below is
            // closed even when the call fails.
            this.cardInfoResponce = this.LoyaltyCardInfo(this.configuration.ApiUser, this.configuration.ApiPassword, parser, transactionCodeSuperCard);

            wait.SpeedUp();
            wait.Hide();
            wait.Close();

            // No reply only logs; messageGUI stays empty, so the user sees nothing unless the
            // exception box was shown.
            if (this.cardInfoResponce == null)
            {
                if (Albeno.Pos.Logger.Log.IsInfoEnabled)
                {
                    Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card info responce /no reply/: {0}", parser.Buffer);
                }

                return false;
            }


            // A failed reply logs the status name and description when a status exists.
            if (!this.cardInfoResponce.IsOK)
            {
                string errorCodeMsg = string.Empty;
                if (this.cardInfoResponce.Status != null)
                {
                    errorCodeMsg = this.cardInfoResponce.Status.description ?? string.Empty;
                    // Two line breaks before the description and TrimEnd after it, so an empty
                    // description gives "".
                    errorCodeMsg = "\n\n" + errorCodeMsg;
                    errorCodeMsg = errorCodeMsg.TrimEnd();
                    Albeno.Pos.Logger.Log.InfoFormat("Error card info responce number: {0} name: {1}  description: {2}",parser.Buffer,
                                                                                                this.cardInfoResponce.Status.name, this.cardInfoResponce.Status.description);
                }
                else
                {
                    Albeno.Pos.Logger.Log.InfoFormat("Error on loyalty Super card info responce /null Responce.Status/: {0}", parser.Buffer);
                }


                if (this.cardInfoResponce.HttpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    // For a 200 failure the upper-cased description is shown when present, and a
                    // fixed text when it is empty.
                    this.messageGUI = errorCodeMsg.Length > 0 ? errorCodeMsg.ToUpper() : "NEISPRAVAN BROJ SUPER KARTICE";
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", parser.Buffer);
                    // Status -20999 passes as success although the message is still set for the
                    // user.
                    if (this.cardInfoResponce.Status != null && this.cardInfoResponce.Status.statusId == -20999)
                    {
                        return true;
                    }

                    return false;
                }
                if (this.cardInfoResponce.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    this.messageGUI = "NEISPRAVNA AUTORIZACIJA ZAHTEVA /greška 401/" + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", parser.Buffer);
                    return false;
                }
                // A 500 returns true: the sale goes on, and the message says so.
                if (this.cardInfoResponce.HttpStatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    this.messageGUI = "* INTERNA GREŠKA SERVERA /greška 500/\n" +
                                    "PROCES KUPOVINE/NAPLATE SE NASTAVLJA UZ NEMOGUĆNOST ISKORIŠĆENJA BODOVA (NIJE DOSTUPAN SALDO)" +
                                    errorCodeMsg;

                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", parser.Buffer);
                    return true;
                }

                // A 408 is handled like the 500 case.
                if (this.cardInfoResponce.HttpStatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    this.messageGUI = "* TIMEOUT PREDVIDJEN ZA PRIJAVU KARTICE ISTEKAO /greška 408/\n" +
                                      "PROCES KUPOVINE/NAPLATE SE NASTAVLJA UZ NEMOGUĆNOST ISKORIŠĆENJA BODOVA (NIJE DOSTUPAN SALDO)" +
                                        errorCodeMsg;

                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", parser.Buffer);
                    return true;

                }

                // A 503 returns true here, whereas SetTransaction and ReverseTransaction return
                // false for it.
                if (this.cardInfoResponce.HttpStatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                {
                    this.messageGUI = "* SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN /greška 503/" + errorCodeMsg;
                    Albeno.Pos.Logger.Log.InfoFormat(this.messageGUI + ": {0}", parser.Buffer);
                    return true;
                }

                // Other failing statuses get the generic message, which is not logged, and false.
                this.messageGUI = "SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN" + errorCodeMsg;
                return false;
            }


            return true;
        }



        /// <summary>
        /// Requests the account with this.cardNumber rather than the parser buffer, and with the
        /// parser's QR data, logs the scan, then converts by the reply's runtime type, V3 first,
        /// then V2, then the base form; any exception is shown in a box and gives null.
        /// </summary>
        private ILoyaltyCardInfoResponse LoyaltyCardInfo(string tbApiUser, string tbApiPassword, Albeno.Pos.UI.IScanInputOnPromptSpecial parser, string tbTransactionCode)
        {
            try
            {

                IxdaTia.TelmeTec.ResponseAccountInfo Responce = IxdaTia.TelmeTec.Account_Info(tbApiUser, tbApiPassword,
                                                                                                               this.cardNumber, tbTransactionCode, false, parser.QR_DATA, null);
                // The scan is logged with 0 and the raw buffer only after the service call
                // returned without throwing.
                this.logOnPos.LoyaltyScan(0, parser.Buffer);



                if (Responce is IxdaTia.TelmeTec.ResponseAccountInfoV3)
                {
                    return LoyaltyCardInfoResponseConverter.ConvertV3((IxdaTia.TelmeTec.ResponseAccountInfoV3)Responce);
                }
                else if (Responce is IxdaTia.TelmeTec.ResponseAccountInfoV2)
                {
                    return LoyaltyCardInfoResponseConverter.ConvertV2((IxdaTia.TelmeTec.ResponseAccountInfoV2)Responce);
                }
                else
                {
                    return LoyaltyCardInfoResponseConverter.Convert(Responce);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Identifies a card from input that is already parsed, with no dialog and no parser or
        /// regex checks: it takes the buffer and QR data, strips spaces, builds a new code, looks
        /// the card up and returns the message, which is empty on a clean success. Unlike Identify,
        /// it does not clear the stored replies first.
        /// </summary>
        public string IdentifyReceiptRecover(Albeno.Pos.UI.IScanInputOnPromptSpecial idCard)
        {
            this.cardNumber = idCard.Buffer;
            this.QR_DATA = idCard.QR_DATA;

            // Spaces are removed from the stored number that LoyaltyCardInfo sends, while
            // GetCardInfo's logs still show the raw buffer.
            this.cardNumber = Albeno.Pos.SCO.Configuration.InputBufferRemoveSpaces(this.cardNumber);
            this.messageGUI = string.Empty;

            // Uses the current receipt number and the current time, as Identify does.
            this.transactionCode = WebLoyaltySuperCardConfiguratorHelper.GetTransactionCodeSuperCard(this, this.host.User.Point.Sector.Id, this.host.PosNumber, this.host.User.Point.Receipt, DateTime.Now);

            if (Albeno.Pos.Logger.Log.IsInfoEnabled)
            {
                Albeno.Pos.Logger.Log.InfoFormat("Identifying loyalty Super card recovery: {0}", this.cardNumber);
            }

            if (this.GetCardInfo(idCard))
            {
                // Shows the masked tag only when the lookup returned true.
                this.OnDisplayLabel(true);

                if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                {
                    Albeno.Pos.Logger.Log.DebugFormat("Loyalty Super card recovery: {0} has been identified successfully.", this.cardNumber);
                }
            }
            else
            {
                Albeno.Pos.Logger.Log.Debug(string.Format("Loyalty Super card recovery:  {0} identification has failed.", this.cardNumber));
            }

            // Returns messageGUI as GetCardInfo left it; it can be non-empty even after a
            // successful lookup, for example for 500 or 408.
            return MessageGUI;
        }

        // Uredjaj prilikom obrade vraca QR kod
        private IxdaTia.TelmeTec.QRData QR_DATA = null;

        /// <summary>
        /// There is no activation step for this card, so it reports success.
        /// </summary>
        public bool ActivateCard()
        {
            return true;
        }

        public string CardNumber
        {
            get
            {
                return this.cardNumber;
            }
        }

        /// <summary>
        /// Wraps the QR data from the last identification, which is null after a reset or a
        /// cancelled Identify.
        /// </summary>
        public ILoyaltyCardDataRetrieve RetrieveData()
        {
            return new SuperCardQrCodeRetrieve(QR_DATA);
        }

        /// <summary>
        /// Drops the card and both replies and hides the tag; afterwards SetTransaction returns
        /// true without a call, and DoGenerateVReceipt finds nothing to generate.
        /// </summary>
        public void DeactivateLoyaltyCardResponse()
        {
            this.cardInfoResponce = null;
            this.cardSetTransactionResponce = null;
            this.cardNumber = string.Empty;
            this.QR_DATA = null;
            this.OnDisplayLabel(false);
        }

        public ILoyaltyCardInfoResponse LoyaltyCardInfoResponse
        {
            get
            {
                return this.cardInfoResponce;
            }
        }

        /// <summary>
        /// Returns a new default-constructed instance on every read.
        /// </summary>
        public LoyaltyDiscounts LoyaltyDiscounts
        {
            get
            {
                return new LoyaltyDiscounts();
            }
        }

        public LoyaltyCardSetTransactionResponse LoyaltySetTransactionResponse
        {
            get
            {
                return this.cardSetTransactionResponce;
            }
        }

        public string MessageGUI
        {
            get
            {
                return this.messageGUI;
            }
        }

        public ILoyaltyCardConfiguration Configuration
        {
            get
            {
                return this.configuration;
            }
        }

        #region Virtual Receipt

        /// <summary>
        /// Joins the names of payments flagged Common with commas, removes the trailing comma and
        /// cuts the result to 40 characters. Example: Cash and Card give "Cash,Card", and a
        /// 50-character join keeps its first 40.
        /// </summary>
        private string GetPaymentsInfo(IList<PDFVReceiptPayment> payments)
        {
            string stringOfPayments = string.Empty;
            foreach (PDFVReceiptPayment item in payments)
            {
                if (item.PdfVReceiptPaymentFlag == PDFVReceiptPaymentFlag.Common)
                {
                    stringOfPayments = stringOfPayments + item.NameLanguage + ",";
                }
            }
            try
            {
                stringOfPayments = stringOfPayments.TrimEnd(',');
                if (stringOfPayments.Length > 40)
                {
                    stringOfPayments = stringOfPayments.Substring(0, 40);
                }
                return stringOfPayments;
            }
            catch
            {
                return stringOfPayments;
            }
        }


        /// <summary>
        /// Decides whether to build a virtual receipt: true when the account reply's helper asks
        /// for one, or else the set-transaction helper does; failing both, with offline generation
        /// on and a failed set transaction, true for 500, 408 and 503 and for a 200 with status
        /// -20999. A missing reply or helper makes each check false through its catch.
        /// </summary>
        private bool DoGenerateVReceipt(bool generateOffLine)
        {
            bool cardInfoResponceGenerateVR = false;

            try
            {
                cardInfoResponceGenerateVR = this.cardInfoResponce.VirtualReceiptHelper.GenerateVR;
            }
            catch
            {
                cardInfoResponceGenerateVR = false;
            }

            bool cardSetTransactionResponceGenerateVR = false;
            try
            {
                // The set-transaction flag is read only when the account flag is false; the final
                // OR gives the same answer either way.
                if (cardInfoResponceGenerateVR == false)
                {
                    cardSetTransactionResponceGenerateVR = this.cardSetTransactionResponce.VirtualReceiptHelper.GenerateVR;
                }
            }
            catch
            {
                cardSetTransactionResponceGenerateVR = false;
            }

            try
            {
                // Offline case, reached only when neither helper asked for a receipt and the set
                // transaction did not succeed.
                if (cardInfoResponceGenerateVR == false &&
                    cardSetTransactionResponceGenerateVR == false &&
                    generateOffLine &&
                    this.cardSetTransactionResponce.IsOK == false)
                {


                    if (this.cardSetTransactionResponce.HttpStatusCode == System.Net.HttpStatusCode.OK)
                    {

                        // Same -20999 status that GetCardInfo lets through as success.
                        if (this.cardSetTransactionResponce.Status.statusId == -20999)
                        {
                            return true;
                        }
                    }

                    if (this.cardSetTransactionResponce.HttpStatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        return true;
                    }

                    if (this.cardSetTransactionResponce.HttpStatusCode == System.Net.HttpStatusCode.RequestTimeout)
                    {
                        return true;

                    }

                    if (this.cardSetTransactionResponce.HttpStatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    {
                        return true;
                    }


                }
            }
            catch
            {
                cardSetTransactionResponceGenerateVR = false;
            }

            return cardInfoResponceGenerateVR || cardSetTransactionResponceGenerateVR;
        }

        /// <summary>
        /// Builds an empty receipt (blank card and sector, total 0, points "0", a random GUID),
        /// sets the generator up with default settings and a dummy host, and generates one PDF
        /// whose result is not used.
        /// </summary>
        private void VirtualReceiptInitialization()
        {
            PDFVReceiptAdditionalInfo pDFVReceiptAdditionalInfo = new PDFVReceiptAdditionalInfo();
            pDFVReceiptAdditionalInfo.LoyaltyCardNumber = string.Empty;
            pDFVReceiptAdditionalInfo.SectorId = string.Empty;
            pDFVReceiptAdditionalInfo.SectorName = string.Empty;
            pDFVReceiptAdditionalInfo.ReceiptTotal = 0;
            pDFVReceiptAdditionalInfo.LoyaltyPoint = "0";
            pDFVReceiptAdditionalInfo.GUIDReceipt = Guid.NewGuid();
            GenerateReceiptStringCollection generateReceiptStringCollection = new GenerateReceiptStringCollection();
            PDFVReceipt pDFVReceipt = generateReceiptStringCollection.InitStringCollection();
            pDFVReceipt.AdditionalInfo = pDFVReceiptAdditionalInfo;
            // The dummy host and default configuration let the generator run before any real sale
            // exists.
            PDF_V1.Configuration(string.Empty, new VReceiptConfiguration(), new VReceiptHelper(new ESIR_API.Hosts.HostDummy()));
            PDF_V1.Init(pDFVReceipt,new Draft(),null);
            PDF_V1.OnGeneratePdf2Base64();
        }
        /// <summary>
        /// Builds a PDF for the finished sale and archives it through the service. It returns true
        /// without doing anything for a zero total, for a storage type other than ForResponceFormat
        /// or WhenResponceFormatEmpty (or when reading it throws), or when DoGenerateVReceipt says
        /// no; otherwise it returns the service's OK flag.
        /// </summary>
        public bool VirtualReceipt(Draft draft, Albeno.Pos.Hosts.Host host, Albeno.Pos.LoyaltyWeb.IVReceiptConfiguration VReceiptConfiguration, Albeno.Pos.LoyaltyWeb.VReceiptHelper vReceiptHelper)
        {
            if (draft.Items.Total == 0)
                return true;


            try
            {
                // Only these two storage types go on; all others count as nothing to do and return
                // true.
                if (!(VReceiptConfiguration.StorageType == VReceiptStorageType.ForResponceFormat || VReceiptConfiguration.StorageType == VReceiptStorageType.WhenResponceFormatEmpty))
                {
                    return true;
                }
            }
            catch
            {
                return true;
            }

            // GenerateOffLine lets a failed but pending set transaction still produce a receipt.
            bool generateVrecipt = DoGenerateVReceipt(VReceiptConfiguration.GenerateOffLine);
            if (!generateVrecipt)
            {
                return true;
            }

            this.logOnPos.ActionLog("[START GENERISANJE VIRTUELNOG RACUNA]", 70, ILogOnPosType.MLP_GENERATE_VRECEIPT_PDF_START);

            // The wait window is closed in the finally block even when building or sending throws.
            Wait wait = Wait.Show("GENERISANJE VIRTUELNOG RAČUNA U TOKU...");
            IxdaTia.TelmeTec.ResponseSetVirtualReceiptBill Responce = null;
            try
            {


            PDFVReceiptAdditionalInfo additionalInfo = new PDFVReceiptAdditionalInfo();

            // The unmasked stored card number goes into the receipt and, through the replica, into
            // the pan metadata.
            additionalInfo.LoyaltyCardNumber = this.cardNumber;

            additionalInfo.SectorId = host.User.Point.Sector.Id.ToString();
            additionalInfo.SectorName = host.User.Point.Sector.Name;

            additionalInfo.ReceiptTotal = draft.Items.Total;

            // Points come from the set-transaction helper, truncated by the int cast, so 12.7
            // becomes "12".
            additionalInfo.LoyaltyPoint = ((int)this.cardSetTransactionResponce.VirtualReceiptHelper.LoyaltyPoints).ToString();

            additionalInfo.GUIDReceipt = draft.GuidHeaderReceipt;

            GenerateReceiptStringCollection generateReceiptStringCollection = new GenerateReceiptStringCollection();

            // Receipt copy built from the draft and host; its receipt info and payments feed both
            // the PDF and the metadata below.
            var replica = generateReceiptStringCollection.SetStringCollection(draft, host);


            replica.AdditionalInfo = additionalInfo;

            // The shared generator is set up again for this card and these settings before Init,
            // replacing the empty set-up from the constructor.
            this.PDF_V1.Configuration(this.cardNumber, VReceiptConfiguration, vReceiptHelper);

            this.PDF_V1.Init(replica, draft, host);

            MemoryStreamError PdfBase64 = this.PDF_V1.OnGeneratePdf2Base64();
            this.logOnPos.ActionLog("[STOP GENERISANJE VIRTUELNOG RACUNA]", 71, ILogOnPosType.MLP_GENERATE_VRECEIPT_PDF_STOP);

            string cardNumber = replica.AdditionalInfo.LoyaltyCardNumber;

            string receiptNumber = replica.ReceiptInfo.ReceiptNo;

            DateTime receiptDate = replica.ReceiptInfo.ReceiptDateTime;
            // Both times use a sortable local format; the receipt time comes from the copy and the
            // transaction time from the current time.
            string transactionDate = receiptDate.ToString(@"yyyy-MM-ddTHH:mm:ss");
            string transactionTime = DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss");

            string storeId = replica.AdditionalInfo.SectorId;
            string storeName = replica.AdditionalInfo.SectorName;
            // Four decimals with a comma separator whether the culture uses a point or a comma:
            // 1234.5 gives "1234,5000", and 0.5 gives ",5000" because '#' prints nothing before
            // the separator.
            string receiptAmount = replica.AdditionalInfo.ReceiptTotal.ToString("#.0000");

            receiptAmount = receiptAmount.Replace('.', ',');

            string loyaltyPoint = replica.AdditionalInfo.LoyaltyPoint;


            // Only payments flagged Common are listed, up to 40 characters.
            string payments = GetPaymentsInfo(replica.Payments);

            // The document id is the transaction code from the set-transaction helper, which links
            // the archived PDF to that transaction.
            string dataId = this.cardSetTransactionResponce.VirtualReceiptHelper.TransactionCode;

            // Zero milliseconds and the local offset at each time are appended to local times.
            transactionDate = transactionDate + ".000" + receiptDate.ToString("zzz");

            transactionTime = transactionTime + ".000" + DateTime.Now.ToString("zzz");




            this.logOnPos.ActionLog("[START SLANJE VIRTUELNOG RACUNA KA MPC]", 72, ILogOnPosType.MLP_SEND_VRECEIPT_PDF_START);

            // A single archive request holds the base64 PDF and the metadata; receipt_type is "2",
            // transaction_type is "LPC", and slip_id repeats the receipt number.
            List<IxdaTia.TelmeTec.ARCHIVE_DOCUMENT_REQUEST> Items = new List<IxdaTia.TelmeTec.ARCHIVE_DOCUMENT_REQUEST>() {
                new IxdaTia.TelmeTec.ARCHIVE_DOCUMENT_REQUEST{document_id= dataId,
                                                                                       data="",
                                                                                       document_file = new  IxdaTia.TelmeTec.ARCHIVE_DOCUMENT_FILE_INPUT()
                                                                                       {
                                                                                         type = "application/pdf",
                                                                                         encoding = "base64",
                                                                                         data = PdfBase64.Data
                                                                                       },
                                                                                       metadata = new System.Collections.Generic.Dictionary<string, string>()
                                                                                       {
                                                                                           {"mpay:pan", cardNumber},
                                                                                           {"mpay:receipt_id", receiptNumber},
                                                                                           { "mpay:receipt_type", "2"},
                                                                                           {"mpay:receipt_created",transactionDate},
                                                                                           {"mpay:store_id",storeId },
                                                                                           {"mpay:store_name",storeName },
                                                                                           {"mpay:receipt_amount",receiptAmount },
                                                                                           { "mpay:credit_points",loyaltyPoint},
                                                                                           {"mpay:payment_type",payments},
                                                                                           { "mpay:transaction_type", "LPC"},
                                                                                           {"mpay:transaction_time",transactionTime },
                                                                                           {"mpay:slip_id",replica.ReceiptInfo.ReceiptNo}
                                                                                       }
                                                                                    }
            };

            // Error details are requested only for the ForResponceFormat storage type.
            bool includeErrorDetails = VReceiptConfiguration.StorageType == VReceiptStorageType.ForResponceFormat;

            Responce = IxdaTia.TelmeTec.SET_VIRTUAL_RECEIPT_BILL(this.configuration.ApiUser, this.configuration.ApiPassword, Items, includeErrorDetails);
            }
            catch (Exception ex)
            {
                // An exception is logged and leaves Responce null, which makes the method return
                // false.
                Albeno.Pos.Logger.Log.InfoFormat("Error on virtual receipt: {0}", ex.Message);
            }
            finally
            {
                wait.Hide();
                wait.Close();
            }

            // Only the service's OK flag is returned, or false when there is no response. The PDF
            // result's own error state is not checked here.
            bool resultOperation = Responce != null && Responce.IsOK;


            // The stop entry is logged whether or not the sending succeeded.
            this.logOnPos.ActionLog("[STOP SLANJE VIRTUELNOG RACUNA KA MPC]", 73, ILogOnPosType.MLP_SEND_VRECEIPT_PDF_STOP);

            return resultOperation;
        }
        #endregion
    }
}
