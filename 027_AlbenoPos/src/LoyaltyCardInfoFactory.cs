/*
 * Returns null for a null or empty card id, so callers treat null as no card.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    class LoyaltyCardInfoFactory
    {
        internal ILoyaltyCardInfo Create(LoyaltyCardType loyaltyCard, string cardId)
        {
            if (string.IsNullOrEmpty(cardId))
                return null;

            return new LoyaltyCard(loyaltyCard, cardId);
        }
    }
}
