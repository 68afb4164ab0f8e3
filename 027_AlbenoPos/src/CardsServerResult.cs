/*
 * Holds the outcome of a card lookup: the card, the carderGet text, two GUIDs and the loyalty
 * discounts. All of these are fixed at construction and read back through getter-only properties.
 * Only TransactionReport can be replaced afterwards.
 */
namespace Albeno.Pos
{
    using System;
    using CardsServer;

    /// <summary>
    /// Cards service result.   
    /// </summary>
    internal class CardsServerResult : ICardsServerResult
    {
        private readonly Card cardsServer;
        private readonly string carderGet;
        private readonly Guid guid;
        private readonly Guid cardGuid;
        private readonly LoyaltyDiscounts loyaltyDiscounts;

        internal CardsServerResult(
            Card cardsServer, 
            string carderGet, 
            Guid guid, 
            Guid cardGuid, 
            LoyaltyDiscounts loyaltyDiscounts)
        {
            this.cardsServer = cardsServer;
            this.carderGet = carderGet;
            this.guid = guid;
            this.cardGuid = cardGuid;
            // Starts as CardsTransactionNull, whose methods return null, so a result whose report
            // is never assigned yields no report lines rather than a null object reference.
            TransactionReport = new CardsTransactionNull();
            this.loyaltyDiscounts = loyaltyDiscounts;
        }

        public Card CardsServer
        {
            get
            {
                return cardsServer;
            }
        }

        public string CarderGet
        {
            get
            {
                return carderGet;
            }
        }

        public Guid Guid
        {
            get
            {
                return guid;
            }
        }

        public Guid CardGuid
        {
            get
            {
                return cardGuid;
            }
        }

        /// <summary>
        /// Settable so that a caller can attach a real report after the result has been built.
        /// </summary>
        public ICardsTransactionReport TransactionReport { get; set; }

        public LoyaltyDiscounts LoyaltyDiscounts
        {
            get
            {
                return loyaltyDiscounts;
            }
        }
    }
}
