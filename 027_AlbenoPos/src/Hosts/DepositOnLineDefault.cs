/*
 * Selects the deposits to offer from a fixed list. When depositOut is true only entries with Back
 * set are kept, and otherwise only entries without it.
 */
using System.Collections.Generic;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Hosts;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    internal class DepositOnLineDefault : IDepositOnLineUtility
    {
        IList<Deposit> deposits;
        bool depositOut;

        internal DepositOnLineDefault(IList<Deposit> deposits, bool depositOut)
        {
            this.deposits = deposits;
            this.depositOut = depositOut;
        }

        public IList<Deposit> PopulateDeposits()
        {
            IList<Deposit> depositsToAdd = new List<Deposit>();

            // Kept entries go into a new list in their original order, so the list given to the
            // constructor is never modified.
            foreach (Deposit deposit in deposits)
            {
                if ((depositOut ? deposit.Back : !deposit.Back))
                {
                    depositsToAdd.Add(deposit);
                }
            }
            return depositsToAdd;
        }
    }
}
