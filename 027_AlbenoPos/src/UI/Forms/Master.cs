using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Albeno.Fiscal.Common;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using ESIR_API.Hosts;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Pos.ProfitApp;
using Deposit = Albeno.Pos.Devices.Deposit;
using Digits = Albeno.Pos.Formats.Digits;
using Host = Albeno.Pos.Hosts.Host;
namespace Albeno.Pos.UI.Forms {
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer {

        private const bool SCO_PRINT_REJECTED_COUPONS = false;
        private const bool ENFORCE_CARD_TENDER_AMOUNT_CHECK = true;

        private readonly IPosConfiguration posConfiguration;
        private readonly Tariffs tariffs = new Tariffs();
#if DUPLICATE // buffer is built from Master.Kpos2BillAndCardServerPayment.cs
        /// <summary>
        /// This receives input. It points at the payment dialog's buffer while that dialog is open,
        /// and at this form otherwise.
        /// </summary>
        private Base buffer;
#endif
        private IDiscountReportAssistant isReportShown = new DiscountReportAssistant();
        private IList<CouponDiscount> pointItemsCouponDiscount = new List<CouponDiscount>();  
        private ReceiptCopyOutput flagCashAccount = new ReceiptCopyOutput();
        private IQuantityControler quantityControler = new QuantityControlerNull();
        private IDocumentOnReceipt documentOnReceipt = new DocumentOnReceiptNone();
        private IVReceiptConfiguration VReceiptConfiguration = new VReceiptConfiguration();
        private IPrintViaServiceConfiguration printViaServiceConfiguration = new PrintViaServiceConfigurationNone();
        private ILogOnPos logOnPos = new LogOnPosNone();
#if DUPLICATE // backsReturnedGoods is built from Master.Kpos2BillAndCardServerPayment.cs
        private SetBacksReturnedGoods backsReturnedGoods = new SetBacksReturnedGoods();
#endif
        private IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration = new OnLineFiscalizeConfigurationNone();
#if DUPLICATE // partnerProxy is built from Master.Kpos2BillAndCardServerPayment.cs
        private PartnersProxy partnerProxy = new PartnersProxy();
#endif
        private ESIR_API.Hosts.IServer serverEsir = new HostDummy();
        private ILoyaltyButtonChoiceModifier loyaltyButtonChoiceModifier = new LoyaltyButtonChoiceModifier();
        private IStartLifeManage cardInfoStartLife = new StartLifeManageNull();
        private IDraftPropertyItemsReceiptsStatisticsBuild draftPropertyItems = new DraftPropertyItemsReceiptsStatisticsNull();
        private IExternalAppConfigurator externalAppSetup = new NonExternalAppConfigurator();
        private PromptMasterBufferValidator promptMasterBufferValidator = new PromptMasterBufferValidator();
        private IButtonLayoutHelper buttonLayoutHelper = new ButtonLayoutHelperInit();
#if DUPLICATE // rejectedOnlineCoupons is built from Master.ScoListenerAndLoyaltyCoupons.cs
        private readonly HashSet<string> rejectedOnlineCoupons = new HashSet<string>();
#endif
        private IPromptOnSpecial specials = new MasterPromptOnDefault();
        
#if DUPLICATE // host is built from Master.Kpos2BillAndCardServerPayment.cs
        private readonly Host host;
#endif
        private bool partner;
        private Reader readerPrimary, readerSecondary;
        private ReaderQR readerQR;
        private bool rightDelete;
        private bool rightHolds;
        private bool rightForcedDiscountItems;
#if DUPLICATE // fiscal is built from Master.Kpos2BillAndCardServerPayment.cs
        private IFiscal fiscal;
#endif
#if DUPLICATE // posTerminal is built from Master.Kpos2BillAndCardServerPayment.cs
        private IPosTerminal posTerminal;
#endif
        private Albeno.Pos.Devices.Scales.Scale scale;
#if DUPLICATE // receiptModifiersManager is built from Master.Kpos2BillAndCardServerPayment.cs
        private readonly ReceiptModifiersManager receiptModifiersManager;
#endif
        private Albeno.Ixnenor.Cs300.Core.BizerbaCs300 checkoutScale;
        private bool shutdownAfterPayment;
        private string agentIp;
#if DUPLICATE // loyaltyCardValidator is built from Master.Kpos2BillAndCardServerPayment.cs
        private ILoyaltyCardValidator loyaltyCardValidator;      
#endif
        private readonly ILoyaltyCardValidator externalLoyaltyCardValidator;
        private readonly AdditionalButtonsController buttonsController;
        private IList<PointItem> pointItems;
        private Notificator ntfy;
        private DiscountForcedConfigurationCollection discountForcedParametersCollection;
        private LabelAlertFrame labDisplayChange;
        private EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel;
        private IExceptionalItemsOnReceipt giftCardExceptionalItemsOnReceipt;
#if DUPLICATE // ILoyaltySuperCardRedeemOffer is built from Master.Kpos2BillAndCardServerPayment.cs
        private LoyaltyWeb.ILoyaltySuperCardRedeemOffer ILoyaltySuperCardRedeemOffer;
#endif
        private ICardForm cardFormInfo;
#if DUPLICATE // secondaryDisplay is built from Master.Kpos2BillAndCardServerPayment.cs
        private ISecondaryDisplay secondaryDisplay;
#endif
        private IClerkAnalytics ClerkAnalytics;
        private IPackaging packaging;               
        private IOldSessionCheck oldSessionCheck;
        private IFiscalWriterManager fiscalWriterManager;
        private IFraudManagementProxy fraudManagementProxy;
        private IFraudMConfiguration fraudMConfiguration;
        private IFiscalsWrapper fiscalsWrapper;
        private TrainingModeFiscalType trainingMode;
        private bool noVoidItemsOnReceipt;
        private IInvoiceRequestParametersBuilder invRequestParametersBuilder;

        private ManualChoiceParameters billDiscountChoice;
        private GetBufferParameters getStringBufferParameters;
#if DUPLICATE // getCountDiscountParameters is built from Master.Kpos2BillAndCardServerPayment.cs
        private GetCountDiscountParameters getCountDiscountParameters;
#endif
        private LabelAlertFrame labDisplayInfo;
        private ProfitAppRequestType profitAppHelper;
        private bool onFirstEnd = false;
        private CompanyData company;
#if DUPLICATE // unusedBarcodesChecked is built from Master.Kpos2BillAndCardServerPayment.cs
        private bool unusedBarcodesChecked;
#endif
        private bool unusedBarcodeChoice;
#if DUPLICATE // cardsServerResult is built from Master.Kpos2BillAndCardServerPayment.cs
        private ICardsServerResult cardsServerResult;
#endif
        private LogOnPosShortCutInput logShortCutInput;
        private System.Windows.Forms.Panel maxPanel;
        private UbpPayerHelper ubpPayerHelper;

        private SelfScanHeader ssHeader;
        private SelfScanItemsCollection selfScanItemCollection = new SelfScanItemsCollection();
        private string errorCoverSCO = string.Empty;        
		private ReceiptRecord recordgetItemDetails = null;
        private ReceiptItem receiptItemgetItemDetails = null;                
        private bool IS_ERROR_TRANSACTION_FINISHED_CALLBACK = false;
		private string ERROR_FINISHED_TRANSACTION_VAUCHERS = string.Empty;
		private string error_loyalty_ZA_CALLBACK = string.Empty;
		private string error_loyalty_result = string.Empty;
        private Paids paidsSCO;
        private bool IS_MANUAL_PERFORM_PAYMENT;
        private int AmountVoucher = 0;

		private bool IS_VOID_TRANSACTION;
        private bool isPreparePaymentSCO = false;
		private ResponceSendFiskalAuthdata ResponceaddItemData = new ResponceSendFiskalAuthdata();
#if DUPLICATE // ncrDepth is built from Master.ScoListenerAndLoyaltyCoupons.cs
        private int ncrDepth;
#endif
        private byte[] lastTotalsMessageBytes;
        private bool resendTotalsAfterTenderException;
#if DUPLICATE // ncrScoItemCollection is built from Master.ScoListenerAndLoyaltyCoupons.cs
        private NcrScoItemCollection ncrScoItemCollection = new NcrScoItemCollection();
#endif
        private MITAVEL.ScoListener ScoListener;
        private bool ncrFramingLogged = false;
#if DUPLICATE // lastTotalsExpectedCardAmounts is built from Master.ScoListenerAndLoyaltyCoupons.cs
        private List<int> lastTotalsExpectedCardAmounts = new List<int>();        
#endif
		private NcrPeriodicalReport NcrPeriodicalReport = new NcrPeriodicalReport();
        private string IP_ADDRESS = string.Empty;
        private string PASSWORD_SCO = string.Empty;
        private int PORT_MAIN;
        private int PORT_CANCEL;
        private int PORT_POSEVENTS;
        private int PORT_CANCELPOSEVENTS;
        System.Net.IPEndPoint[] ipPoints;
#if DUPLICATE // nwStream is built from Master.ScoListenerAndLoyaltyCoupons.cs
        System.Net.Sockets.NetworkStream[] nwStream;
#endif
        System.Net.Sockets.TcpListener TcpServerListenerMAIN = null;
        System.Net.Sockets.TcpListener TcpServerListenerCANCEL = null;        
		System.Net.Sockets.TcpListener TcpServerListenerPOSEVENTS = null;
        System.Net.Sockets.TcpClient TcpClientListenerMAIN = null;
        System.Net.Sockets.TcpClient TcpClientListenerCANCEL = null;        
#if DUPLICATE // TcpClientListenerPOSEVENTS is built from Master.ScoListenerAndLoyaltyCoupons.cs
		System.Net.Sockets.TcpClient TcpClientListenerPOSEVENTS = null;
#endif
        System.Net.IPEndPoint ipPointMain;
        System.Net.IPEndPoint ipPointCancel;      
		System.Net.IPEndPoint ipPointPosEvents;
        System.Net.IPEndPoint ipPointCancelPosEvents;
        private object[] emptyObjectJSON = { };	        
		private ItemEntry[] emptyItemEntryJSON = { };
        private TenderEntry[] emptyTenderEntryJSON = { };
        private TextEntry[] emptyTextEntryJSON = { };
        private string[] emptystringJSON = { };
		private SignOnResponce signOnResponce;
        private startTransactionResponce startTransactionResponce;
        private getItemsDetailsResponce getItemsDetailsResponce;        
        private ItemDetails ItemDetails = new ItemDetails();
        private getItemsDetailsResponceData getItemsDetailsResponceData = new getItemsDetailsResponceData();
        private ResponceGetStatus ResponceGetStatus;
		private string mstrMessage;
        private string mstrResponse;
        private byte[] bytesSent;
        string returnValue = string.Empty;
        private transactionFinishedData transactionFinishedDataEnd;
        private string returnValueAddItems = string.Empty;
        private ItemEntry[] itemEntryAddItems;
        private TextEntry[] textEntryAddItems;
        private decimal amountAddItems = 0;
        string returnValueAddTender = string.Empty;
        private decimal amountTender = 0;
        private decimal amountPayedSoFar = 0;
        private List<PaymentTypeSCO> PaymentTypeAmount = new List<PaymentTypeSCO>();
        private Transaction openTransactionLoyalty = null;
        private TextEntry _TextEntryLoyalty = new TextEntry();
        private MessageJSON messageLoyalty = new MessageJSON();
        private TextEntry _TextEntryCoupon = new TextEntry();
        private MessageJSON messageCoupon = new MessageJSON();
        private System.Threading.SynchronizationContext syncContext = null;
#if DUPLICATE // transactionCollectionSCO is built from Master.ScoListenerAndLoyaltyCoupons.cs
        private TransactionCollectionSCO transactionCollectionSCO;
#endif

        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel pageStart;
        private System.Windows.Forms.Panel holderStart;
        private Albeno.Pos.UI.Controls.Button buttonExit;
        private Albeno.Pos.UI.Controls.Button buttonReports;
        private Albeno.Pos.UI.Controls.Button buttonLocal;
        private Albeno.Pos.UI.Controls.TextInput textInputStart;
        private Albeno.Pos.UI.Controls.Digits digitsStart;
        private Albeno.Pos.UI.Controls.Groups groupsMaster;
#if DUPLICATE // shortcutsMaster is built from Master.Kpos2BillAndCardServerPayment.cs
        private Albeno.Pos.UI.Controls.Shortcuts shortcutsMaster;
#endif
        private System.Windows.Forms.Panel holderMaster;
#if DUPLICATE // receiptsMaster is built from Master.Kpos2BillAndCardServerPayment.cs
        private Albeno.Pos.UI.Controls.Receipts receiptsMaster;
#endif
        private Albeno.Pos.UI.Controls.Prompt promptMaster;
        private Albeno.Pos.UI.Controls.Digits digitsMaster;
        private Albeno.Pos.UI.Controls.Button buttonVoid;
        private Albeno.Pos.UI.Controls.Push pushReceiptList;
        private Albeno.Pos.UI.Controls.Button buttonAdditional;
        private Albeno.Pos.UI.Controls.Button buttonSearchTradeItems;
        private Albeno.Pos.UI.Controls.Button buttonSearchCovers;
        private Albeno.Pos.UI.Controls.Button buttonDrawer;
        private Albeno.Pos.UI.Controls.Button buttonPayments;
        private Albeno.Pos.UI.Controls.Button buttonDiscount;
        private Albeno.Pos.UI.Controls.Button buttonLoyalty;
        private Albeno.Pos.UI.Controls.Button buttonCash;
        private Albeno.Pos.UI.Controls.Button buttonPricesStart;
        private Albeno.Pos.UI.Controls.Cash cashMaster;
        private System.Windows.Forms.Panel holderSecond;
        private System.Windows.Forms.Panel holderFirst;
        private System.Windows.Forms.PictureBox pictureWait;
        private Albeno.Pos.UI.Controls.Button buttonLpfrInfo;
        private System.ComponentModel.IContainer components;

	    public Master(IPosConfiguration _posConfiguration) {
            InitializeComponent();
            posConfiguration = _posConfiguration;
            // The form serves as all five callback interfaces the host needs.
            host = new Host(posConfiguration, this, this, this, this, this);
            // The start input accepts at most 15 characters.
            textInputStart.MaximalLength = 15;
            digitsStart.Owner = textInputStart;
            digitsMaster.Owner = promptMaster;
            receiptModifiersManager = new ReceiptModifiersManager(host);
            receiptsMaster.AcceptorsManager = receiptModifiersManager;
            shutdownAfterPayment = false;
            pointItems = null;
            pointItemsCouponDiscount.Clear();
            ResetBillDiscountChoice();
            loyaltyCardValidator = new LoyaltyLoyaltyCardValidator(this, host, new LoyaltyCardConfigurator());
            externalLoyaltyCardValidator = new ExternalLoyaltyCardValidator(this);
            buttonsController = new AdditionalButtonsController(this, posConfiguration);
            // Start state of the additional buttons. Only the buttons listed here are changed; the
            // rest keep the controller's own state.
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
            discountForcedParametersCollection = new DiscountForcedConfigurationCollection();

            // The SCO link is started from the constructor, so it runs before the form is first
            // shown.
            ScoServerStarter();

            invRequestParametersBuilder = new InvoiceRequestParametersBuilderNull();
        }
        /// <summary>
        /// Idle logoff applies only when the receipt is empty and nothing is on hold. Otherwise the
        /// timeout is ignored.
        /// </summary>
        private void IdleManager_IdleTimeout(object sender, EventArgs e) {
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0) {
                // A countdown of zero or less logs off at once without asking.
                if(IdleManagerContext.Current.CountDown <= 0) {
                    OnButtonLogoff(OnButtonLogoffType.Empty);
                } else {
                    using(CountdownMessage message = new CountdownMessage(IdleManagerContext.Current.CountDown)) {
                        message.ShowDialog(this);
                        // Continuing restarts the idle timer. Any other way of leaving the
                        // countdown logs off.
                        if(message.UserWantsToContinue) {
                            IdleManagerContext.Current.Start();
                        } else {
                            OnButtonLogoff(OnButtonLogoffType.Empty);
                        }
                    }
                }
            }
        }
        private void receiptsMaster_ArrowDownClicked(object sender, EventArgs e) {
            receiptsMaster.GoDown();
        }
        private void receiptsMaster_ArrowUpClicked(object sender, EventArgs e) {
            receiptsMaster.GoUp();
        }
        public void buttonTrainingRestriction_Clicked(object sender, EventArgs e) {
            if(DesignMode) return;
            Albeno.Pos.UI.Forms.MessageAlert.Show(this, EventArgsOnTrainingInfo.Message(e));
        }
        /// <summary>
        /// Warns the cashier first, then drops the card and restores the loyalty button and the
        /// receipt mode.
        /// </summary>
        private void LoyaltyDeactivator(string infoMessage) {
            Albeno.Pos.UI.Forms.MessageAlert.Show(this, string.Format("{0}{1}", infoMessage, "Loyalty kartica koja je ranije prijavljena biće deaktivirana."), Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
            DeactivateLoyalty();

            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
            receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
        }
        
        private void ResetReceiptModifiers() {
            receiptModifiersManager.RefreshModifiers(receiptsMaster);
        }
        private void ResetGlobalReceiptModifiers() {
            receiptModifiersManager.RefreshGlobal(receiptsMaster, discountForcedParametersCollection);
        }
        private void ActivateLoyalty(string identifier) {
            receiptModifiersManager.Activate(identifier, loyaltyCardValidator);
            receiptModifiersManager.RegisterLoyaltySuperCardValidator(loyaltyCardValidator, this);

            // The log entry is written only when items were already on the receipt as the card is
            // applied.
            if(receiptsMaster.Receipt.Items.Count > 0) {
                logOnPos.ItemInput("[INFO] [BROJ STAVKI NA RACUNU]: [" + receiptsMaster.Receipt.Items.Count + "] [BROJ LOYALTY KARTICE]: " + identifier, 111, receiptsMaster.Receipt.Items.Count, identifier, ILogOnPosType.MLP_LOYALTY_INPUT_CHECK_ITEM);
            }

            // The card identifier goes into receipt recovery; DeactivateLoyalty writes an empty
            // identifier in its place.
            Host.ReceiptRecover(host.User.Point.Receipt, identifier, string.Empty, string.Empty, 0M, 11, host.ConnectionString, -1);
        }
        /// <summary>
        /// Clears the card from every holder: coupons, modifiers, cards-server result, carder,
        /// receipt and validator. It then updates recovery and redraws the receipt.
        /// </summary>
        private void DeactivateLoyalty() {
            RemoveLoyaltyCardValidatorCoupons();
            receiptModifiersManager.Deactivate();
            cardsServerResult = null;
            // Carder can be null, and then there is no card to clear.
            if(host.Carder != null) {
                host.Carder.Card = null;
            }
            receiptsMaster.LoyaltyCustomerIdentifier = null;
            loyaltyCardValidator.DeactivateLoyaltyCardResponse();

            Host.ReceiptRecover(host.User.Point.Receipt, string.Empty, string.Empty, string.Empty, 0M, 11, host.ConnectionString, -1);
            receiptsMaster.Invalidate();
        }
        /// <summary>
        /// This does nothing when no QR reader is set. All letters are allowed only in QR mode.
        /// </summary>
        private void SetReaderQR(bool isQR) {
            if(readerQR != null) {
                readerQR.IsQR = isQR;
                readerQR.AllowAllLetters = isQR;
            }
        }
        /// <summary>
        /// Runs one payment: checks the draft, opens the payment dialog, then closes the bill on
        /// the fiscal printer. Errors shown to the cashier return true, and otherwise the result is
        /// draft.ApplyPayments.
        /// </summary>
        private bool PerformPayments(Keys keysPressed) {
	        // With an internal loyalty card on a non-empty receipt, payment is not opened when
	        // BannedItemsLoyaltyCheck returns more than zero or the total is zero. True is
	        // returned without any payment.
	        if(posConfiguration.InternalCards != null && receiptsMaster.LoyaltyCustomerIdentifier != null && receiptsMaster.Receipt.Items.Count > 0 
                    && (BannedItemsLoyaltyCheck(int.Parse(receiptsMaster.LoyaltyCustomerIdentifier)) > 0 ||receiptsMaster.Receipt.Total == 0)) {
                return true;
	        }

            Payment paymentCard = null;
            Draft draft = receiptsMaster.Draft();
            Errors error = ModifyDraft(draft, BillClosingType.Normal);
            if(error != null) {
                Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[0], Strings.List[894], error.Message);
                return true;
            }

            // A failed unused-barcode check undoes the receipt modifiers. This is the only path
            // that returns false.
            if(!CheckUnusedBarcodes(draft)) {
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                return false;
            } else {
                if(draft.ApplyPayments) {
                    // This stays set only while a payment is under way; cancel and deposit failure
                    // clear it.
                    unusedBarcodesChecked = true;

	                Deposit deposit = new Deposit();
                    // A zero deposit is made before payment. If it fails, the payment dialog never
                    // opens and the barcode flag is cleared again below.
                    Errors deposited = fiscal.Deposit(deposit, 0M);
                    if(deposited == null) {
                        // The display shows the line count without deleted lines, left-aligned in
                        // 10 characters, then the total right-aligned in 10. For example, 5 items
                        // with 1 deleted shows 4.
                        fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local), draft.Items.Total.ToString("N2", Digits.LocalFull)));
                        secondaryDisplay.Display(Strings.List[822].ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Digits.Local), string.Empty, string.Empty, string.Empty, string.Empty, draft.Items.Total.ToString("N2", Digits.LocalFull), string.Empty);

