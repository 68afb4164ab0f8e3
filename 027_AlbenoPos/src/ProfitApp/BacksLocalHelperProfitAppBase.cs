/*
 * Holds one receipt's ProfitApp transaction values as a plain property bag. ProfitAppSlipManagerDb
 * passes instances to the host to be filled and then prints from them. There, a Pk_Id above zero
 * means a record exists, and Error carries any load failure.
 */
using System;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    class BacksLocalHelperProfitAppBase
    {
        internal Int64 Pk_Id { get; set; }

        internal Int64 TransactionId_ProfitApp { get; set; }
        internal decimal CashBackBase_ProfitApp { get; set; }
        internal decimal CashBack_ProfitApp { get; set; }
        internal ProfitAppRequestType TransactionFlag_ProfitApp { get; set; }
        internal string ID_Code_ProfitApp { get; set; }
        internal decimal TransactionFee { get; set; }
        internal string RequestId { get; set; }
        internal decimal ProfitAppAmount { get; set; }
        internal Int64 TransactionIdReference_ProfitApp { get; set; }
        internal Decimal Totals { get; set; }
        internal Errors Error { get; set; }

        public BacksLocalHelperProfitAppBase()
        {
        }
    }//class
}
