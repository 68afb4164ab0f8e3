/*
 * Holds the Master form's fields and constructor, together with the flows for idle logoff, loyalty
 * activation, payment and end-of-transaction reset. The constructor creates the controls, builds a
 * Host that gets this form as its discount performer and reporter, sets up the receipt modifiers
 * manager and the additional buttons, and then starts the SCO server. ProcessPayment builds a
 * trial draft and applies modifiers and checks to it, then opens the payment dialog. It then
 * rebuilds the draft with the chosen payments and closes the bill. It ends in either ResetControls
 * or a rollback. ResetControls and ResetBillDiscountChoice clear per-transaction state, including
 * the answers that the Ask methods keep in their parameter objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Albeno.Ixnenor.Cs300.Core;
using Albeno.Commons.Binary;
using Albeno.Pos.Configuration;
using Albeno.Pos.Costumers;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.Scales;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms.Restricted;
using Albeno.Pos.UI.Graphics;
using ESIR_API;
using log4net;
using Microsoft.Win32;
using MITAVEL;
using Newtonsoft.Json;
using Albeno.Pos.CardsServer;
using Albeno.Pos.DocumentCapture;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        #region Members

        private readonly Tariffs tariffs = new Tariffs();
        private readonly IPosConfiguration posConfiguration;
        /// <summary>
        /// Normally the form itself; ProcessPayment points it at the payment dialog's buffer while
        /// that dialog is open, then sets it back to this.
        /// </summary>
        private Base buffer;
        private IFiscal fiscal;
        private readonly Host host;
        private bool partner;
        private Reader readerPrimary;
        private Reader readerSecondary;
        private ReaderQR readerQR;
        private bool rightDelete;
        private bool rightHolds;
        private bool rightForcedDiscountItems;
        private IPosTerminal posTerminal;
        private Scale scale;
        private readonly ReceiptModifiersManager receiptModifiersManager;
        private BizerbaCs300 checkoutScale;
        private bool shutdownAfterPayment;
        private string agentIp;
        private ILoyaltyCardValidator loyaltyCardValidator;
        private readonly ILoyaltyCardValidator externalLoyaltyCardValidator;
        private readonly AdditionalButtonsController buttonsController;
        /// <summary>
        /// Set to null when a payment is cancelled and in ResetControls, so point items never carry
        /// over into the next receipt.
        /// </summary>
        private IList<PointItem> pointItems;
        private Notificator ntfy;
        private DiscountForcedConfigurationCollection discountForcedParametersCollection;
        private LabelAlertFrame labDisplayChange;
        private IFraudManagementProxy fraudManagementProxy;
        private EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel;
        private IExceptionalItemsOnReceipt giftCardExceptionalItemsOnReceipt;
        private ILoyaltySuperCardRedeemOffer ILoyaltySuperCardRedeemOffer;
        private ICardForm cardFormInfo;
        private ISecondaryDisplay secondaryDisplay;
        private IClerkAnalytics ClerkAnalytics;
        private IPackaging packaging;
        private IOldSessionCheck oldSessionCheck;
        private IFiscalWriterManager fiscalWriterManager;
        private IFraudMConfiguration fraudMConfiguration;
        private IFiscalsWrapper fiscalsWrapper;
        private TrainingModeFiscalType trainingMode;
        private bool noVoidItemsOnReceipt;
        private IInvoiceRequestParametersBuilder invRequestParametersBuilder;
        /// <summary>
        /// This and the next two parameter objects hold the answers cached by
        /// AskForManualBillDiscount, AskForBuffer and AskForCount; ResetBillDiscountChoice replaces
        /// all three.
        /// </summary>
        private ManualChoiceParameters billDiscountChoice;
        private GetBufferParameters getStringBufferParameters;
        private GetCountDiscountParameters getCountDiscountParameters;
        private LabelAlertFrame labDisplayInfo;
        private ProfitAppRequestType profitAppHelper;
        private bool onFirstEnd;
        private CompanyData company;
        /// <summary>
        /// Set to true once a trial draft passes the unused-barcode check and applies payments; set
        /// back to false when the payment dialog is cancelled or the deposit fails.
        /// </summary>
        private bool unusedBarcodesChecked;
        private bool unusedBarcodeChoice;
        private ICardsServerResult cardsServerResult;
        private LogOnPosShortCutInput logShortCutInput;
        private System.Windows.Forms.Panel maxPanel;
        private UbpPayerHelper ubpPayerHelper;
        private SelfScanHeader ssHeader;
        private ReceiptRecord recordgetItemDetails;
        private ReceiptItem receiptItemgetItemDetails;
        private bool IS_ERROR_TRANSACTION_FINISHED_CALLBACK;
        private Paids paidsSCO;
        private bool IS_MANUAL_PERFORM_PAYMENT;
        private int AmountVoucher;
        private bool IS_VOID_TRANSACTION;
        private bool isPreparePaymentSCO;
        private MITAVEL.ScoListener ScoListener;
        private int PORT_MAIN;
        private int PORT_CANCEL;
        private int PORT_POSEVENTS;
        private int PORT_CANCELPOSEVENTS;
        private IPEndPoint[] ipPoints;
        private NetworkStream[] nwStream;
        private TcpListener TcpServerListenerMAIN;
        private TcpListener TcpServerListenerCANCEL;
        private TcpListener TcpServerListenerPOSEVENTS;
        private TcpClient TcpClientListenerMAIN;
        private TcpClient TcpClientListenerCANCEL;
        private TcpClient TcpClientListenerPOSEVENTS;
        private IPEndPoint ipPointMain;
        private IPEndPoint ipPointCancel;
        private IPEndPoint ipPointPosEvents;
        private IPEndPoint ipPointCancelPosEvents;
        private SignOnResponce signOnResponce;
        private startTransactionResponce startTransactionResponce;
        private getItemsDetailsResponce getItemsDetailsResponce;
        private ResponceGetStatus ResponceGetStatus;
        private string mstrMessage;
        private string mstrResponse;
        private byte[] bytesSent;
        private transactionFinishedData transactionFinishedDataEnd;
        private ItemEntry[] itemEntryAddItems;
        private TextEntry[] textEntryAddItems;
        private decimal amountAddItems;
        private decimal amountTender;
        private decimal amountPayedSoFar;
        private Transaction openTransactionLoyalty;
        private SynchronizationContext syncContext;
        private TransactionCollectionSCO transactionCollectionSCO;

        /// <summary>
        /// Fields from here on start with empty or no-op implementations, so calls on them work
        /// before any configuration replaces them; ResetControls puts documentOnReceipt back to its
        /// none implementation after every transaction.
        /// </summary>
        private IDiscountReportAssistant isReportShown = new DiscountReportAssistant();
        private IList<CouponDiscount> pointItemsCouponDiscount = new List<CouponDiscount>();
        private ReceiptCopyOutput flagCashAccount = new ReceiptCopyOutput();
        private IQuantityControler quantityControler = new QuantityControlerNull();
        private IDocumentOnReceipt documentOnReceipt = new DocumentOnReceiptNone();
        private IVReceiptConfiguration VReceiptConfiguration = new VReceiptConfiguration();
        private IPrintViaServiceConfiguration printViaServiceConfiguration = new PrintViaServiceConfigurationNone();
        private ILogOnPos logOnPos = new LogOnPosNone();
        /// <summary>
        /// ProcessPayment replaces this with the returned goods reported by the payment dialog and
        /// copies it onto the final draft.
        /// </summary>
        private SetBacksReturnedGoods backsReturnedGoods = new SetBacksReturnedGoods();
        private IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration = new OnLineFiscalizeConfigurationNone();
        private PartnersProxy partnerProxy = new PartnersProxy();
        private ESIR_API.Hosts.IServer serverEsir = new ESIR_API.Hosts.HostDummy();
        private ILoyaltyButtonChoiceModifier loyaltyButtonChoiceModifier = new LoyaltyButtonChoiceModifier();
        private IStartLifeManage cardInfoStartLife = new StartLifeManageNull();
        private IDraftPropertyItemsReceiptsStatisticsBuild draftPropertyItems = new DraftPropertyItemsReceiptsStatisticsNull();
        private IExternalAppConfigurator externalAppSetup = new NonExternalAppConfigurator();
        private PromptMasterBufferValidator promptMasterBufferValidator = new PromptMasterBufferValidator();
        private IButtonLayoutHelper buttonLayoutHelper = new ButtonLayoutHelperInit();
        private IPromptOnSpecial specials = new MasterPromptOnDefault();
        private SelfScanItemsCollection selfScanItemCollection = new SelfScanItemsCollection();
        private string errorCoverSCO = string.Empty;
        private string ERROR_FINISHED_TRANSACTION_VAUCHERS = string.Empty;
        private string error_loyalty_ZA_CALLBACK = string.Empty;
        private string error_loyalty_result = string.Empty;
        private ResponceSendFiskalAuthdata ResponceaddItemData = new ResponceSendFiskalAuthdata();
        private NcrScoItemCollection ncrScoItemCollection = new NcrScoItemCollection();
        private NcrPeriodicalReport NcrPeriodicalReport = new NcrPeriodicalReport();
        private string IP_ADDRESS = string.Empty;
        private string PASSWORD_SCO = string.Empty;
        private object[] emptyObjectJSON = new object[0];
        private ItemEntry[] emptyItemEntryJSON = new ItemEntry[0];
        private TenderEntry[] emptyTenderEntryJSON = new TenderEntry[0];
        private TextEntry[] emptyTextEntryJSON = new TextEntry[0];
        private string[] emptystringJSON = new string[0];
        private ItemDetails ItemDetails = new ItemDetails();
        private getItemsDetailsResponceData getItemsDetailsResponceData = new getItemsDetailsResponceData();
        private string returnValue = string.Empty;
        private string returnValueAddItems = string.Empty;
        private string returnValueAddTender = string.Empty;
        private List<PaymentTypeSCO> PaymentTypeAmount = new List<PaymentTypeSCO>();
        private TextEntry _TextEntryLoyalty = new TextEntry();
        private MessageJSON messageLoyalty = new MessageJSON();
        private TextEntry _TextEntryCoupon = new TextEntry();
        private MessageJSON messageCoupon = new MessageJSON();

        /// <summary>
        /// Controls that InitializeComponent creates; the constructor and every handler below
        /// assume they already exist.
        /// </summary>
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel pageStart;
        private System.Windows.Forms.Panel holderStart;
        private Controls.Button buttonExit;
        private Controls.Button buttonReports;
        private Controls.Button buttonLocal;
        private Controls.TextInput textInputStart;
        private Controls.Digits digitsStart;
        private Controls.Groups groupsMaster;
        private Controls.Shortcuts shortcutsMaster;
        private System.Windows.Forms.Panel holderMaster;
        private Controls.Receipts receiptsMaster;
        private Controls.Prompt promptMaster;
        private Controls.Digits digitsMaster;
        private Controls.Button buttonVoid;
        private Controls.Push pushReceiptList;
        private Controls.Button buttonAdditional;
        private Controls.Button buttonSearchTradeItems;
        private Controls.Button buttonSearchCovers;
        private Controls.Button buttonDrawer;
        private Controls.Button buttonPayments;
        private Controls.Button buttonDiscount;
        private Controls.Button buttonLoyalty;
        private Controls.Button buttonCash;
        private Controls.Button buttonPricesStart;
        private Controls.Cash cashMaster;
        private System.Windows.Forms.Panel holderSecond;
        private System.Windows.Forms.Panel holderFirst;
        private System.Windows.Forms.PictureBox pictureWait;
        private Controls.Button buttonLpfrInfo;
        private System.ComponentModel.IContainer components;
        #endregion

        public Master(IPosConfiguration _posConfiguration)
        {
            // Must run first, because every following line uses controls that this call creates.
            InitializeComponent();
            posConfiguration = _posConfiguration;
            // The form is passed for five parameters because it implements the manual bill
            // discount, discount report, point items and count/buffer discount interfaces that
            // Host calls back into.
            host = new Host(posConfiguration, this, this, this, this, this);

            // Caps the start-screen input at 15 characters.
            textInputStart.MaximalLength = 15;

            // Ties each digit pad to the input it types into: the start pad feeds the start text
            // input, and the master pad feeds the prompt.
            digitsStart.Owner = textInputStart;
            digitsMaster.Owner = promptMaster;

            // The manager needs the host, so it is created only after host exists; the receipts
            // control then uses it as its acceptors manager.
            receiptModifiersManager = new ReceiptModifiersManager(host);
            receiptsMaster.AcceptorsManager = receiptModifiersManager;

            // Puts the per-transaction state into the same empty state that ResetControls leaves
            // behind, so the first transaction starts as later ones do.
            shutdownAfterPayment = false;
            pointItems = null;
            pointItemsCouponDiscount.Clear();
            ResetBillDiscountChoice();
            // The loyalty validator gets this form and the host; the external validator is
            // readonly and is fixed for the life of the form.
            loyaltyCardValidator = new LoyaltyLoyaltyCardValidator(this, host,
                                                                   new LoyaltyCardConfigurator());

            externalLoyaltyCardValidator = new ExternalLoyaltyCardValidator(this);
            buttonsController = new AdditionalButtonsController(this, posConfiguration);

            // Buttons that need a receipt, a card or a partner start disabled; features that are
            // off by default are hidden instead. Coupons and KposCard are both disabled and
            // hidden.
            buttonsController.GetButton(AdditionalButtonType.Reset).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.Hold).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.Card).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.Partner).Enabled = false;

            buttonsController.GetButton(AdditionalButtonType.Coupons).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.Coupons).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.Duplicate).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.WPosSPos).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.KposStatus).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.KposImport).Visible = false;

            buttonsController.GetButton(AdditionalButtonType.KposCard).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.KposCard).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.Display).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.ExternalLoyalty).Visible = false;

            buttonsController.GetButton(AdditionalButtonType.LoyaltyPromoCoupon).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.ForcedDiscountItems).Enabled = false;

            buttonsController.GetButton(AdditionalButtonType.AdministrativeBan).Enabled = false;

            buttonsController.GetButton(AdditionalButtonType.ExportItemsToDocument).Enabled = false;
            buttonsController.GetButton(AdditionalButtonType.EnableDiscountBestBeforeScales).Enabled = false;

            // Created before ScoServerStarter runs and before ResetGlobalReceiptModifiers can pass
            // it to the manager.
            discountForcedParametersCollection = new DiscountForcedConfigurationCollection();
            ScoServerStarter();
            // Starts with the null builder, so invoice request building does nothing until a real
            // builder is assigned.
            invRequestParametersBuilder = new InvoiceRequestParametersBuilderNull();
        }

        /// <summary>
        /// Metoda se poziva kada masina ide na auto-logoff.
        /// </summary>
        private void IdleManager_IdleTimeout(object sender, EventArgs e)
        {
            // Auto-logoff happens only when the current receipt has no items and there are no
            // holds; otherwise the timeout is ignored and the timer is not restarted here.
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
            {
                // A countdown of zero or less logs off at once with no dialog; a positive value,
                // for example 30, shows a countdown dialog first.
                if (IdleManagerContext.Current.CountDown <= 0)
                {
                    OnButtonLogoff(OnButtonLogoffType.Empty);
                }
                else
                {
                    using (CountdownMessage cm = new CountdownMessage(IdleManagerContext.Current.CountDown))
                    {
                        cm.ShowDialog(this);
                        // If the user chooses to continue, the idle timer restarts and no logoff
                        // happens; if the dialog closes any other way, the user is logged off.
                        if (cm.UserWantsToContinue)
                        {
                            IdleManagerContext.Current.Start();
                            return;
                        }
                        OnButtonLogoff(OnButtonLogoffType.Empty);
                    }
                }
            }
        }

        private void receiptsMaster_ArrowDownClicked(object sender, EventArgs e)
        {
            // Scrolls the receipt list one step down; the handler below scrolls it up.
            receiptsMaster.GoDown();
        }

        private void receiptsMaster_ArrowUpClicked(object sender, EventArgs e)
        {
            receiptsMaster.GoUp();
        }

        public void buttonTrainingRestriction_Clicked(object sender, EventArgs e)
        {
            // Skips the message in the designer, where no runtime message can be shown.
            if (DesignMode)
            {
                return;
            }
            MessageAlert.Show(this, EventArgsOnTrainingInfo.Message(e));
        }

        private void LoyaltyDeactivator(string infoMessage)
        {
            // The caller's text comes first and the fixed deactivation notice is appended
            // directly, with no separator, so infoMessage should end with its own spacing or line
            // break.
            MessageAlert.Show(this, string.Format("{0}{1}", infoMessage, "Loyalty kartica koja je ranije prijavljena biće deaktivirana."), Colors.Black,
                              SystemColors.Control, Colors.GrayLight, Colors.Yellow);
            // After the card is deactivated, the loyalty button icon goes back to the default from
            // the choice modifier and self-scan mode is cleared.
            DeactivateLoyalty();
            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
            receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
        }
        #region Methods

        private void ResetReceiptModifiers()
        {
            // Refreshes only the receipt-level modifiers; the global variant below also passes the
            // forced discount configuration collection.
            receiptModifiersManager.RefreshModifiers(receiptsMaster);
        }

        private void ResetGlobalReceiptModifiers()
        {
            receiptModifiersManager.RefreshGlobal(receiptsMaster, discountForcedParametersCollection);
        }

        private void ActivateLoyalty(string identifier)
        {
            // Activates the modifiers for the card and then registers the same validator for super
            // card offers, with this form as the second argument.
            receiptModifiersManager.Activate(identifier, loyaltyCardValidator);
            receiptModifiersManager.RegisterLoyaltySuperCardValidator(loyaltyCardValidator, this);
            // Logs the item count only when the card is entered after items are already on the
            // receipt.
            if (receiptsMaster.Receipt.Items.Count > 0)
            {
                logOnPos.ItemInput("[INFO] [BROJ STAVKI NA RACUNU]: [" + receiptsMaster.Receipt.Items.Count + "] [BROJ LOYALTY KARTICE]: " + identifier, 111,
                receiptsMaster.Receipt.Items.Count, identifier, ILogOnPosType.MLP_LOYALTY_INPUT_CHECK_ITEM);
            }

            // Stores the card identifier on the host's current receipt under the
            // CustomerIdentifier number type; DeactivateLoyalty writes an empty string to the same
            // slot, so the two stay in step.
            Host.ReceiptRecover(host.User.Point.Receipt, identifier, string.Empty, string.Empty, 0, (short)NumbersOnReceiptType.CustomerIdentifier,
                                host.ConnectionString, -1);


        }

        private void DeactivateLoyalty()
        {
            // Coupons added by the card validator are removed before the manager is deactivated.
            RemoveLoyaltyCardValidatorCoupons();
            receiptModifiersManager.Deactivate();
            cardsServerResult = null;
            // The carder is optional, so its card is cleared only when one exists.
            if (host.Carder != null)
            {
                host.Carder.Card = null;
            }
            receiptsMaster.LoyaltyCustomerIdentifier = null;
            // Clears the validator's stored card response and the stored customer identifier, then
            // repaints the receipt so the loyalty data disappears from the screen.
            loyaltyCardValidator.DeactivateLoyaltyCardResponse();
            Host.ReceiptRecover(host.User.Point.Receipt, string.Empty, string.Empty, string.Empty, 0, (short)NumbersOnReceiptType.CustomerIdentifier,
                host.ConnectionString, -1);
            receiptsMaster.Invalidate();
        }

        private void SetReaderQR(bool isQR)
        {
            // With no QR reader configured this does nothing; when one exists, QR mode and letter
            // acceptance are switched together.
            if (readerQR != null)
            {
                readerQR.IsQR = isQR;
                readerQR.AllowAllLetters = isQR;
            }
        }

        /// <summary>
        /// The return value is true when processing stopped after a message or a block (banned
        /// items, a zero total with loyalty, a draft error). It is false when the unused-barcode
        /// check fails or the draft applies no payments. Otherwise it is the ApplyPayments flag of
        /// the last draft built.
        /// </summary>
        private bool ProcessPayment(Keys keysPressed)
        {
            Payment payment = null;
            // Loyalty checks run only when internal cards are configured, a loyalty identifier is
            // set and the receipt has items.
            if (posConfiguration.InternalCards != null &&
                receiptsMaster.LoyaltyCustomerIdentifier != null &&
                receiptsMaster.Receipt.Items.Count > 0)
            {

                // The identifier is parsed as an int here, so this branch expects a numeric
                // loyalty identifier; a positive banned-item count stops payment.
                if (BannedItemsLoyaltyCheck(int.Parse(receiptsMaster.LoyaltyCustomerIdentifier)) > 0)
                {
                    return true;
                }
                // A zero total with an active loyalty card ends processing without opening the
                // payment dialog.
                if (receiptsMaster.Receipt.Total == 0)
                {
                    return true;
                }
            }
            // The first draft is a trial: modifiers are applied to it to get the amount and the
            // payment defaults before any money is taken.
            Draft trialDraft = receiptsMaster.Draft();
            Errors trialError = ModifyDraft(trialDraft, BillClosingType.Normal);

            if (trialError != null)
            {
                Message.Show(this, Strings.List[0], Strings.List[894], trialError.Message);
                return true;
            }

            // When the unused-barcode check declines, the receipt modifiers are reversed so the
            // receipt returns to its state before the modification.
            if (CheckUnusedBarcodes(trialDraft) == false)
            {
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return false;
            }

            if (trialDraft.ApplyPayments == false)
            {
                return false;
            }
            else
            {
                unusedBarcodesChecked = true;
            }

            // A zero deposit is sent through the fiscal device first; payment goes on only if that
            // call returns no error.
            Deposit deposit = new Deposit();
            Errors error = fiscal.Deposit(deposit, 0);
            if (error == null)
            {
                // The device line is a label followed by the live item count left-aligned in 10
                // characters and the total right-aligned in 10. For example, 5 items with 2
                // deleted and a total of 12.5 give "3" padded to 10 and "12.50" right-aligned in
                // 10, using the local number format.
                fiscal.Display(string.Format("{0}{1,-10}{2,10}",
                    Strings.List[118],
                    (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local),
                    trialDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));

                secondaryDisplay.Display((Strings.List[822]).ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local),
                                                    string.Empty, string.Empty, string.Empty, string.Empty,
                                                    /// Izmjena za ispravan prikaz cijene na VFD.
                                                    /// Problem nastaje kod popusta na stavku na racunu.
                                                    trialDraft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                    string.Empty);

                // When the draft has exactly one payment, it is passed to the dialog as a
                // preselection; otherwise the dialog starts with none.
                if (trialDraft.Payments.Count == 1)
                {
                    payment = trialDraft.Payments[0];
                }

                var paids = new PaidsFactory().OnPaids(this, host, posTerminal, fiscal, trialDraft, deposit, fiscal.PaidBorder,
                    fiscal.PaidHeader, receiptModifiersManager.IsActive, GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(trialDraft,
                    host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)), backsReturnedGoods,
                    new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, trialDraft, partnerProxy),
                    profitAppHelper);


                // Input is routed to the dialog's buffer and QR letters are allowed only while the
                // modal dialog is open; both settings are restored right after ShowDialog returns.
                this.buffer = paids.Buffer;
                SetReaderQR(true);
                paids.Start(payment);
                paids.OnShortCutKey(keysPressed);
                paids.ShowDialog(this);
                this.buffer = this;
                SetReaderQR(false);
                // Cash backs, the profit app transaction type and the returned goods are read from
                // the dialog whether or not payment was completed.
                paids.SetCashBacks(trialDraft, this);
                profitAppHelper = paids.CheckProfitAppTransType;
                PaymentCollection result = paids.Result;
                backsReturnedGoods = paids.ReturnedGoods;

                // A null result means the dialog was cancelled; a non-null result holds the
                // payments that were chosen.
                if (result != null)
                {
                    // A fresh draft is built so that the modifiers are applied again with the real
                    // payments attached; trialDraft is reassigned so that the final return
                    // reflects this draft.
                    var trialPayDraft = receiptsMaster.Draft();
                    trialDraft = trialPayDraft;
                    trialPayDraft.Payments = result;

                    // EFT slips are printed as soon as the payments are known, before the draft is
                    // modified again or the bill is closed.
                    EftPaymentPrintSlip.Print(trialPayDraft.Payments, fiscal, 2);

                    trialPayDraft.BacksReturnedGoods = backsReturnedGoods;

                    trialError = ModifyDraft(trialPayDraft, BillClosingType.Normal);
                    if (trialError != null)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[894], trialError.Message);
                        return true;
                    }
                    AskForLoyaltyVoucherIssue(trialPayDraft);

                    bool lithuanianErrorResult = false;
                    trialPayDraft.GiftFree = FreeGift();
                    // CloseBill returns 0 on success; any other value is a string index, and its
                    // sign is dropped for the message lookup. For example, -349 and 349 both show
                    // Strings.List[349].
                    Int32 resultClose = CloseBill(trialPayDraft, true, false, ref lithuanianErrorResult, ref error);

                    if (resultClose == 0)
                    {
                        OnDraft(trialPayDraft);
                        OnSetTransaction(trialPayDraft);

                        ResetControls();
                    }
                    else
                    {
                        // On failure the dialog's transaction is reverted before the error is
                        // shown to the user.
                        paids.RevertTransaction(trialPayDraft, this);
                        Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[resultClose < 0 ? -resultClose : resultClose] + (error != null ? "\n" + error.Message : string.Empty));

                        // Only negative results are logged with the draft.
                        if (resultClose < 0)
                        {
                            Logs(trialPayDraft, "ptr-tot03");
                        }

                        /// Ako je razlog greske ukidanje stampe fiskalnog rn, a vi potvrdite da je stampan onda se sve pocinje ispocetka.
                        if (resultClose == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                        {
                            ResetControls();
                        }
                        // The lithuanianErrorResult flag takes priority: the draft is reset and
                        // the form stays open, while any other negative result closes the form.
                        if (lithuanianErrorResult)
                        {
                            OnDraftReset();
                        }
                        else if (resultClose < 0)
                        {
                            Close();
                        }
                    }
                }
                else
                {
                    // On cancel, packages and per-payment state are undone: displays are blanked
                    // (40 spaces on the fiscal display), point items and discount answers are
                    // cleared, modifiers are reversed and the profit app type is reset.
                    RemovePackages();
                    unusedBarcodesChecked = false;
                    fiscal.Display(new string(' ', 40));
                    secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    pointItems = null;
                    pointItemsCouponDiscount.Clear();
                    ResetBillDiscountChoice();
                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                    paids.CancelCashBacMessageInfo(this);
                    profitAppHelper = ProfitAppRequestType.None;
                }
            }
            else
            {
                unusedBarcodesChecked = false;
                Message.Show(this, Strings.List[0], Strings.List[32], error.Message);
            }

            return trialDraft.ApplyPayments;
        }

        /// <summary>
        /// Postavljanje podrazumijevanih vrijednosti za pocetak nove transakcije na PP.
        /// Metoda se obavezno poziva na kraju transakcije.
        /// </summary>
        private void ResetControls()
        {
            // A failure to finish the receipt document is only shown and logged as a warning; the
            // reset continues anyway.
            Errors error = documentOnReceipt.DocumentFinish(receiptsMaster.Receipt.Total);
            if (error != null)
            {
                MessageAlert.Show(this, string.Format("{0}{1}{1}{2}", Strings.List[877], Environment.NewLine, error.Message));
                Logger.Log.Warn(Strings.List[877] + "... " + error.Message);
            }

            // Per-transaction helpers and flags go back to their defaults before the receipt
            // itself is cleared.
            fraudManagementProxy = null;

            receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
            cardInfoStartLife.Reset();
            buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
            // The receipt is cleared before DeactivateLoyalty runs, so the loyalty cleanup applies
            // to an empty receipt.
            receiptsMaster.Clear();
            digitsMaster.OnReset();
            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
            DeactivateLoyalty();
            receiptModifiersManager.OnReverseClear();
            pointItems = null;
            buttonsController.GetButton(AdditionalButtonType.CashAccount).Pushed = false;
            ResetBottomRightTags();
            profitAppHelper = ProfitAppRequestType.None;
            pointItemsCouponDiscount.Clear();
            ResetBillDiscountChoice();
            EmbassyNonFiscalReset();
            // The document handler goes back to the none implementation, and the stored receipt's
            // FreeField slot is overwritten with an empty string.
            documentOnReceipt = new DocumentOnReceiptNone();
            Host.ReceiptRecover(host.User.Point.Receipt, "", string.Empty, string.Empty, 0, (short)NumbersOnReceiptType.FreeField,
                host.ConnectionString, -1);
            buttonDiscount.Enabled = false;

            // Modifiers are refreshed only when the RefreshOnDiscounts static item equals 1.
            if (host.User.Point.StaticItems.GetInteger(StaticItemType.RefreshOnDiscounts) == 1)
            {
                ResetReceiptModifiers();
            }
            // With online fiscalization, or a fiscal device of type TmSrb, the form is brought to
            // the front and activated again.
            if (fiscal.OnLineFiscalization || fiscal is TmSrb)
            {
                this.BringToFront();
                this.Activate();
            }
            // The idle timer is restarted last, once the form is back in its start state.
            IdleManagerContext.Current.Start();
        }

        private void ResetBillDiscountChoice()
        {
            // Replacing these objects discards the answers cached by AskForManualBillDiscount,
            // AskForBuffer and AskForCount in the previous transaction; the discount report
            // assistant is renewed as well.
            billDiscountChoice = new ManualChoiceParameters();
            getCountDiscountParameters = new GetCountDiscountParameters();
            getStringBufferParameters = new GetBufferParameters();
            isReportShown = new DiscountReportAssistant();

            /// pozivaj samo ako je instanca postavljena
            if (ILoyaltySuperCardRedeemOffer != null)
                ILoyaltySuperCardRedeemOffer.Deactivate(true);
        }

        public bool AskForManualBillDiscount(decimal discountPercent)
        {
            // The operator is asked only when no choice is recorded yet; the decision is then
            // returned as is.
            if (!billDiscountChoice.IsMade)
            {
                // The percent replaces %1 in the prompt, formatted with two decimals in the local
                // full format; for example, 10 becomes 10.00.
                billDiscountChoice.Decision = Permit.Show(this, Strings.List[357], Strings.List[358].Replace("%1", discountPercent.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
            }

            return billDiscountChoice.Decision;
        }

        public IGetBufferDiscountPerformerParameter AskForBuffer()
        {
            if (!getStringBufferParameters.IsMade)
            {
                // The buffer is built from the current StartLife card information the first time
                // it is needed.
                getStringBufferParameters.Buffer = StringBufferParametersConverter.Convert(cardInfoStartLife);
            }

            return getStringBufferParameters.Buffer;
        }

        public decimal AskForCount(IGetBufferDiscountPerformerParameter buffer, decimal totalReceipt)
        {
            // A new amount is requested only when no count is recorded yet; otherwise the stored
            // count is returned.
            if (!getCountDiscountParameters.IsMade)
            {
                decimal result = 0;
                using (StartLifePayment slp = new StartLifePayment(buffer, totalReceipt))
                {
                    slp.ShowDialog(this);
                    result = slp.TotalAmount;
                    // The count is set to 0 before the checks, so cancelling the dialog or
                    // entering nothing returns 0 and stores 0.
                    getCountDiscountParameters.Count = 0;

                    if (slp.DialogResult != DialogResult.OK)
                    {
                        if (Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("StartLifeAmount >> Cancel ... ODUSTALI STE OD DOPLATE START LIFE");
                        }
                        return getCountDiscountParameters.Count;
                    }
                    // An amount of zero or less is treated as a refusal; only a positive amount
                    // confirmed with OK is stored. For example, entering 150 and confirming stores
                    // and returns 150.
                    if (result <= 0)
                    {
                        if (Logger.Log.IsInfoEnabled)
                        {
                            Logger.Log.InfoFormat("StartLifeAmount >> NISTE UNELI IZNOS, ODUSTALI STE OD DOPLATE START LIFE");
                        }
                        return getCountDiscountParameters.Count;
                    }
                }
                getCountDiscountParameters.Count = result;
            }

            return getCountDiscountParameters.Count;
        }
        #endregion
    }
}
