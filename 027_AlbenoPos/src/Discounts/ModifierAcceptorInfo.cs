/*
 * Immutable flag record telling whether a modifier is loyalty-conditioned, set once through its
 * internal constructor.
 */
namespace Albeno.Pos.Discounts
{
    internal class ModifierAcceptorInfo
    {
        private readonly bool loyaltyConditioned;

        internal bool LoyaltyConditioned
        {
            get
            {
                return loyaltyConditioned;
            }
        }

        internal ModifierAcceptorInfo(bool loyaltyConditioned)
        {
            this.loyaltyConditioned = loyaltyConditioned;
        }
    }
}
