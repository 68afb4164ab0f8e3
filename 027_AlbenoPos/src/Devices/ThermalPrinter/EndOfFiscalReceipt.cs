/*
 * Immutable holder for the closing figures of a fiscal receipt: the payments total and the
 * cashback, each with its printed label, plus the closing time and the user. Every field is set
 * only in the constructor and exposed read-only. The section formatters read it in
 * FormatEndOfFiscalReceipt to print the amount lines and the timestamp, and the default layout
 * also prints a user line.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class EndOfFiscalReceipt
    {
        private readonly string totalPaymentsDescription;
        private readonly decimal totalPayments;
        private readonly string cashbackDescription;
        private readonly decimal cashback;
        private readonly DateTime time;
        private readonly User user;



        /// <summary>
        /// Nothing is validated. A null label or user is stored as given and only fails when a
        /// formatter reads it; the default layout dereferences User.Ptr and User.Name.
        /// </summary>
        public EndOfFiscalReceipt(string totalPaymentsDescription, decimal totalPayments, string cashbackDescription, decimal cashback, DateTime time, User user)
        {
            this.totalPaymentsDescription = totalPaymentsDescription;
            this.totalPayments = totalPayments;
            this.cashbackDescription = cashbackDescription;
            this.cashback = cashback;
            this.time = time;
            this.user = user;
        }

        public string TotalPaymentsDescription
        {
            get { return totalPaymentsDescription; }
        }

        public decimal TotalPayments
        {
            get { return totalPayments; }
        }

        public string CashbackDescription
        {
            get { return cashbackDescription; }
        }

        public decimal Cashback
        {
            get { return cashback; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public User User
        {
            get { return user; }
        }
    }
}
