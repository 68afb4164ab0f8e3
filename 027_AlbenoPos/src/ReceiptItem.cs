/*
 * Represents one receipt line, tied to a ReceiptRecord for its original price and a TradeItem for
 * its fiscal price. No amount or price is computed here. Each call packs original price, count,
 * discount percent and price into a SaleItem and hands it to the fiscal printer given at
 * construction. That printer also decides whether receipt totals are rounded. Record and Fiscal
 * must be set before any amount or price call, since both are dereferenced.
 */
using System;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal class ReceiptItem
    {
        /// <summary>
        /// Fixed at construction and passed on by Copy, so a copy computes through the same
        /// printer.
        /// </summary>
        private readonly IFiscal fiscalPrinter;
        private bool accumulate;
        private DateTime date;
        private DateTime dateUser;
        private int ean;
        private decimal count;
        private bool isCheckoutCount;
        private decimal countNotAccepted;
        private decimal countAccepted;
        private bool kpos;
        /// <summary>
        /// Starts at -1, so a new line has no pair until one is assigned.
        /// </summary>
        private int pair = -1;
        private ReceiptRecord record;
        private int user;
        private decimal discountPercent;
        private int discountOrigin;
        private TradeItem fiscal;
        private bool forcedDiscountApplied;
        private DiscountForcedReceiptParameters forcedReceiptParameters;
        private string barcodeoriginal;
        private int acModel;
        private int acModelOrigin;
        private bool loyaltyCardNumberDiscountApplied;
        private ReceiptItemPackagingStatusType receiptItemPackagingStatusType;
        private ReceiptItemStatusType itemStatusType;

        /// <summary>
        /// Date takes the creation time, and DateUser stays at DateTime.MinValue until it is set.
        /// </summary>
        public ReceiptItem(IFiscal fiscalPrinter)
        {
            date = DateTime.Now;
            dateUser = DateTime.MinValue;
            this.fiscalPrinter = fiscalPrinter;
        }

        public ReceiptItem Copy()
        {
            // Shallow copy: Record and Fiscal are shared with the source. Accumulate,
            // CountAccepted, Kpos, Pair, DiscountPercent, DiscountOrigin, ForcedReceiptParameters,
            // LoyaltyCardNumberDiscountApplied, ReceiptItemPackagingStatusType and
            // AdditionalDataOnReceiptItem keep their defaults, so the copy computes with a zero
            // discount percent until one is set.
            return new ReceiptItem(this.fiscalPrinter) {Date = this.Date, DateUser = this.DateUser, Ean = this.Ean, Count = this.Count, IsCheckoutCount = this.IsCheckoutCount, CountNotAccepted = this.CountNotAccepted, Record = this.Record, User = this.User, Fiscal = this.Fiscal, acModel = acModel, acModelOrigin = acModelOrigin, BarcodeOriginal = BarcodeOriginal, ItemStatusType = this.ItemStatusType, GuidId = this.GuidId, ForcedDiscountApplied = this.ForcedDiscountApplied};
        }

        /// <summary>
        /// Carried over by Copy, so a copy keeps the same identifier as its source.
        /// </summary>
        public Guid GuidId
        {
            get; set;
        }

        public int AcModel
        {
            get { return acModel; }
            set { acModel = value; }
        }

        public int AcModelOrigin
        {
            get { return acModelOrigin; }
            set { acModelOrigin = value; }
        }

        public bool Accumulate
        {
            get { return accumulate; }
            set { accumulate = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public DateTime DateUser
        {
            get { return dateUser; }
            set { dateUser = value; }
        }

        public int Ean
        {
            get { return ean; }
            set { ean = value; }
        }

        public decimal Count
        {
            get { return count; }
            set { count = value; }
        }

        public bool IsCheckoutCount
        {
            get { return isCheckoutCount; }
            set { isCheckoutCount = value; }
        }

        public decimal CountNotAccepted
        {
            get { return countNotAccepted; }
            set { countNotAccepted = value; }
        }

        public decimal CountAccepted
        {
            get { return countAccepted; }
            set { countAccepted = value; }
        }

        public bool Kpos
        {
            get { return kpos; }
            set { kpos = value; }
        }

        public int Pair
        {
            get { return pair; }
            set { pair = value; }
        }

        public ReceiptRecord Record
        {
            get { return record; }
            set { record = value; }
        }

        public int User
        {
            get { return user; }
            set { user = value; }
        }

        public decimal DiscountPercent
        {
            get { return discountPercent; }
            set { discountPercent = value; }
        }

        public int DiscountOrigin
        {
            get { return discountOrigin; }
            set { discountOrigin = value; }
        }

        public TradeItem Fiscal
        {
            get { return fiscal; }
            set { fiscal = value; }
        }

        public bool ForcedDiscountApplied
        {
            get { return forcedDiscountApplied; }
            set { forcedDiscountApplied = value; }
        }

        public bool LoyaltyCardNumberDiscountApplied
        {
            get { return loyaltyCardNumberDiscountApplied; }
            set { loyaltyCardNumberDiscountApplied = value; }
        }

        public string BarcodeOriginal
        {
            get { return barcodeoriginal; }
            set { barcodeoriginal = value; }
        }

        public ReceiptItemPackagingStatusType ReceiptItemPackagingStatusType
        {
            get { return receiptItemPackagingStatusType; }
            set { receiptItemPackagingStatusType = value; }
        }

        public DiscountForcedReceiptParameters ForcedReceiptParameters
        {
            get { return forcedReceiptParameters; }
            set { forcedReceiptParameters = value; }
        }

        public decimal GetAmountFromDiscount()
        {                                    
            // Uses the line's own count; Receipt.Total calls the count overload directly when a
            // Kpos2 count applies.
            return this.GetAmountFromDiscount(this.count);            
        }

        public decimal GetAmountFromDiscountCurrent(decimal price, decimal count)
        {
            // Same calculation as GetAmountFromDiscount, but with the caller's price and count in
            // place of Fiscal.Price and the line count.
            SaleItem saleItem = new SaleItem(record.OriginalPrice, count, discountPercent, price, this.Fiscal.UsePriceAlways);
            return fiscalPrinter.CalculateItemAmount(saleItem);
        }
        
        public decimal GetAmountFromDiscount(decimal count)
        {            
            SaleItem saleItem = new SaleItem(record.OriginalPrice, count, discountPercent, this.Fiscal.Price,this.Fiscal.UsePriceAlways);
            return fiscalPrinter.CalculateItemAmount(saleItem);            
        }

        public decimal GetPriceFromDiscount()
        {
            // Asks the printer for a unit price rather than an amount, using the line's own count
            // and Fiscal.Price.
            SaleItem saleItem = new SaleItem(record.OriginalPrice, count, discountPercent, this.Fiscal.Price,this.Fiscal.UsePriceAlways);
            return fiscalPrinter.CalculateItemPrice(saleItem);            
        }

        public IAdditionalDataOnReceiptItem AdditionalDataOnReceiptItem
        {
            get; set;
        }

        public bool FiscalPrinterRoundTotalOnPayment
        {
            // Read by Receipt.Total to decide whether the receipt total is rounded to whole units.
            get { return fiscalPrinter.RoundTotalOnPayment; }
        }

        public ReceiptItemStatusType ItemStatusType
        {
            get { return itemStatusType; }
            set { itemStatusType = value; }
        }
    }
}
