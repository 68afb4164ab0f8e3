/*
 * Describes one barcode-triggered bill discount: its code, amount limits, loyalty and receipt
 * options, the additional slip and online data. The constructor fixes every value except
 * ApplyToItems, which starts as AllExceptSpecified. The four lists start empty and are handed out
 * as live lists for callers to fill. MinimalAmount and MaxAmount feed
 * BarcodeBillDiscountValidator.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountDiscount
    {
        private readonly int id;
        private readonly string code;
        private readonly decimal minimalAmount;
        /// <summary>
        /// Null means no upper limit; BarcodeBillDiscountValidator then checks minimums only.
        /// </summary>
        private readonly decimal? maxAmount;
        /// <summary>
        /// The only field that is not readonly, so the application mode can be changed after
        /// construction.
        /// </summary>
        private ApplicationBehaviorType applyToItems;
        private readonly bool loyaltyConditioned;
        private readonly bool printNonFiscalReceipt;
        private readonly string currencyDisplayShortName;
        /// <summary>
        /// The references are readonly but the contents are not; the properties return these same
        /// list objects.
        /// </summary>
        private readonly IList<int> tradeItems;
        private readonly IList<int> tradeItemExceptions;
        private readonly IList<String> loyaltySeries;
        private readonly IList<String> loyaltyClubCards;
        private readonly BillDiscountAdditionalSlip billDiscountAdditionalSlip;
        private readonly string discountDescription; 

        /// <summary>
        /// maxAmount comes last and is nullable; the online discount data and the regular-discount
        /// flag go to get-only properties with private setters.
        /// </summary>
        public BarcodeBillDiscountDiscount(
            int id,
            string code,
            decimal minimalAmount,
            bool loyaltyConditioned,            
            bool printNonFiscalReceipt,
            string currencyDisplayShortName,
            BillDiscountAdditionalSlip billDiscountAdditionalSlip,
            Albeno.Pos.LoyaltyWeb.BarCodeDiscountOnLine barCodeDiscountOnLine,
            bool allowDiscountOnRegularDiscount,
            string discountDescription,
            decimal? maxAmount)
        {
            this.id = id;
            this.code = code;
            this.minimalAmount = minimalAmount;
            this.loyaltyConditioned = loyaltyConditioned;
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;
            this.maxAmount = maxAmount;
            this.discountDescription = discountDescription;
            applyToItems = ApplicationBehaviorType.AllExceptSpecified;
            tradeItems = new List<int>();
            tradeItemExceptions = new List<int>();
            loyaltySeries = new List<string>();
            loyaltyClubCards = new List<string>();
            this.billDiscountAdditionalSlip = billDiscountAdditionalSlip;
            BarCodeDiscountOnLine = barCodeDiscountOnLine;
            AllowDiscountOnRegularDiscount = allowDiscountOnRegularDiscount;
        }

        public int Id { get { return id; } }
        public string DiscountDescription { get { return discountDescription; } }
        public string Code { get { return code; } }
        public decimal MinimalAmount { get { return minimalAmount; } }
        public decimal? MaxAmount { get { return maxAmount; } }
        public ApplicationBehaviorType ApplyToItems { get { return applyToItems; } set { applyToItems = value; } }
        public bool LoyaltyConditioned { get { return loyaltyConditioned; } }
        public bool PrintNonFiscalReceipt { get { return printNonFiscalReceipt; } }
        public string CurrencyDisplayShortName { get { return currencyDisplayShortName; } }
        /// <summary>
        /// Returns the live list, so items added by callers change this discount itself.
        /// </summary>
        public IList<int> TradeItems { get { return tradeItems; } }
        public IList<int> TradeItemExceptions { get { return tradeItemExceptions; } }
        public IList<String> LoyaltySeries { get { return loyaltySeries; } }
        public IList<String> LoyaltyClubCards { get { return loyaltyClubCards; } }
        public BillDiscountAdditionalSlip BillDiscountAdditionalSlip { get { return billDiscountAdditionalSlip; } }
        /// <summary>
        /// The private setter is used only in the constructor.
        /// </summary>
        public Albeno.Pos.LoyaltyWeb.BarCodeDiscountOnLine BarCodeDiscountOnLine { get; private set; }
        public bool AllowDiscountOnRegularDiscount { get; private set; }
    }
}
