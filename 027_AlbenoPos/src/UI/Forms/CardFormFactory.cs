using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    class CardFormFactory
    {
        /// <summary>
        /// Every card type other than SuperCard gets the GarraNor form.
        /// </summary>
        internal static ICardForm Get(LoyaltyCardType cardType)
        {
            if (cardType == LoyaltyCardType.SuperCard)
                return new SuperCard();
            else
                return new GarraNor();

        }
    }
}
