namespace Albeno.Pos
{
    using System;
    using System.Windows.Forms;
    using Hosts;

    using Albeno.Pos.CardsServer;

    /// <summary>
    /// Card service result.   
    /// </summary>
    internal class CardsResultFacade
    {
        private readonly ICardsServerResult serverResult;
        private ICardsTransactionReport transactionReport;

        /// <summary>
        /// Initializes a new instance of the CardsServiceResult class.    
        /// </summary>
        internal CardsResultFacade(ICardsServerResult serverResult)
        {
            this.serverResult = serverResult;
            // Until Create runs, the exposed report is the null report, so slips built before that
            // are null.
            this.transactionReport = new CardsTransactionNull();
        }

        /// <summary>
        /// Create.
        /// </summary>
        /// <param name="owner">Container.</param>
        /// <param name="host">Host.</param>
        /// <param name="cardId">Card id.</param>
        /// <param name="alter">Alter.</param>
        /// <param name="manual">Manual.</param>
        /// <returns>Cards service activation.</returns>
        internal ICardsResultFacade Create(IWin32Window owner, Host host, Guid cardId, string alter, bool manual)
        {
            // Without an earlier result the card is looked up and activated here; with one, that
            // result is reused and prompted for.
            if (this.serverResult == null)
            {
                // The report built here is shared with the returned facade, so TansactionReport
                // and the facade print the same slips.
                transactionReport = new CardsTransactionReport(host);  
                return new CardsResultRegular(owner, host, cardId, alter, manual, transactionReport);
            }
            else
            {
                // Copies the report the result holds at this moment; if the result's report is
                // changed later, this field does not follow it.
                transactionReport = serverResult.TransactionReport;
                return new CardsResultPrompt(serverResult);
            }
        }

        /// <summary>
        /// Card service transaction report.
        /// </summary>
        internal ICardsTransactionReport TansactionReport
        {
            get
            {
                return transactionReport;
            }
        }
    }
}
