namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The total of the draft, the receipt after its discounts; the info tells what the buyer
    /// saves against the receipt's own total.
    /// </summary>
    internal class ReceiptItemDisplayTotalDiscountDraft : IReceiptItemDisplayTotalDiscount
    {
        private string discountInfo = string.Empty;

        public decimal TotalWithBenefit(Draft _draft, decimal _total)
        {
            if (_draft == null || _draft.Items.Count == 0)
            {
                discountInfo = string.Empty;
                return _total;
            }
            decimal total = _draft.Items.Total;
            decimal saving = _total - total;
            discountInfo = saving > 0 ? "UŠTEDA: " + saving.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) : string.Empty;
            return total;
        }

        public string DiscountInfo
        {
            get { return discountInfo; }
        }
    }
}
