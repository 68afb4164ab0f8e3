/*
 * Holds the settings of one point of sale. These cover identity and counters, the sector, stock
 * and tariff flags, scale and loyalty options, print options, voucher and card transaction ids,
 * and helper objects for custom printing and closing bills. No property checks or derives
 * anything, so whatever loads the settings decides their values. Fields with initialisers set the
 * defaults a fresh instance starts with, and the rest start at null, zero or false.
 */
namespace Albeno.Pos.Hosts
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Albeno.Pos.Devices;
    
    class Point
    {
        private decimal count;
        private bool disableTradeItemsSearch;
        /// <summary>
        /// Starts as nine semicolons with nothing between them.
        /// </summary>
        private string heads = ";;;;;;;;;";
        /// <summary>
        /// Stays DateTime.MinValue until Date is set.
        /// </summary>
        private DateTime date;
        private string name;
        private long ptr;
        private long receipt;
        /// <summary>
        /// Starts as a new Sector, so Sector is non-null until a caller assigns null.
        /// </summary>
        private Sector sector = new Sector();
        private bool sessoffCheck;
        private bool stock;
        private bool tariffs;
        private bool checkoutScaleCheck;
        private bool checkoutScaleCheckAllowWithout;
        private bool useLoyalty;
        private bool checkLoyaltyVoucher;
        /// <summary>
        /// Starts empty rather than null, unlike Name and BarcodeBillFixedPart, which start null.
        /// </summary>
        private string loyaltyDisplayText = string.Empty;
        private bool issueLoyaltyCoupon;
        private bool issueMultipleLoyaltyCoupons;
        private bool useBarcodeCoupons;
        private bool useAlphanumericBarcode;
        /// <summary>
        /// One of two flags that start true; ShowAuthorizationTouchScreen is the other, and every
        /// other bool in the class starts false.
        /// </summary>
        private bool printDefaultQuantity = true;
        private bool useDiscountOnPrinter;
        private bool showAuthorizationTouchScreen = true;
        private bool printNonFiscalBacks;
        private bool billDiscountAlternativePrint;
        private string barcodeBillFixedPart;
        /// <summary>
        /// Both static item collections start null and nothing here creates them, so readers must
        /// expect null until they are assigned.
        /// </summary>
        private StaticItemsCollection staticItems;
        private StaticItemsStringBuilderCollection staticItemsStringBuilder;
        /// <summary>
        /// Starts as an InvoiceClosingBill built from an empty string, so InvoiceClosingBill is
        /// non-null on a fresh instance.
        /// </summary>
        private IInvoiceClosingBill invoiceClosingBill = new InvoiceClosingBill(string.Empty);

        public decimal Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        public bool DisableTradeItemsSearch
        {
            set { this.disableTradeItemsSearch = value; }
            get { return this.disableTradeItemsSearch; }
        }

        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        public string Heads
        {
            get { return this.heads; }
            set { this.heads = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public long Ptr
        {
            get { return this.ptr; }
            set { this.ptr = value; }
        }

        public long Receipt
        {
            get { return this.receipt; }
            set { this.receipt = value; }
        }

        public Sector Sector
        {
            get { return this.sector; }
            set { this.sector = value; }
        }

        public bool SessoffCheck
        {
            get { return this.sessoffCheck; }
            set { this.sessoffCheck = value; }
        }

        public bool Stock
        {
            get { return this.stock; }
            set { this.stock = value; }
        }

        public bool Tariffs
        {
            get { return this.tariffs; }
            set { this.tariffs = value; }
        }

        public bool CheckoutScaleCheck
        {
            get { return this.checkoutScaleCheck; }
            set { this.checkoutScaleCheck = value; }
        }

        public bool CheckoutScaleCheckAllowWithout
        {
            get { return this.checkoutScaleCheckAllowWithout; }
            set { this.checkoutScaleCheckAllowWithout = value; }
        }

        public bool UseLoyalty
        {
            get { return this.useLoyalty; }
            set { this.useLoyalty = value; }
        }

        public bool CheckLoyaltyVoucher
        {
            get { return this.checkLoyaltyVoucher; }
            set { this.checkLoyaltyVoucher = value; }
        }

        public string LoyaltyDisplayText
        {
            get { return this.loyaltyDisplayText; }
            set { this.loyaltyDisplayText = value; }
        }     

        public bool IssueLoyaltyCoupon
        {
            get { return this.issueLoyaltyCoupon; }
            set { this.issueLoyaltyCoupon = value; }
        }

        public bool IssueMultipleLoyaltyCoupons
        {
            get { return this.issueMultipleLoyaltyCoupons; }
            set { this.issueMultipleLoyaltyCoupons = value; }
        }

        public bool UseBarcodeCoupons
        {
            get { return this.useBarcodeCoupons; }
            set { this.useBarcodeCoupons = value; }
        }

        public bool UseAlphanumericBarcode
        {
            get { return this.useAlphanumericBarcode; }
            set { this.useAlphanumericBarcode = value; }
        }

        public bool PrintDefaultQuantity
        {
            get { return this.printDefaultQuantity; }
            set { this.printDefaultQuantity = value; }
        }

        public bool UseDiscountOnPrinter
        {
            get { return this.useDiscountOnPrinter; }
            set { this.useDiscountOnPrinter = value; }
        }

        public bool ShowAuthorizationTouchScreen
        {
            get { return this.showAuthorizationTouchScreen; }
            set { this.showAuthorizationTouchScreen = value; }
        }

        public bool PrintNonFiscalBacks
        {
            get { return this.printNonFiscalBacks; }
            set { this.printNonFiscalBacks = value; }
        }

        public bool BillDiscountAlternativePrint
        {
            get { return this.billDiscountAlternativePrint; }
            set { this.billDiscountAlternativePrint = value; }
        }

        public string BarcodeBillFixedPart
        {
            get { return this.barcodeBillFixedPart; }
            set { this.barcodeBillFixedPart = value; }
        }

        public StaticItemsCollection StaticItems
        {
            get { return this.staticItems; }
            set { this.staticItems = value; }
        }

        public StaticItemsStringBuilderCollection StaticItemsStringBuilder
        {
            get { return this.staticItemsStringBuilder; }
            set { this.staticItemsStringBuilder = value; }
        }

        /// <summary>
        /// Auto-property with no initialiser, so it is null until assigned.
        /// </summary>
        public StringCollection PrintCustomFooterTextPosTransactionSlip { get; set; }

        /// <summary>
        /// Starts as a SuperCardSlipCustomText, and any IPrinterCustomText can replace it through
        /// PrinterCustomText.
        /// </summary>
        private IPrinterCustomText printerCustomText = new SuperCardSlipCustomText();

        public IPrinterCustomText PrinterCustomText
        {
            get { return printerCustomText; }
            set { printerCustomText = value; }
        }

        /// <summary>
        /// These transaction id properties, like InternalCardPosTransactionId below, start at 0 and
        /// take any int without a check.
        /// </summary>
        public int GiftVaucerOnLinePosTransakcija { get; set; }

        public int ExternalOnLineVoucherPosTransactionId { get; set; }

        public int ExternalVoucherPosTransactionId { get; set; }

        public int InternalVoucherPosTransactionId { get; set; }

        public int InstantPaymentPosTransactionId { get; set; }

        public bool LimitCashControl { get; set; }

        public bool AllowOnLineVoucherStatusRevert { get; set; }

        /// <summary>
        /// Starts null, as do CollectionCardClub, RegexLoyaltyRegisterPrompt and PUTcrCode.
        /// </summary>
        public string EftTerminalTID { get; set; }

        public int InternalCardPosTransactionId { get; set; }

        public IList<LoyaltyCardClub> CollectionCardClub { get; set; }

        /// <summary>
        /// This setter, like PrinterCustomText's, accepts null, after which the getter returns
        /// null; the non-null default lasts only until then.
        /// </summary>
        public IInvoiceClosingBill InvoiceClosingBill
        {
            get { return invoiceClosingBill; }
            set { invoiceClosingBill = value; }
        }

        public List<string> RegexLoyaltyRegisterPrompt { get; set; }
       
        public string PUTcrCode { get; set; }
    }
}
