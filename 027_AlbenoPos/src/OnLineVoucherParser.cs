/*
 * Parses loyalty vouchers by querying the voucher service, and changes voucher status through the
 * same service call. Parse asks the service for the voucher's status. A negative result code makes
 * it fall back to LongLoyaltyVoucherParser with the stored leading character. Any other failure,
 * and the used, paid, not-paid and disabled statuses, throw LoyaltyVoucherParserException.
 * Otherwise it returns a Long voucher built from the service data.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class OnLineVoucherParser : AbstractLoyaltyVoucherParser
    {
        private readonly char leading;

        public OnLineVoucherParser(char leading)
        {
            this.leading = leading;
        }

        public override bool Validate(string input)
        {
            // Every input is accepted here, because the checking is done by the service call in
            // Parse.
            return true;
        }

        public override LoyaltyVoucher Parse(string input)
        {
            LoyaltyCardHelperUtil.VoucherStatusInfo info = LoyaltyCardHelperUtil.LoyaltyCardHelper.
                GetSetVoucherInfo(input, null, null, null, null, null, null, false);

            if (!info.IsOK)
            {
                // Only a negative result code switches to offline parsing. A non-negative failure
                // code is thrown with the service's message.
                if (info.ResultCode < 0)
                {
                    LongLoyaltyVoucherParser parser = new LongLoyaltyVoucherParser(leading);
                    return parser.Parse(input);
                }

                throw new LoyaltyVoucherParserException(info.ErrorMessage);
            }

            if (info.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.UsedOK)
                throw new LoyaltyVoucherParserException(
                    UI.Strings.List[783]);

            if (info.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.Paid)
                throw new LoyaltyVoucherParserException(
                    UI.Strings.List[784]);

            if (info.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.NOTPaid)
                throw new LoyaltyVoucherParserException(
                    UI.Strings.List[785]);

            if (info.VoucherStatus == LoyaltyCardHelperUtil.VoucherStatusType.Disabled)
                throw new LoyaltyVoucherParserException(
                    UI.Strings.List[786]);

            // ValidTo is ValidThru plus one day. For example, a ValidThru at midnight on the 10th
            // becomes midnight on the 11th.
            return new LoyaltyVoucher(input)
            {
                Type = LoyaltyVoucher.VoucherType.Long,
                SerialNumber = info.SerialNumber,
                Amount = info.Amount,
                ValidFrom = info.ValidFrom,
                ValidTo = info.ValidThru.AddDays(1),
                MinimalAmount = info.MinValueOnReceipt,
                ControlDigit = 0,
            };
        }

        /// <summary>
        /// Sends the new status with the sector, POS number, user and the Reverse flag. The result
        /// is simply whether the service reported IsOK.
        /// </summary>
        public override bool ChangeStatusOnLine(string input, LoyaltyCardHelperUtil.VoucherStatusType statusType, Hosts.Host host, bool Reverse)
        {
            LoyaltyCardHelperUtil.VoucherStatusInfo info = LoyaltyCardHelperUtil.LoyaltyCardHelper.
                GetSetVoucherInfo(input, statusType, null, (int)host.User.Point.Sector.Ptr, host.PosNumber, host.User.Ptr, null, Reverse);

            if (!info.IsOK)
                return false;
            return true;
        }
    }
}
