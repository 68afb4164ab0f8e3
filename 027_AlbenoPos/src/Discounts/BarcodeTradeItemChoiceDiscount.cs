#region Using Directives

using System.Collections.Generic;
using Albeno.Pos.LoyaltyWeb;

#endregion

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Holds the settings of a barcode discount that applies to chosen trade items. It starts in
    /// AllExceptSpecified mode with empty lists, so until configured it applies to every item and
    /// matches no loyalty series or club.
    /// </summary>
    internal class BarcodeTradeItemChoiceDiscount
    {
        #region Constructors

        public BarcodeTradeItemChoiceDiscount(int id, string code, decimal minimalAmount, bool loyaltyConditioned, decimal maximalTradeItemPrice, bool explicitChoice, bool printNonFiscalReceipt, string currencyDisplayShortName, BarCodeDiscountOnLine barCodeDiscountOnLine, bool allowDiscountOnRegularDiscount)
        {
            this.id = id;
            this.code = code;
            this.minimalAmount = minimalAmount;
            this.loyaltyConditioned = loyaltyConditioned;
            this.maximalTradeItemPrice = maximalTradeItemPrice;
            this.explicitChoice = explicitChoice;
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;
            // With an empty exception list this default lets every item through.
            applyToItems = ApplicationBehaviorType.AllExceptSpecified;
            tradeItems = new List<int>();
            tradeItemExceptions = new List<int>();
            loyaltySeries = new List<string>();
            loyaltyClubCards = new List<string>();
            this.BarCodeDiscountOnLine = barCodeDiscountOnLine;
            this.AllowDiscountOnRegularDiscount = allowDiscountOnRegularDiscount;
        }

        #endregion

        #region Properties

        public int Id
        {
            get { return id; }
        }

        public string Code
        {
            get { return code; }
        }

        public decimal MinimalAmount
        {
            get { return minimalAmount; }
        }

        public ApplicationBehaviorType ApplyToItems
        {
            get { return applyToItems; }
            set { applyToItems = value; }
        }

        public bool LoyaltyConditioned
        {
            get { return loyaltyConditioned; }
        }

        public bool ExplicitChoice
        {
            get { return explicitChoice; }
        }

        public bool PrintNonFiscalReceipt
        {
            get { return printNonFiscalReceipt; }
        }

        public string CurrencyDisplayShortName
        {
            get { return currencyDisplayShortName; }
        }

        public IList<int> TradeItems
        {
            get { return tradeItems; }
        }

        public IList<int> TradeItemExceptions
        {
            get { return tradeItemExceptions; }
        }

        public decimal MaximalTradeItemPrice
        {
            get { return maximalTradeItemPrice; }
        }

        public IList<string> LoyaltySeries
        {
            get { return loyaltySeries; }
        }

        public IList<string> LoyaltyClubCards
        {
            get { return loyaltyClubCards; }
        }

        public BarCodeDiscountOnLine BarCodeDiscountOnLine { get; private set; }

        public bool AllowDiscountOnRegularDiscount { get; private set; }

        #endregion

        #region Fields

        /// <summary>Discount identifier.
        /// </summary> 

        private readonly int id;

        /// <summary>Discount code.
        /// </summary> 

        private readonly string code;

        /// <summary>Minimal amount to apply discount.
        /// </summary> 

        private readonly decimal minimalAmount;

        /// <summary>Specifies how discount is to be applied to other trade items on the same bill. 
        /// Specified values allows their application and AllExceptSpecified values forbids it.
        /// </summary> 

        private ApplicationBehaviorType applyToItems;

        /// <summary>Defines whether loyalty activation is required in order to apply discount. 
        /// If true loyalty activation is required in order to apply discount.
        /// </summary> 

        private readonly bool loyaltyConditioned;

        /// <summary>
        /// Upper price limit for a trade item the discount may apply to.
        /// </summary>
        private readonly decimal maximalTradeItemPrice;

        /// <summary>Defines whether cashier can explicitly choose to use discount.
        /// </summary> 

        private readonly bool explicitChoice;

        /// <summary>
        /// Whether a non-fiscal report is printed for this discount.
        /// </summary>
        private readonly bool printNonFiscalReceipt;

        /// <summary>Currency short name.
        /// </summary> 

        private readonly string currencyDisplayShortName;


        /// <summary>Trade item identifiers that allow barcode application. Might be empty.
        /// </summary> 

        private readonly IList<int> tradeItems;

        /// <summary>Trade item identifiers that forbids barcode application. Might be empty.
        /// </summary> 

        private readonly IList<int> tradeItemExceptions;

        /// <summary>
        /// Loyalty identifier series that activate a loyalty-conditioned discount.
        /// </summary>
        private readonly IList<string> loyaltySeries;

        /// <summary>
        /// Loyalty club cards whose members activate a loyalty-conditioned discount.
        /// </summary>
        private readonly IList<string> loyaltyClubCards;

        #endregion
    }
}
