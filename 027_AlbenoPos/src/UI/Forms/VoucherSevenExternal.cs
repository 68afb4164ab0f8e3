/*
 * Builds a voucher by slicing a 27-character external string at construction.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSevenExternal : IVoucherSeven
    {
        private int id;
        private decimal amount;
        private int month;
        private int year;
        private readonly string number;
        private bool offLineStringParsed; 
        internal VoucherSevenExternal(string number)
        {
            this.number = number;
            Parse(number);
        }
        /// <summary>
        /// Fields sit at fixed positions: the id is 7 characters from 2, the amount 5 from 17
        /// (positions 9 to 16 are skipped), the month 2 from 22, and the two-digit year 2 from 24,
        /// plus 2000. A non-numeric field makes the constructor throw before offLineStringParsed is
        /// set.
        /// </summary>
        private void Parse(string input)
        {
            id = int.Parse(input.Substring(2, 7));
            amount = decimal.Parse(input.Substring(17, 5), Formats.Digits.Neutral);
            month = int.Parse(input.Substring(22, 2));
            year = int.Parse(input.Substring(24, 2));
            year = 2000 + year;
            offLineStringParsed = true;
        }
        public Errors Error { get; set; }
        public string Number { get { return number; } }
        public decimal Amount { get { return amount; } set { amount = value; } }
        public int Id { get { return id; } set { id = value; } }
        public int Month { get { return month; } set { month = value; } }
        public int Year { get { return year; } set { year = value; } }
        public bool OffLineStringParsed { get { return offLineStringParsed; } }
    }
}