                        // Only a draft that already carries exactly one payment hands it to the
                        // dialog. Otherwise the dialog starts with null.
                        if(draft.Payments.Count == 1) paymentCard = draft.Payments[0];
                        IPaids paids = new PaidsFactory().OnPaids(this, host, posTerminal, fiscal, draft, deposit, fiscal.PaidBorder, fiscal.PaidHeader, receiptModifiersManager.IsActive,
                                                                  Albeno.Pos.SCO.GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)),
                                                                   backsReturnedGoods, new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, partnerProxy), profitAppHelper);
                        // While the dialog is open, input goes to its buffer and the QR reader
                        // accepts all letters. Both are restored when the dialog closes.
                        buffer = paids.Buffer;
                        SetReaderQR(true);
                        paids.Start(paymentCard);
                        paids.OnShortCutKey(keysPressed);
                        paids.ShowDialog(this);
                        buffer = this;
                        SetReaderQR(false);

                        paids.SetCashBacks(draft, this);
			            profitAppHelper = paids.CheckProfitAppTransType;

                        PaymentCollection paymentCollection = paids.Result;
                        backsReturnedGoods = paids.ReturnedGoods;
                        // A null result means the payment was cancelled. This branch undoes the
                        // pre-payment state: barcode flag, both displays, point items, bill
                        // discount choice, receipt modifiers and cash-back message.
                        if(paymentCollection != null) {
                            // The draft is rebuilt from the receipt after the dialog, given the
                            // chosen payments and passed through ModifyDraft again, so the bill is
                            // closed from the receipt as it stands now.
                            draft = receiptsMaster.Draft();
                            draft.Payments = paymentCollection;
                            EftPaymentPrintSlip.Print(draft.Payments, fiscal, 2);
                            draft.BacksReturnedGoods = backsReturnedGoods;
                            error = ModifyDraft(draft, BillClosingType.Normal);
                            if(error != null) {
                                Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[0], Strings.List[894], error.Message);
                                return true;
                            }
                            AskForLoyaltyVoucherIssue(draft);
                            draft.GiftFree = FreeGift();
                            bool isFiscalErrorPrintTicketConfirmation = false;
                            int maxAttempts = 0;
                            bool isTmSrb = (fiscal as TmSrb) != null;
                            // Fiscalization retry applies only to a TmSrb printer. The configured
                            // count is clamped to 0..100, so 250 becomes 100 and -3 becomes 0.
                            int maxAttemptsDefined = isTmSrb ? Math.Max(0, Math.Min(100, host.User.Point.StaticItems.GetInteger(StaticItemType.FiscalMaxAttempts))) : 0;
                            // A limit of 0 or 1 leaves retries off, and a 349 result is then
                            // handled like any other failure.
                            bool isMaxAttemptsEnabled = (isTmSrb && maxAttemptsDefined > 1);
                            bool isRetry;
                            // Each pass makes one CloseBill attempt. The loop repeats only when
                            // the cashier declines the 349 prompt while attempts remain.
                            do {
                                // CloseBill writes the error and the print flag by ref, so they
                                // are cleared on every pass. Otherwise a value from an earlier
                                // attempt would leak into this attempt's message and handling.
                                isRetry = false;
                                error = null;
                                isFiscalErrorPrintTicketConfirmation = false;
                                
                                int result = CloseBill(draft, true, false, ref isFiscalErrorPrintTicketConfirmation, ref error);
                                // The draft is recorded and the transaction set before
                                // ResetControls clears the receipt and loyalty state for the next
                                // sale.
                                if(result == 0) {
                                    OnDraft(draft);
                                    OnSetTransaction(draft);
                                    ResetControls();
                                } else {
                                    // With retries on, a 349 result keeps the payments and the
                                    // receipt so the same draft can be sent again. The revert
                                    // waits for the cashier's choice below.
                                    bool isRetryAfterPartiallyFiscalized = (isMaxAttemptsEnabled && result == 349);
                                    if(!isRetryAfterPartiallyFiscalized) RevertPaidsAndReceipt(draft, paids);
                                    // The result also indexes Strings.List, and a negative result
                                    // uses its absolute value. For example, -87 shows
                                    // Strings.List[87].
                                    Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[result < 0 ? -result : result] + (error != null ? "\n" + error.Message : string.Empty));
                                    if(result < 0) Logs(draft, "ptr-tot03");

                                    // Choosing yes abandons the bill. When retries are on, the
                                    // revert skipped above runs here.
                                    if(result == 349) {
                                        if(Permit.Show(this, Strings.List[340] + (isMaxAttemptsEnabled ? "\n\nIzborom NE sistem će ponoviti pokušaj fiskalizacije automatski" : string.Empty), Strings.List[341])) {
                                            if(isRetryAfterPartiallyFiscalized) RevertPaidsAndReceipt(draft, paids);
                                            ResetControls();
                                        } else if(isMaxAttemptsEnabled) {
                                            // maxAttemptsDefined is the total number of CloseBill
                                            // calls. With 3, the first two declines retry and the
                                            // third failure reverts and resets the screen.
                                            if(++maxAttempts < maxAttemptsDefined) {
                                                isRetry = true;
                                            } else {
                                                shortcutsMaster.DisplayTag(DisplayTagType.FiscalizationOnLineInfo, string.Format("Maksimalan broj pokušaja ponovljene fiskalizacije ({0}) dostignut. Stavke će biti uklonjene.", maxAttemptsDefined));
                                                Logs(draft, "ptr-349-max-attempts");
                                                RevertPaidsAndReceipt(draft, paids);
                                                ResetControls();
                                            }
                                        }
                                    }
                                    // Once no retry follows, a pending ticket confirmation resets
                                    // the draft. Otherwise a negative result closes the whole
                                    // form.
                                    if(!isRetry) {
                                        if(isFiscalErrorPrintTicketConfirmation) {
                                            OnDraftReset();
                                        } else if(result < 0) {
                                            Close();
                                        }
                                    }
                                }
                            } while(isRetry);
                        } else {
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
                    } else {
                        unusedBarcodesChecked = false;
                        Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[0], Strings.List[32], deposited.Message);
                    }
                }
                return draft.ApplyPayments;
            }
        }
        /// <summary>
        /// Asks the cards server which items on the receipt the internal card's group may not buy
        /// (GetRestrictedItems). When there are some, the cashier takes them off in the banned
        /// items list and they are voided on the receipt. Returns 0 when the sale may go on, the
        /// number of banned items found, or the card server's error (a Strings index) after its
        /// message.
        /// </summary>
        private int BannedItemsLoyaltyCheck(int cardId) {
            IList<int> itemIds = new List<int>();
            foreach(ReceiptItem receiptItem in receiptsMaster.Receipt.Items) {
                if(receiptItem.User == 0 && ReceiptItemStatusManager.CheckReceiptItemStatusType(receiptItem, ReceiptItemStatusType.Item) && !itemIds.Contains(receiptItem.Record.Ptr))
                    itemIds.Add(receiptItem.Record.Ptr);
            }
            if(itemIds.Count == 0)
                return 0;

            Albeno.Pos.CardsServer.Card card = host.Carder.Card;
            int result = host.Carder.GetRestrictedItems(card != null ? card.Track : Guid.Empty, card != null ? card.AlterTrack : null, false, false,
                host.Carder.Caller.Unit, host.Carder.Caller.Lang, string.Join(",", itemIds), cardId, host.PosNumber, (int)host.User.Point.Sector.Ptr);
            if(result != 0) {
                Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[0], Strings.List[666], Strings.List[result]);
                return result;
            }

            int[] restrictedIds = host.Carder.Card != null ? host.Carder.Card.RestrictedItems : null;
            if(restrictedIds == null || restrictedIds.Length == 0)
                return 0;

            // RestrictedIndex keeps the line's place on the receipt, so the line can be voided
            // once the cashier has taken the item off.
            RestrictedItemsCollection restricted = new RestrictedItemsCollection();
            for(int i = 0; i < receiptsMaster.Receipt.Items.Count; i++) {
                ReceiptItem receiptItem = receiptsMaster.Receipt.Items[i];
                if(receiptItem.User != 0 || !ReceiptItemStatusManager.CheckReceiptItemStatusType(receiptItem, ReceiptItemStatusType.Item) || !restrictedIds.Contains(receiptItem.Record.Ptr))
                    continue;
                RestrictedItems item = new RestrictedItems(receiptItem.Record.Barcode, receiptItem.Fiscal.Name, receiptItem.Count, receiptItem.Record.Ptr, false,
                                                           receiptItem.Record.Flags, receiptItem.Pair, receiptItem.Record.Price, receiptItem.Pair);
                item.RestrictedIndex = i;
                restricted.Add(item);
            }
            if(restricted.Count == 0)
                return 0;

            // Scans go to the list while it is open, not to the receipt.
            Base current = buffer;
            buffer = null;
            using(RestrictedItemsList restrictedItemsList = new RestrictedItemsList(restricted, host, posConfiguration.QuantityWeightBarcodes)) {
                if(readerPrimary != null)
                    readerPrimary.ReadBuffer += restrictedItemsList.ReadBuffer;
                if(readerSecondary != null)
                    readerSecondary.ReadBuffer += restrictedItemsList.ReadBuffer;
                try {
                    restrictedItemsList.ShowDialog(this);
                } finally {
                    if(readerPrimary != null)
                        readerPrimary.ReadBuffer -= restrictedItemsList.ReadBuffer;
                    if(readerSecondary != null)
                        readerSecondary.ReadBuffer -= restrictedItemsList.ReadBuffer;
                    buffer = current;
                }
            }

            // What the cashier took off is voided on the receipt; a failure is shown under
            // Strings 668 (voiding the banned items failed).
            string errors = string.Empty;
            foreach(RestrictedItems item in restricted) {
                if(!item.Voided)
                    continue;
                string voided = receiptsMaster.Delete(host.User.Ptr, receiptsMaster.Receipt.Items[item.RestrictedIndex], true);
                if(voided.Length > 0)
                    errors += item.FiscalName + ": " + voided + "\n";
                else
                    logOnPos.ActionLog("[INFO] [BRISANJE] " + item.FiscalName + " [x" + item.Count.ToString() + "]", 1002, ILogOnPosType.MLP_ITEM_VOID);
            }
            receiptsMaster.Refresh();
            if(errors.Length > 0)
                Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[0], Strings.List[668], errors);
            return restricted.Count;
        }
        /// <summary>
        /// Prepares the screen for the next sale after a bill is closed or abandoned. Steps that
        /// read the receipt come before receiptsMaster.Clear.
        /// </summary>
        private void ResetControls() {
            // DocumentFinish takes the total before the receipt is cleared below. A failure is
            // only shown and logged, and the reset still goes on.
            Errors errors = documentOnReceipt.DocumentFinish(receiptsMaster.Receipt.Total);
            if(errors != null) {
                MessageAlert.Show(this, string.Format("{0}{1}{1}{2}", Strings.List[877], Environment.NewLine, errors.Message));
                Logger.Log.Warn(Strings.List[877] + "... " + errors.Message);
            }
            fraudManagementProxy = null;
            receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
            cardInfoStartLife.Reset();
            buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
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
            documentOnReceipt = new DocumentOnReceiptNone();
            Host.ReceiptRecover(host.User.Point.Receipt, "", string.Empty, string.Empty, 0M, 27, host.ConnectionString, -1);
            buttonDiscount.Enabled = false;
            // Receipt modifiers are refreshed only when RefreshOnDiscounts is exactly 1.
            if(host.User.Point.StaticItems.GetInteger(StaticItemType.RefreshOnDiscounts) == 1) {
                ResetReceiptModifiers();
            }

            // With online fiscalization or a TmSrb printer, the form is brought to the front and
            // activated again.
            if(fiscal.OnLineFiscalization || (fiscal as TmSrb) != null) {
                BringToFront();
                Activate();
            }
            // The idle timer restarts last, so idle logoff counts from the end of the reset.
            IdleManagerContext.Current.Start();
        }
        /// <summary>
        /// Fresh parameter objects discard this bill's answers, so the next bill asks again. The
        /// online offer is deactivated only when one exists and the caller asks for it.
        /// </summary>
        private void ResetBillDiscountChoice(bool deactivateOnlineOffer) {
            billDiscountChoice = new ManualChoiceParameters();
            getCountDiscountParameters = new GetCountDiscountParameters();
            getStringBufferParameters = new GetBufferParameters();
            isReportShown = new DiscountReportAssistant();
            if(deactivateOnlineOffer && ILoyaltySuperCardRedeemOffer != null) ILoyaltySuperCardRedeemOffer.Deactivate(true);
        }
        /// <summary>
        /// This overload always deactivates the online offer.
        /// </summary>
        private void ResetBillDiscountChoice() {
            ResetBillDiscountChoice(true);
        }
        /// <summary>
        /// Asks at most once per bill. While billDiscountChoice reports a choice made, the stored
        /// decision is returned without a prompt.
        /// </summary>
        public bool AskForManualBillDiscount(decimal discountPercent) {
            if(!billDiscountChoice.IsMade) {
                // "%1" in the prompt is replaced by the percent with two decimals, so 12.5 shows
                // as 12.50 in the local number format.
                billDiscountChoice.Decision = Permit.Show(this, Strings.List[357], Strings.List[358].Replace("%1",
                     discountPercent.ToString("N2", Digits.LocalFull)));
            }
            return billDiscountChoice.Decision;
        }
        /// <summary>
        /// Builds the buffer from the start-life card data at most once per bill, until
        /// ResetBillDiscountChoice replaces the parameters.
        /// </summary>
        public IGetBufferDiscountPerformerParameter AskForBuffer() {
            if(!getStringBufferParameters.IsMade) {
                getStringBufferParameters.Buffer = StringBufferParametersConverter.Convert(cardInfoStartLife);
            }
            return getStringBufferParameters.Buffer;
        }
    }
}
