using System.Collections.Generic;

namespace Albeno.Pos
{
    /// <summary>
    /// Parametri koji su proslledjeni u uslugu za izvrsenje Cash on cashback transakcija 
    /// i koji se uzimaju kao npr parametri u uslugi PAYMENTS_CASHABACK_CANCEL tabela PAYMENTS_CASHBACK
    /// u slucaju anulacije bilo prodaje ili isplate keša
    /// </summary>
    class PaymentsCashBackCancelParameters
    {
        
        /// <summary>
        /// Set once in the constructor and read-only afterwards. It keeps the data needed to cancel
        /// cashback transactions when a sale or a cash payout is voided.
        /// </summary>
        private ProfitAppAPIv2.ProfitAppPaymentParameter parameterPayment;

        private List<ProfitAppAPIv2.ProfitAppCashBackGroups> cashBackGroupList;

        private decimal profitAppAmount;

        private long transactionId;

        internal PaymentsCashBackCancelParameters( ProfitAppAPIv2.ProfitAppPaymentParameter parameterPayment,
            List<ProfitAppAPIv2.ProfitAppCashBackGroups> cashBackGroupList, decimal profitAppAmount, long transactionId)
        {
            this.parameterPayment = parameterPayment;
            this.cashBackGroupList = cashBackGroupList;
            this.profitAppAmount  = profitAppAmount;
            this.transactionId = transactionId;
        }

        /// <summary>
        /// Parametri placanja
        /// </summary>
        internal ProfitAppAPIv2.ProfitAppPaymentParameter ParameterPayment
        {
            get { return parameterPayment; }
        }

        /// <summary>
        /// Podaci o svim cashback grupama koje su dobijene u response-u na PaymentRequest
        /// </summary>
        internal List<ProfitAppAPIv2.ProfitAppCashBackGroups> CashBackGroupList
        {
            get { return cashBackGroupList; }
        }

        /// <summary>
        /// Ukupan iznos cashback-grupe za plaćanje 
        /// </summary>
        internal decimal ProfitAppAmount
        {
            get { return profitAppAmount; }
        }

        /// <summary>
        /// Id transakcije
        /// </summary>
        internal long TransactionId
        {
            get { return transactionId; }
        }
    }
}
