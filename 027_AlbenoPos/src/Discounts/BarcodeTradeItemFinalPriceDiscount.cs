/*
 * Describes a barcode final-price discount. It holds an id and code, a minimal amount, a maximal
 * trade item price, loyalty conditioning, printing options, an online-discount reference and a
 * flag that allows discount on regular discount. The scalar values are fixed in the constructor.
 * The Items, LoyaltySeries and LoyaltyClubCards lists start empty and are filled through their
 * getters, which return the live lists.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    class BarcodeTradeItemFinalPriceDiscount
    {
        private readonly int id;
        private readonly string code;
        private readonly decimal minimalAmount;
        private readonly bool loyaltyConditioned;
        private readonly decimal maximalTradeItemPrice;
        private readonly bool printNonFiscalReceipt;
        private readonly string currencyDisplayShortName;
        /// <summary>
        /// readonly fixes only the list references; entries added through the getters change the
        /// contents after construction.
        /// </summary>
        private readonly IList<BarcodeTradeItemFinalPriceDiscountItem> items;
        private readonly IList<string> loyaltySeries;
        private readonly IList<string> loyaltyClubCards;

        /// <summary>
        /// No argument is validated, so a null code or negative amounts are stored as given.
        /// </summary>
        public BarcodeTradeItemFinalPriceDiscount(int id, string code, decimal minimalAmount, bool loyaltyConditioned, decimal maximalTradeItemPrice, bool printNonFiscalReceipt, string currencyDisplayShortName, LoyaltyWeb.BarCodeDiscountOnLine barCodeDiscountOnLine, bool allowDiscountOnRegularDiscount)
        {
            this.id = id;
            this.code = code;
            this.minimalAmount = minimalAmount;
            this.loyaltyConditioned = loyaltyConditioned;
            this.maximalTradeItemPrice = maximalTradeItemPrice;
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;

            items = new List<BarcodeTradeItemFinalPriceDiscountItem>();
            loyaltySeries = new List<string>();
            loyaltyClubCards = new List<string>();

            // These two values are set once here, and their private setters keep them fixed
            // afterwards.
            BarCodeDiscountOnLine = barCodeDiscountOnLine;
            AllowDiscountOnRegularDiscount = allowDiscountOnRegularDiscount;
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public string Code
        {
            get
            {
                return code;
            }
        }
        public decimal MinimalAmount
        {
            get
            {
                return minimalAmount;
            }
        }
        public bool LoyaltyConditioned
        {
            get
            {
                return loyaltyConditioned;
            }
        }
        public bool PrintNonFiscalReceipt
        {
            get
            {
                return printNonFiscalReceipt;
            }
        }
        public string CurrencyDisplayShortName
        {
            get
            {
                return currencyDisplayShortName;
            }
        }
        public IList<BarcodeTradeItemFinalPriceDiscountItem> Items
        {
            get
            {
                return items;
            }
        }

        public decimal MaximalTradeItemPrice
        {
            get
            {
                return maximalTradeItemPrice;
            }
        }

        public IList<string> LoyaltySeries
        {
            get
            {
                return loyaltySeries;
            }
        }
        
        public IList<string> LoyaltyClubCards
        {
            get
            {
                return loyaltyClubCards;
            }
        }

        /// <summary>
        /// Holds whatever reference was passed to the constructor, null included.
        /// </summary>
        public LoyaltyWeb.BarCodeDiscountOnLine BarCodeDiscountOnLine
        {
            get;
            private set;
        }

        public bool AllowDiscountOnRegularDiscount
        {
            get;
            private set;
        }
    }
}
