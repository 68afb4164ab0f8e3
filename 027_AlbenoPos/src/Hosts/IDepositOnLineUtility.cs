/*
 * Produces a list of Deposit objects through PopulateDeposits.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Hosts
{
    interface IDepositOnLineUtility
    {
        IList<Deposit> PopulateDeposits();
    }
}
