/*
 * Reads 28-character voucher codes whose first character must equal the leading character given at
 * construction. The serial number starts at position 1, the amount at 9, the valid-from date at
 * 13, the valid-to date at 18, the minimal amount at 23 and a single control digit at 27.
 */
using Albeno.Pos.UI;

namespace Albeno.Pos
{
	class LongLoyaltyVoucherParser : AbstractLoyaltyVoucherParser
	{
		private readonly char leading;

		public LongLoyaltyVoucherParser(char leading)
		{
			this.leading = leading;
		}

		public override bool Validate(string input)
		{
			// Validate reports false for bad input, while Parse throws a
			// LoyaltyVoucherParserException for the same two faults.
			return input.Length == 28 && input[0] == this.leading;
		}

		public override LoyaltyVoucher Parse(string input)
		{
			LoyaltyVoucher voucher = new LoyaltyVoucher(input);
			if (input.Length == 28)
			{
                voucher.Type = LoyaltyVoucher.VoucherType.Long;
				if (input[0] != this.leading)
				{
					throw new LoyaltyVoucherParserException(string.Format("Incorrect character at position 0. The correct one is '{0}'.", this.leading));
				}
				voucher.SerialNumber = this.ParseSerialNumber(input, 1);
				voucher.Amount = this.ParseAmount(input, 9);
				voucher.ValidFrom = this.ParseDate(input, 13);
				// ValidTo is stored as the day after the date encoded at position 18.
				voucher.ValidTo = this.ParseDate(input, 18).AddDays(1);
				voucher.MinimalAmount = this.ParseAmount(input, 23);
				voucher.ControlDigit = this.ParseInt(input, 27, 1);
			}
			else
			{
				throw new LoyaltyVoucherParserException(Strings.List[779]);
			}
			return voucher;
		}

        /// <summary>
        /// Always reports success without using the host or the status arguments.
        /// </summary>
        public override bool ChangeStatusOnLine(string input, LoyaltyCardHelperUtil.VoucherStatusType statusType, Hosts.Host host, bool Reverse)
		{
            return true;
		}
	}
}
