/*
 * Checks a parsed voucher against the current time and the receipt amount. It returns null when
 * the voucher may be used, or an Errors object carrying the first failing code. Short vouchers are
 * checked only for expiry and a positive amount; long vouchers are also checked for the start date
 * and the receipt minimum.
 */
using System;

namespace Albeno.Pos
{
    class LoyaltyVoucherValidator
    {
        public static Errors Validate(LoyaltyVoucher voucher, decimal amount)
        {
            if (voucher.Type == LoyaltyVoucher.VoucherType.Short)
                return ValidateShort(voucher);

            return ValidateLong(voucher, amount);
        }

        private static Errors ValidateShort(LoyaltyVoucher voucher)
        {
            if (DateTime.Now > voucher.ValidTo)
            {
                Errors error = new Errors(698);
                // Error 698's message is used as a format string and receives ValidTo minus one
                // day, so the date shown is the day before the stored end.
                error.Message = string.Format(error.Message, voucher.ValidTo.AddDays(-1).ToString("dd.MM.yyyy"));
                return error;
            }
            if (voucher.Amount <= 0)
                return new Errors(696);
            return null;
        }

        private static Errors ValidateLong(LoyaltyVoucher voucher, decimal amount)
        {
            // The time is read once, so both window bounds are checked against the same instant.
            DateTime currentDateTime = DateTime.Now;
            if (voucher.ValidFrom > currentDateTime ||
                voucher.ValidTo < currentDateTime)
            {
                Errors error = new Errors(698);
                error.Message = string.Format(error.Message, voucher.ValidTo.AddDays(-1).ToString("dd.MM.yyyy"));
                return error;
            }
            // Checks run in a fixed order. A receipt of 80 against a MinimalAmount of 100 returns
            // 701 even when the voucher amount is also zero, and a voucher outside its dates
            // returns 698 before either check.
            if (amount < voucher.MinimalAmount)
                return new Errors(701);
            if (voucher.Amount <= 0)
                return new Errors(696);
            return null;
        }
    }
}
