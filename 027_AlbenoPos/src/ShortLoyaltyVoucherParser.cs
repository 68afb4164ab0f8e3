/*
 * Parses 16-character loyalty vouchers into LoyaltyVoucher objects of type Short.
 */
namespace Albeno.Pos
{
    using System;

    internal class ShortLoyaltyVoucherParser : AbstractLoyaltyVoucherParser
    {
        public override bool Validate(string input)
        {
            return (input.Length == 0x10);
        }

        /// <summary>
        /// Input of exactly 16 characters is split by position: serial number from offset 0, amount
        /// from 8, short date from 12 and a one-digit control value at 15. Any other length throws
        /// LoyaltyVoucherParserException with a localized message.
        /// </summary>
        public override LoyaltyVoucher Parse(string input)
        {
            LoyaltyVoucher voucher = new LoyaltyVoucher(input);
            if (input.Length == 0x10)
            {
                voucher.Type = LoyaltyVoucher.VoucherType.Short;
                voucher.SerialNumber = base.ParseSerialNumber(input, 0);
                voucher.Amount = base.ParseAmount(input, 8);
                voucher.ValidTo = base.ParseShortDate(input, 12);
                voucher.ControlDigit = base.ParseInt(input, 15, 1);
            }
            else
            {
                throw new LoyaltyVoucherParserException(UI.Strings.List[779]);
            }
            return voucher;        
        }

        public override bool ChangeStatusOnLine(string input, LoyaltyCardHelperUtil.VoucherStatusType statusType, Hosts.Host host, bool Reverse)
        {
            return true;
        }

    }
    
}
