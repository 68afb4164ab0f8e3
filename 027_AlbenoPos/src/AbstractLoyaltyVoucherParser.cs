/*
 * Shared field readers for voucher parsers that take fixed-position fields from a voucher string:
 * an 8-character serial, a 4-digit amount, a dd mm y date and an mm y short date. Derived parsers
 * implement Validate, Parse and ChangeStatusOnLine and pass each field's start offset to these
 * helpers. Format and overflow errors are rethrown as LoyaltyVoucherParserException, while a
 * string too short for a field raises Substring's ArgumentOutOfRangeException unwrapped.
 */
using Albeno.Pos.UI;
using System;

namespace Albeno.Pos
{
    internal abstract class AbstractLoyaltyVoucherParser : ILoyaltyVoucherParser
    {
        public abstract bool Validate(string input);
        public abstract LoyaltyVoucher Parse(string input);
        public abstract bool ChangeStatusOnLine(string input,
                                                LoyaltyCardHelperUtil.VoucherStatusType statusType,
                                                Hosts.Host host, bool Reverse);

        protected string ParseSerialNumber(string input, int startIndex)
        {
            return input.Substring(startIndex, 8);
        }

        protected decimal ParseAmount(string input, int startIndex)
        {
            try
            {
                // The four characters are read in the current culture, so "0150" gives 150.
                return Convert.ToDecimal(input.Substring(startIndex, 4));
            }
            catch (FormatException e)
            {
                throw new LoyaltyVoucherParserException("Incorrect amount or minimal amount format.", e);
            }
            catch (OverflowException e)
            {
                throw new LoyaltyVoucherParserException("Incorrect amount or minimal amount value.", e);
            }
        }

        protected DateTime ParseDate(string input, int startIndex)
        {
            var y = ParseInt(input, startIndex + 4, 1);
            int currentYear = DateTime.Now.Year;
            int currentYearLastDigit = int.Parse(currentYear.ToString().Substring(3, 1));
            int currentYearTeens = int.Parse(currentYear.ToString().Substring(0, 3));
            // One digit is joined to the first three digits of the current year: in 2024 the digit
            // 7 gives 2027 and passes the next check, while 9 gives 2029, five years off, and is
            // rejected.
            y = (currentYearTeens * 10) + y;
            // Only at offset 18 are years before 2020 refused as well.
            if (y < 2020 && startIndex == 18)
            {
                throw new LoyaltyVoucherParserException(Strings.List[764], null);
            }
            if (Math.Abs(y - currentYear) > 4)
            {
                throw new LoyaltyVoucherParserException(Strings.List[764], null);
            }
            var m = ParseInt(input, startIndex + 2, 2);
            var d = ParseInt(input, startIndex, 2);
            try
            {
                return new DateTime(y, m, d);
            }
            catch (ArgumentException e)
            {
                throw new LoyaltyVoucherParserException(Strings.List[764], e);
            }
        }

        protected DateTime ParseShortDate(string input, int startIndex)
        {
            var y = (DateTime.Now.Year / 10 * 10) + ParseInt(input, startIndex + 2, 1);
            var m = ParseInt(input, startIndex, 2);
            try
            {
                DateTime dateTimeFrom = new DateTime(y, m, 1);
                // Returns the first day of the month after the one read, so month 12 of 2025 gives
                // 1 January 2026; month 0 or 13 makes the constructor throw, which is reported as
                // an incorrect date.
                DateTime dateTimeTo = dateTimeFrom.AddMonths(1);
                return dateTimeTo;
            }
            catch (ArgumentException e)
            {
                throw new LoyaltyVoucherParserException("Incorrect date.", e);
            }
        }

        protected int ParseInt(string input, int startIndex, int length)
        {
            try
            {
                return Convert.ToInt32(input.Substring(startIndex, length));
            }
            catch (FormatException e)
            {
                throw new LoyaltyVoucherParserException("Incorrect date part format.", e);
            }
            catch (OverflowException e)
            {
                throw new LoyaltyVoucherParserException("Incorrect date part value.", e);
            }
        }
    }
}
