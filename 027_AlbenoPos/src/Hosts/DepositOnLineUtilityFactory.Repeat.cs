/*
 * Chooses which deposit types to offer when cash is put in or taken out. Deposit is an immutable
 * id, name and Back flag. For withdrawals with EDepositOnEndSession set, the factory returns
 * DepositOnLineWithDraw, which offers only that deposit; otherwise it returns
 * DepositOnLineDefault, which filters the sector's deposits.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Hosts
{
    internal class Deposit
    {
        private readonly bool back;
        private readonly int id;
        private readonly string name;

        public Deposit(int id, string name, bool back)
        {
            this.back = back;
            this.id = id;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public int Id
        {
            get { return id; }
        }

        public bool Back
        {
            get { return back; }
        }
    }

    internal class DepositOnLineUtilityFactory
    {
        internal IDepositOnLineUtility Create(Host host, bool depositOut)
        {
            // The withdraw variant applies only to outgoing deposits; incoming ones always use the
            // sector's list.
            if (depositOut && host.User.Point.Sector.EDepositOnEndSession != null)
            {
                return new DepositOnLineWithDraw(host.User.Point.Sector.EDepositOnEndSession);
            }

            return new DepositOnLineDefault(host.User.Point.Sector.Deposits, depositOut);
        }
    }

    internal class DepositOnLineDefault : IDepositOnLineUtility
    {
        private IList<Deposit> deposits;
        private bool depositOut;

        internal DepositOnLineDefault(IList<Deposit> deposits, bool depositOut)
        {
            this.deposits = deposits;
            this.depositOut = depositOut;
        }

        public IList<Deposit> PopulateDeposits()
        {
            IList<Deposit> list = new List<Deposit>();
            foreach (Deposit item in deposits)
            {
                // Withdrawals keep deposits with Back set, and deposits in keep the rest, so each
                // deposit appears for one direction only.
                if (depositOut ? item.Back : !item.Back)
                {
                    list.Add(item);
                }
            }

            return list;
        }
    }

    internal class DepositOnLineWithDraw : IDepositOnLineUtility
    {
        private Deposit eDepositOut;

        internal DepositOnLineWithDraw(Deposit eDepositOut)
        {
            this.eDepositOut = eDepositOut;
        }

        public IList<Deposit> PopulateDeposits()
        {
            IList<Deposit> list = new List<Deposit>();
            list.Add(eDepositOut);

            return list;
        }

        public decimal DepositStatus(decimal amount, decimal cash, decimal inDeposit)
        {
            // A zero amount falls back to the deposit already held. With cash 100 and inDeposit
            // 20, amount 0 gives 120 and amount 30 gives 130.
            return amount == 0 ? cash + inDeposit : cash + amount;
        }
    }
}
