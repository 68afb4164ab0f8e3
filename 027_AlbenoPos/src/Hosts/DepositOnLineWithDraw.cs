/*
 * Withdrawal deposit strategy that always offers exactly the one deposit given to the constructor.
 */
using System.Collections.Generic;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnLineWithDraw : IDepositOnLineUtility
    {
        Deposit eDepositOut;

        internal DepositOnLineWithDraw(Deposit eDepositOut)
        {
            this.eDepositOut = eDepositOut;
        }

        public IList<Deposit> PopulateDeposits()
        {
            IList<Deposit> depositsToAdd = new List<Deposit>();
            depositsToAdd.Add(eDepositOut);
            return depositsToAdd;
        }

        /// <summary>
        /// With amount 0 the result is cash plus inDeposit, so cash 50 and inDeposit 20 give 70.
        /// Otherwise inDeposit is ignored, so amount 10 and cash 50 give 60.
        /// </summary>
        public decimal DepositStatus(decimal amount, decimal cash, decimal inDeposit)
        {
            return (amount == 0 ? cash + inDeposit : cash + amount);
        }
    }
}
