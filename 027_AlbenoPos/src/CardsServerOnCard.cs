/*
 * Looks up a card through the host's Carder and packages the filled Card, the returned message and
 * any loyalty discounts into a result with a new Guid.
 */
using System;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Card=Albeno.Pos.CardsServer.Card;

namespace Albeno.Pos {
    internal class CardsServerOnCard {
        readonly Host host;

        internal CardsServerOnCard(Host host)
            : this(host, true) {
        }

        /// <summary>
        /// With reset true, the host's current card is cleared first.
        /// </summary>
        internal CardsServerOnCard(Host host, bool reset) {
            this.host = host;
            if (reset) host.Carder.Card = null;
        }

        internal ICardsServerResult Get(Guid card, string alter, bool manual, bool buffer) {
            var c = new Card();
            string ret = host.Carder.Get(card, alter, manual, buffer, c);
			LoyaltyDiscounts loyaltyDiscounts = new LoyaltyDiscounts();

			// A null or empty message counts as success; only then is host.Carder.Card read, so on
			// failure the discount list stays empty.
			if (string.IsNullOrEmpty(ret))
			{
				loyaltyDiscounts.LoyaltyPtr = host.Carder.Card.Ptr.ToString();
				foreach (CardsServer.LoyaltyCardDiscount x in host.Carder.Card.LoyaltyCardDiscounts)
				{
					loyaltyDiscounts.DiscountList.Add(new LoyaltyDiscount() 
				{
					 DiscountType = (Pos.Discounts.DiscountType)x.DiscountType,
					 PtrDiscount = x.PtrDiscount
				});

				}
			}
            
			
            return new CardsServerResult(c, ret, Guid.NewGuid(), card, loyaltyDiscounts);
        }

        /// <summary>
        /// Buffering defaults to true.
        /// </summary>
        internal ICardsServerResult Get(Guid card, string alter, bool manual) {
            return Get(card, alter, manual, true);
        }
    }
}
