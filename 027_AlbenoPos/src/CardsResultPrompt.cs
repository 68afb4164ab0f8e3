namespace Albeno.Pos
{
    using System;
    using System.Collections.Specialized;
    using CardsServer;
    using SCO;

    /// <summary>
    /// Card service result prompt.   
    /// </summary>
    internal class CardsResultPrompt : ICardsResultFacade
    {
        private readonly ICardsServerResult cardResults;

        /// <summary>
        /// Initializes a new instance of the CardsServiceResultPrompt class.   
        /// </summary>
        /// <param name="cardResults">Card results.</param>
        internal CardsResultPrompt(ICardsServerResult cardResults)
        {
            this.cardResults = cardResults;
        }
        
        /// <summary>
        /// Card activate.
        /// </summary>
        /// <returns>Cards service activation.</returns>
        public CardsServerActivation CardActivate()
        {
            // A prompted result comes from an earlier lookup, so no activation dialog runs and the
            // answer is always Ok.
            return CardsServerActivation.Ok;
        }

        /// <summary>
        /// Get cards transaction report.
        /// </summary>
        /// <returns>Cards transaction report.</returns>
        public ICardsServerResult CardsResult()
        {
            // Returns the stored result unchanged; no new card server lookup is made.
            return cardResults;
        }

        /// <summary>
        /// Invoice.
        /// </summary>
        /// <returns>StringCollection.</returns>
        public StringCollection TransactionReport(Card card, Guid guid, CardPaymentParameters payments, InternalCardDiscountManager internalCardDiscountManager)
        {
            OnLogger.OnDebugLog("Preparing transaction report. CardsResultPrompt");
            // This uses the report held by the result, which is the null report unless one has
            // been set, and then returns null.
            return cardResults.TransactionReport.TransactionReport(card, guid, payments, internalCardDiscountManager);
        }

        /// <summary>
        /// Cashier invoice.
        /// </summary>
        /// <returns>StringCollection.</returns>
        public StringCollection CashierTransactionReport(StringCollection report, Card card, CardPaymentParameters payments)
        {
            OnLogger.OnDebugLog("Preparing cashier transaction report. CardsResultPrompt");
            // The cashier slip also uses the stored report, so it is null as well when no real
            // report was set.
            return cardResults.TransactionReport.CashierTransactionReport(report, card, payments);
        }
    }
}
