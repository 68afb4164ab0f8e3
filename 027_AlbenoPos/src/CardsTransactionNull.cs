namespace Albeno.Pos
{
    using System;
    using System.Collections.Specialized;
    using CardsServer;
    using SCO;

    /// <summary>
    /// Cards service transaction null.
    /// </summary>
    internal class CardsTransactionNull : ICardsTransactionReport
    {
        /// <summary>
        /// Cards service transaction report.
        /// </summary>
        /// <returns>Null.</returns>
        public StringCollection TransactionReport(Card card, Guid guid, CardPaymentParameters payments, InternalCardDiscountManager internalCardDiscountManager)
        {
            OnLogger.OnDebugLog("Preparing transaction report. CardsPrepareTransactionNull returned null");
            // Returns null instead of a slip, so callers must treat null as nothing to print.
            return null;
        }

        /// <summary>
        /// Cards service cashier transaction report.
        /// </summary>
        /// <param name="report">Report</param>
        /// <param name="card">Card.</param>
        /// <param name="payments">Payments.</param>
        /// <returns>Null.</returns>
        public StringCollection CashierTransactionReport(StringCollection report, Card card, CardPaymentParameters payments)
        {
            OnLogger.OnDebugLog("CardsCashierTransactionNull. Transaction report parameter is null.");
            // Ignores the report given to it and always returns null.
            return null; 
        }
    }
}
