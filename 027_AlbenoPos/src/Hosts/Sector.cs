/*
 * Holds one sector's settings as a mutable property bag: payment methods, deposits, inserts, unit,
 * document alpha-code lists and feature switches. The constructor gives the cash, card, cheque and
 * web-credit payment methods fixed defaults and creates empty collections. Those properties stay
 * non-null until a caller assigns something else. The remaining payment methods, PromoL1 and the
 * auto-properties start null. Properties only read and write their backing fields, with no
 * validation.
 */
using System.Collections.Generic;
using Albeno.Pos.Devices;

namespace Albeno.Pos.Hosts
{
    internal class Sector
    {
        private bool accumulateItems;
        private int back;
        private PaymentMethod cards;
        private PaymentMethod cashs;
        private PaymentMethod cheques;
        private bool cover;
        /// <summary>
        /// Starts as an empty list, but the Deposits setter can replace it with any list, including
        /// null.
        /// </summary>
        private IList<Deposit> deposits;
        private PaymentMethod gratis;
        private string gratisHost;
        private int id;
        private InsertCollection inserts;
        private string name;
        private PaymentMethodDictionary paymentMethods;
        private PaymentMethodDictionary paymentMethodsECR;
        private PaymentMethod partner;
        private PaymentMethod partnerAdvanced;
        private int pricer;
        /// <summary>
        /// Never created by the constructor, so PromoL1 returns null until it is assigned.
        /// </summary>
        private PromoL1 promoL1;
        private long ptr;
        private PaymentMethod totaler;
        private PaymentMethod eftPayment;
        private PaymentMethod paymentTaxFree;
        private Unit unit;
        private PaymentMethod userCards;
        private int zeroPrint;
        private bool useGenericDocumentsImport;
        /// <summary>
        /// These lists are readonly and exposed through getter-only properties. The list objects
        /// are fixed after construction, so callers fill or clear them in place rather than
        /// replacing them.
        /// </summary>
        private readonly IList<string> importDocumentAlphaCodesWebShop;
        private readonly IList<string> importDocumentAlphaCodes;
        private readonly IList<string> exportDocumentAlphaCodes;
        private readonly IList<string> importWposDocumentAlphaCodes;
        private readonly IList<string> exportDocumentAlphaCodesItems2Doc;
        private readonly IList<string> backsDocumentBo;
        private readonly IList<string> backsDocumentBill;
        private readonly IList<string> partnerDocumentEmbassies;
        private bool cardInsertForcedAuthorization;
        private LoyaltyCardType loyaltyCard;
        private bool explicitBarcodeTradeItemChoice;
        private bool discountNonFiscalReceipt;
        private PaymentMethodDictionary paymentMethodsWebCredit;
        private PaymentMethod webcredits;
        private PaymentMethod instantPayment;
        private PaymentMethod profitApp;
        private PaymentMethod profitAppBacks;

        public Sector()
        {
            // Default codes: cash 1, cheque 2, card 3, each paired with its PaymentType.
            cashs = new PaymentMethod(1, PaymentType.Cash);
            cards = new PaymentMethod(3, PaymentType.Card);
            cheques = new PaymentMethod(2, PaymentType.Cheque);
            // Web credits get their own PaymentMethod with the same code 2 and Cheque type as
            // cheques. It is a separate instance, so later changes to one property's object do not
            // reach the other.
            webcredits = new PaymentMethod(2, PaymentType.Cheque);
            // Three independent dictionaries for general, ECR and web-credit payment methods, all
            // empty at first.
            paymentMethods = new PaymentMethodDictionary();
            paymentMethodsECR = new PaymentMethodDictionary();
            paymentMethodsWebCredit = new PaymentMethodDictionary();
            deposits = new List<Deposit>();
            inserts = new InsertCollection();
            unit = new Unit();
            importDocumentAlphaCodes = new List<string>();
            exportDocumentAlphaCodes = new List<string>();
            importWposDocumentAlphaCodes = new List<string>();
            exportDocumentAlphaCodesItems2Doc = new List<string>();
            importDocumentAlphaCodesWebShop = new List<string>();
            backsDocumentBo = new List<string>();
            backsDocumentBill = new List<string>();
            partnerDocumentEmbassies = new List<string>();
        }

        public int Back
        {
            get { return back; }
            set { back = value; }
        }

        public bool AccumulateItems
        {
            get { return accumulateItems; }
            set { accumulateItems = value; }
        }

        public PaymentMethod Cards
        {
            get { return cards; }
            set { cards = value; }
        }

        public PaymentMethod Cashs
        {
            get { return cashs; }
            set { cashs = value; }
        }

        public PaymentMethod Cheques
        {
            get { return cheques; }
            set { cheques = value; }
        }

        public PaymentMethodDictionary PaymentMethods
        {
            get { return paymentMethods; }
            set { paymentMethods = value; }
        }

        public PaymentMethodDictionary PaymentMethodsECR
        {
            get { return paymentMethodsECR; }
            set { paymentMethodsECR = value; }
        }

        /// <summary>
        /// Auto-property with no default, so it is null until configured.
        /// </summary>
        public Albeno.Pos.UI.Forms.PurchaseWithCashBackConfiguration PurchaseWithCashBackConfiguration { get; set; }

