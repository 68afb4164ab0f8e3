/*
 * Wraps a promo message discount so its text can be fetched for a requested message type. Every
 * draft and receipt method is empty, so it changes nothing. Activate and Deactivate ignore loyalty
 * cards; only ActivateManualy changes IsActive.
 */
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Discounts
{
    internal class PromoMessageOnScreenReceiptModifier : IReceiptModifier, IModifierActivator
    {
        private readonly PromoMessageOnScreen discount;
        private bool active;

        public PromoMessageOnScreenReceiptModifier(PromoMessageOnScreen discount, int idDiscount)
        {
            this.discount = discount;
            // Writes the id into the discount object passed in, so every holder of that object
            // sees it.
            this.discount.IdDiscount = idDiscount;
        }

        #region IReceiptModifier Members

        public DiscountType Discount
        {
            get { return DiscountType.PromoMessageOnScreen; }
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
        }

        #endregion

        public string ShowMessageOnScreen(PromoMessageOnScreenType promoMessageOnScreenType)
        {
            string message = discount.Text;
            // The text is returned only when ShowOnScreen is set and the configured type equals
            // the requested one or is Both, so a Both message answers either request; otherwise an
            // empty string is returned.
            if (discount.ShowOnScreen == false || (discount.TypePromoMessage != promoMessageOnScreenType && discount.TypePromoMessage != PromoMessageOnScreenType.Both))
                message = string.Empty;
            return message;
        }

        public PromoMessageOnScreenType GetPromoMessageOnScreenType()
        {
            return discount.TypePromoMessage;
        }

        #region IModifierActivator Members

        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
        }

        public void Deactivate()
        {
        }

        public void ActivateManualy(bool activate)
        {
            active = activate;
        }

        public bool IsActive { get { return active; } }

        #endregion
    }
}
