using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Data for a printed deposit slip: the amount paid in or out and the drawer total after it,
    /// each with its label, and the time.
    /// </summary>
    internal class Deposit
    {
        #region Variables

        private readonly decimal amount;

        private readonly decimal total;

        private readonly string amountLabel;

        private readonly string totalLabel;

        private readonly DateTime time;

        #endregion

        public Deposit(
            decimal amount,
            decimal total,
            string amountLabel,
            string totalLabel,
            DateTime time)
        {
            this.amount = amount;
            this.total = total;
            this.amountLabel = amountLabel;
            this.totalLabel = totalLabel;
            this.time = time;
        }

        #region Properties

        public decimal Amount
        {
            get
            {
                return this.amount;
            }
        }

        public decimal Total
        {
            get
            {
                return this.total;
            }
        }

        public string AmountLabel
        {
            get
            {
                return this.amountLabel;
            }
        }

        public string TotalLabel
        {
            get
            {
                return this.totalLabel;
            }
        }

        public DateTime Time
        {
            get
            {
                return this.time;
            }
        }

        #endregion
    }
}
