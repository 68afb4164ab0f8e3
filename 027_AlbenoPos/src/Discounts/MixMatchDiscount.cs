/*
 * Data holder for a MixMatch discount: an id, ValidFrom and ValidTo bounds, a minimal valid
 * quantity, a discount percent, the trade items, a flag for printing a non-fiscal receipt and a
 * currency display short name. Every field is set once in the constructor. Only the trade item
 * list, created empty there, can change afterwards through its getter.
 */
using System;
using System.Collections.Generic;
namespace Albeno.Pos.Discounts
{
    internal class MixMatchDiscount
    {
        private readonly int id;
        private readonly DateTime validFrom;
        private readonly DateTime validTo;
        private readonly int minimalValidQuantity;
        private readonly decimal discountPercent;
        /// <summary>
        /// Readonly only as a reference; the list contents stay mutable.
        /// </summary>
        private readonly IList<TradeItem> tradeItems;
        private readonly bool printNonFiscalReceipt;
        private readonly string currencyDisplayShortName;
        public int Id
        {
            get
            {
                return id;
            }
        }

        public DateTime ValidFrom
        {
            get
            {
                return validFrom;
            }
        }

        public DateTime ValidTo
        {
            get
            {
                return validTo;
            }
        }

        public int MinimalValidQuantity
        {
            get
            {
                return minimalValidQuantity;
            }
        }

        public decimal DiscountPercent
        {
            get
            {
                return discountPercent;
            }
        }

        public IList<TradeItem> TradeItems
        {
            get
            {
                return tradeItems;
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

        public MixMatchDiscount(int id, DateTime validFrom, DateTime validTo, int minimalValidQuantity, decimal discountPercent, bool printNonFiscalReceipt, string currencyDisplayShortName)
        {
            // The list starts empty and is not a constructor argument, so trade items are added
            // through TradeItems after construction.
            this.tradeItems = new List<TradeItem>();
            this.id = id;
            this.validFrom = validFrom;
            this.validTo = validTo;
            this.minimalValidQuantity = minimalValidQuantity;
            this.discountPercent = discountPercent;
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;
        }
    }
}
