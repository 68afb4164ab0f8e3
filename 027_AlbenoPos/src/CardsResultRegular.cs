namespace Albeno.Pos
{
    using System;
    using System.Collections.Specialized;
    using System.Windows.Forms;
    using Hosts;

    using Albeno.Pos.CardsServer;
    using Albeno.Pos.SCO;


    /// <summary>
    /// Cards service result regular.   
    /// </summary>
    internal class CardsResultRegular : ICardsResultFacade
    {
        private readonly IWin32Window owner;
        private readonly Host host;
        private readonly Guid cardId;
        private readonly string alter;
        private readonly bool manual;
        private readonly ICardsTransactionReport transactionReport;

        /// <summary>
        /// Initializes a new instance of the CardsResultRegular class.   
        /// </summary>
        /// <param name="owner">Container.</param>
        /// <param name="host">Host.</param>
        /// <param name="cardId">Card id.</param>
        /// <param name="alter">Alter.</param>
        /// <param name="manual">Manual.</param>
        internal CardsResultRegular(IWin32Window owner, Host host, Guid cardId, string alter, bool manual, ICardsTransactionReport transactionReport)
        {
            this.owner = owner;
            this.host = host;
            this.cardId = cardId;
            this.alter = alter;
            this.manual = manual;
            this.transactionReport = transactionReport;
        }

        /// <summary>
        /// Cards service card activate.
        /// </summary>
        /// <returns>Cards service control card activate.</returns>
        public CardsServerActivation CardActivate()
        {
            // A new manager is built on every call, so the activation dialogs run again each time
            // this is called.
            CarderServiceManage carderServiceManage = new CarderServiceManage(owner, host);
            return carderServiceManage.InternalCardsServerCardActivate(cardId, alter, manual);
        }

        /// <summary>
        /// Cards service get transaction report.
        /// </summary>
        /// <returns>Cards service transaction report.</returns>
        public ICardsServerResult CardsResult()
        {
            CardsServerOnCard cardsServerOnCard = new CardsServerOnCard(host);
            // Each call asks the card server again; nothing is cached between calls.
            return cardsServerOnCard.Get(cardId, alter, manual);
        }

        /// <summary>
        /// Invoice.
        /// </summary>
        /// <returns>StringCollection.</returns>
        public StringCollection TransactionReport(Card card, Guid guid, CardPaymentParameters payments, InternalCardDiscountManager internalCardDiscountManager)
        {
            OnLogger.OnDebugLog("Preparing transaction report. CardsResultRegular");
            // The report given to the constructor is the one the facade also exposes, so both
            // print the same slips.
            return transactionReport.TransactionReport(card, guid, payments, internalCardDiscountManager);
        }

        /// <summary>
        /// Cashier invoice.
        /// </summary>
        /// <returns>StringCollection.</returns>
        public StringCollection CashierTransactionReport(StringCollection report, Card card, CardPaymentParameters payments)
        {
            OnLogger.OnDebugLog("Preparing cashier transaction report. CardsResultRegular");
            // The customer slip from TransactionReport is passed in as the report; the cashier
            // slip copies lines from it.
            return transactionReport.CashierTransactionReport(report, card, payments);
        }
    }
}
