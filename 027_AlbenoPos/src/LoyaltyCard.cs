/*
 * Pairs a loyalty card type with its card id. The constructor sets both, so the Internal default
 * is always replaced.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    class LoyaltyCard : ILoyaltyCardInfo
    {
        private string cardId;
        private LoyaltyCardType loyaltyCard = LoyaltyCardType.Internal;
        
        internal LoyaltyCard(LoyaltyCardType loyaltyCard, string cardId)
        {
            this.loyaltyCard = loyaltyCard;
            this.cardId = cardId;
        }

        public LoyaltyCardType LoyaltyCardType
        {
            get { return loyaltyCard; }
        }

        public string CardId
        {
            get { return cardId; }
        }
    }
}