        public bool Cover
        {
            get { return cover; }
            set { cover = value; }
        }

        /// <summary>
        /// Kept apart from the Deposits list and null until assigned.
        /// </summary>
        public Deposit EDepositOnEndSession { get; set; }

        public IList<Deposit> Deposits
        {
            get { return deposits; }
            set { deposits = value; }
        }

        public PaymentMethod Gratis
        {
            get { return gratis; }
            set { gratis = value; }
        }

        public string GratisHost
        {
            get { return gratisHost; }
            set { gratisHost = value; }
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public InsertCollection Inserts
        {
            get { return inserts; }
            set { inserts = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public PaymentMethod Partner
        {
            get { return partner; }
            set { partner = value; }
        }

        /// <summary>
        /// Exposed as PartnerAdvance but backed by the partnerAdvanced field.
        /// </summary>
        public PaymentMethod PartnerAdvance
        {
            get { return partnerAdvanced; }
            set { partnerAdvanced = value; }
        }

        public int Pricer
        {
            get { return pricer; }
            set { pricer = value; }
        }

        public PromoL1 PromoL1
        {
            get { return promoL1; }
            set { promoL1 = value; }
        }

        public long Ptr
        {
            get { return ptr; }
            set { ptr = value; }
        }

        public PaymentMethod Totaler
        {
            get { return totaler; }
            set { totaler = value; }
        }

        public PaymentMethod PaymentTaxFree
        {
            get { return paymentTaxFree; }
            set { paymentTaxFree = value; }
        }

        public PaymentMethod EftPayment
        {
            get { return eftPayment; }
            set { eftPayment = value; }
        }

        public PaymentMethod InstantPayment
        {
            get { return instantPayment; }
            set { instantPayment = value; }
        }

        public PaymentMethod ProfitApp
        {
            get { return profitApp; }
            set { profitApp = value; }
        }

        public PaymentMethod ProfitAppBacks
        {
            get { return profitAppBacks; }
            set { profitAppBacks = value; }
        }

        public Unit Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public PaymentMethod UserCards
        {
            get { return userCards; }
            set { userCards = value; }
        }

        /// <summary>
        /// Stored as an int, not a flag, and accepted without any range check.
        /// </summary>
        public int ZeroPrint
        {
            get { return zeroPrint; }
            set { zeroPrint = value; }
        }

        public bool UseGenericDocumentsImport
        {
            get { return useGenericDocumentsImport; }
            set { useGenericDocumentsImport = value; }
        }

        /// <summary>
        /// Getter-only, returning the same list instance on every call, so items added through it
        /// persist in this Sector.
        /// </summary>
        public IList<string> ImportDocumentAlphaCodesWebShop
        {
            get { return importDocumentAlphaCodesWebShop; }
        }

        public IList<string> ImportDocumentAlphaCodes
        {
            get { return importDocumentAlphaCodes; }
        }

        public IList<string> ExportDocumentAlphaCodes
        {
            get { return exportDocumentAlphaCodes; }
        }

        public IList<string> ImportWposDocumentAlphaCodes
        {
            get { return importWposDocumentAlphaCodes; }
        }

        public IList<string> ExportDocumentAlphaCodesItems2Doc
        {
            get { return exportDocumentAlphaCodesItems2Doc; }
        }

        public IList<string> BacksDocumentBo
        {
            get { return backsDocumentBo; }
        }

        public IList<string> BacksDocumentBill
        {
            get { return backsDocumentBill; }
        }

        public IList<string> PartnerDocumentEmbassies
        {
            get { return partnerDocumentEmbassies; }
        }

        public bool CardInsertForcedAuthorization
        {
            get { return cardInsertForcedAuthorization; }
            set { cardInsertForcedAuthorization = value; }
        }

        public LoyaltyCardType LoyaltyCard
        {
            get { return loyaltyCard; }
            set { loyaltyCard = value; }
        }

        public bool ExplicitBarcodeTradeItemChoice
        {
            get { return explicitBarcodeTradeItemChoice; }
            set { explicitBarcodeTradeItemChoice = value; }
        }

        public bool DiscountNonFiscalReceipt
        {
            get { return discountNonFiscalReceipt; }
            set { discountNonFiscalReceipt = value; }
        }

        /// <summary>
        /// Holds the dictionary created in the constructor unless replaced. It is separate from the
        /// WebCredits payment method below.
        /// </summary>
        public PaymentMethodDictionary PaymentMethodsWebCredit
        {
            get { return paymentMethodsWebCredit; }
            set { paymentMethodsWebCredit = value; }
        }

        /// <summary>
        /// Returns the code-2 Cheque-type method created in the constructor unless the setter has
        /// replaced it.
        /// </summary>
        public PaymentMethod WebCredits
        {
            get { return webcredits; }
            set { webcredits = value; }
        }

        /// <summary>
        /// Auto-property, null until assigned, unlike the payment-method dictionaries, which start
        /// empty.
        /// </summary>
        public PaymentMethodDocument PaymentMethodsAddministrativeBan { get; set; }
    }
}
