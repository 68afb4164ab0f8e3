/*
 * CardTotal holds counts and amounts of debits, credits and adjustments for one card name;
 * CardTotals groups a list of them with Bid and Tid strings.
 */
using System.Collections.Generic;

namespace Albeno.IngenicoBull
{
    public class CardTotal
    {
        public string CardName { get; set; } 
        public int DebitsNumberOf { get; set; }
        public long DebitsAmount { get; set; }
        public int CreditsNumberOf { get; set; }
        public long CreditsAmount { get; set; }
        public int AdjustmentsNumberOf { get; set; }
        public long AdjustmentsAmount { get; set; }
    }

    public class CardTotals
    {
        private IList<CardTotal> cardTotal;
        private string bid;
        private string tid;
        
        public CardTotals()
        {
            // Ensures a new instance starts with an empty list, not null.
            this.Clears();
        }

        public IList<CardTotal> CardTotal
        {
            get { return cardTotal; }
            set { cardTotal = value; }
        }
        public string Bid
        {
            get { return bid; }
            set { bid = value; }
        }

        public string Tid
        {
            get { return tid; }
            set { tid = value; }
        }

        /// <summary>
        /// Replaces the list with a new empty one rather than clearing it, so any list obtained
        /// earlier keeps its entries; both identifiers become empty strings.
        /// </summary>
        public void Clears()
        {
            this.cardTotal = new List<CardTotal>();
            this.bid = string.Empty;
            this.tid = string.Empty;
        }
    }
}
