using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Chooses how the receipt list shows a new draft: with an identified loyalty card the draft's
    /// (member) values and total, with a discount card's percent the total less that percent,
    /// otherwise the receipt alone.
    /// </summary>
    internal class ReceiptItemDisplayManagerFactory
    {
        public IReceiptItemDisplayManager Create(ILoyaltyCardValidator loyaltyCardValidator, Albeno.Pos.Hosts.Host host, decimal percent)
        {
            if (loyaltyCardValidator != null && !string.IsNullOrEmpty(loyaltyCardValidator.CardNumber))
            {
                return new ReceiptItemDisplayManagerDraft(new ReceiptItemDisplayTotalDiscountDraft());
            }
            if (percent > 0)
            {
                return new ReceiptItemDisplayManagerDraft(new ReceiptItemDisplayTotalDiscountPercent(percent));
            }
            return new ReceiptItemDisplayManagerDefault();
        }
    }
}
