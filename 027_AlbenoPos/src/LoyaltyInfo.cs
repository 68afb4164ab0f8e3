/*
 * Gathers a customer's loyalty data: an identifier plus per-payment-method and per-trade-item
 * point records added through the Add overloads. Points totals both lists on each read.
 */
using System.Collections.Generic;

namespace Albeno.Pos
{
    class LoyaltyInfo
    {
        #region Private vars
        private string customerIdentifier;

        /// <summary>
        /// Readonly only fixes the list objects; the properties below return the same lists, so
        /// callers can still change their contents.
        /// </summary>
        private readonly IList<PaymentMethodLoyaltyInfo> paymentMethods;
        private readonly IList<TradeItemLoyaltyInfo> tradeItems;
        #endregion

        #region Constructors
        public LoyaltyInfo()
        {
            paymentMethods = new List<PaymentMethodLoyaltyInfo>();
            tradeItems = new List<TradeItemLoyaltyInfo>();
        }
        #endregion

        #region Methods
        public void Add(TradeItemLoyaltyInfo item)
        {
            tradeItems.Add(item);
        }

        public void Add(PaymentMethodLoyaltyInfo method)
        {
            paymentMethods.Add(method);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Lista informacija o metodama placanja.
        /// </summary>
        public IList<PaymentMethodLoyaltyInfo> PaymentMethods
        {
            get { return paymentMethods; }
        }

        /// <summary>
        /// Lista informacija o stavkama prodaje.
        /// </summary>
        public IList<TradeItemLoyaltyInfo> TradeItems
        {
            get { return tradeItems; }
        }

        /// <summary>
        /// Broj za identifikaciju kupca.
        /// </summary>
        public string CustomerIdentifier
        {
            get { return customerIdentifier; }
            set { customerIdentifier = value; }
        }

        /// <summary>
        /// True as soon as any identifier is set, even an empty string; only null counts as
        /// inactive.
        /// </summary>
        public bool IsActive
        {
            get { return customerIdentifier != null; }
        }

        /// <summary>
        /// Vrni stevilo bonus tockov za kupca.
        /// </summary>
        public int Points
        {
            // Each list is summed as a decimal and truncated to int on its own before the two are
            // added. Example: payment points 2.6 and item points 3.7 give 2 + 3 = 5, not 6.
            get
            {
                decimal sumPoints = 0;
                decimal tradeItemsPoints = 0;

                foreach (PaymentMethodLoyaltyInfo method in paymentMethods)
                {
                    sumPoints += method.Points;
                }

                foreach (TradeItemLoyaltyInfo item in tradeItems)
                {
                    tradeItemsPoints += item.Points;
                }
                return (int)sumPoints + (int)tradeItemsPoints;
            }
        }
        #endregion
    }
}
