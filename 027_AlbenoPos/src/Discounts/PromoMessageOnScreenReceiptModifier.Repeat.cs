/*
 * Holds an on-screen promotional message instead of changing the draft; the receipt and draft
 * hooks, Activate and Deactivate all do nothing. The constructor writes idDiscount into the
 * discount object passed in. ShowMessageOnScreen returns the text for the requested message type,
 * and ActivateManualy sets the flag that IsActive reports.
 */
namespace Albeno.Pos.Discounts
{
    using Albeno.Pos.Hosts;



    /// <summary>
    /// Ovaj se modifier koristi za promo poruke na ekranu.
    /// </summary>
    class PromoMessageOnScreenReceiptModifier : IReceiptModifier, IModifierActivator
    {
        private readonly PromoMessageOnScreen discount;

        private bool active;

        public PromoMessageOnScreenReceiptModifier(
            PromoMessageOnScreen discount,
            int idDiscount)
        {
            this.discount = discount;
            this.discount.IdDiscount = idDiscount; 
        }



        /// <summary>
        /// Vraca koji je tip modifiera.
        /// </summary>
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
            return;
        }

        public string ShowMessageOnScreen(PromoMessageOnScreenType promoMessageOnScreenType)
        {
            string text = discount.Text;

            // Returns empty when on-screen display is off, or when the message's type is neither
            // the requested one nor Both. A Both message is returned for any requested type.
            if (!discount.ShowOnScreen
                || (discount.TypePromoMessage != promoMessageOnScreenType && discount.TypePromoMessage != PromoMessageOnScreenType.Both))
                text = string.Empty;

            return text;

        }

        public PromoMessageOnScreenType GetPromoMessageOnScreenType()
        {

            return discount.TypePromoMessage;

        }


        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
          }

        public void Deactivate()
        {
        }

        /// <summary>
        /// This is the only place the flag changes; Activate and Deactivate leave it alone.
        /// </summary>
        public void ActivateManualy(bool activate)
        {
            active = activate;
        }



        /// <summary>
        /// Popust je aktivan.
        /// </summary>
        public bool IsActive
        {
            get { return active; }
        }

    }
}
