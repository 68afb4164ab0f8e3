/*
 * Serializable snapshot of the fiscal transaction in progress: whether one is open, its amount,
 * the tender and the number of records.
 */
using System;

namespace Albeno.Pos
{
    [Serializable]
    internal class FiscalTransactionState
    {
        private decimal amount;
        private bool open;
        private int records;
        private decimal tender;

        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public bool Open
        {
            get { return open; }
            set { open = value; }
        }

        public int Records
        {
            get { return records; }
            set { records = value; }
        }

        public decimal Tender
        {
            get { return tender; }
            set { tender = value; }
        }

        /// <summary>
        /// Returns to the no-transaction state: amounts and record count become zero and Open
        /// becomes false.
        /// </summary>
        public void Reset()
        {
            Amount = Tender = 0;
            Open = false;
            Records = 0;
        }
    }
}
