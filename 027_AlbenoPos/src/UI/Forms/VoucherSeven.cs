/*
 * Voucher holder used for on-line results. The number constructor carries a server voucher, while
 * the Errors constructor carries a rejection and leaves Number null. OffLineStringParsed is always
 * false, unlike the types that parse the voucher string themselves.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSeven : IVoucherSeven
    {
        private int id;
        private decimal amount;
        private int month;
        private int year;
        private readonly string number;
        internal VoucherSeven(string number)
        {
            this.number = number;
        }
        internal VoucherSeven(Errors Error)
        {
            this.Error = Error;
        }
        public Errors Error { get; set; }
        public string Number { get { return number; } }
        public decimal Amount { get { return amount; } set { amount = value; } }
       public int Id { get { return id; } set { id = value; } }
        public int Month { get { return month; } set { month = value; } }
        public int Year { get { return year; } set { year = value; } }
        public bool OffLineStringParsed { get { return false; } } 
    }

}
