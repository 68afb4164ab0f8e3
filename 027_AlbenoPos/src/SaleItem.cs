/*
 * Immutable inputs for one line's price calculation: original price, quantity, discount percent,
 * applied price and the UsePriceAlways flag. ReceiptItem builds one per call and passes it to the
 * fiscal printer, which computes the amount or unit price. No calculation happens in this class.
 */
namespace Albeno.Pos {
    internal class SaleItem {
        private readonly decimal originalPrice;
        private readonly decimal quantity;
        private readonly decimal discountPercent;
        private readonly decimal appliedPrice;
        private readonly bool usePriceAlways;

        public SaleItem(decimal originalPrice, decimal quantity, decimal discountPercent, decimal appliedPrice, bool usePriceAlways) {
            this.originalPrice = originalPrice;
            this.quantity = quantity;
            this.discountPercent = discountPercent;
            this.appliedPrice = appliedPrice;
            this.usePriceAlways = usePriceAlways;
        }

        public decimal OriginalPrice {
            get { return originalPrice; } }

        public decimal Quantity {
            get { return quantity; } }

        public decimal DiscountPercent {
            get { return discountPercent; } }

        public decimal AppliedPrice {
            get { return appliedPrice; } }

        public bool UsePriceAlways {
            get { return usePriceAlways; }
        }
    }
}
