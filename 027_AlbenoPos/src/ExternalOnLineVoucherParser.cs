/*
 * Checks voucher codes against an online voucher service through
 * LoyaltyCardHelper.GetSetVoucherInfo and can change a voucher's status there. Parse sends only
 * the code, with every other argument null or false. A failed reply or a blocking status becomes a
 * LoyaltyVoucherParserException carrying a UI string. Otherwise the reply fields are copied into a
 * new LoyaltyVoucher. ChangeStatusOnLine sends the new status, the sector, the POS number and the
 * user taken from the host, and reports only whether the reply was OK.
 */
using System;
using LoyaltyCardHelperUtil;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;

namespace Albeno.Pos
{
    class ExternalOnLineVoucherParser : AbstractLoyaltyVoucherParser
    {
        public override bool Validate(string input)
        {       
            // Only null or empty input is rejected here; any other text passes and is checked by
            // the service in Parse.
            if (string.IsNullOrEmpty(input))
                return false;
            return true;
        }
        public override LoyaltyVoucher Parse(string input)
        {
            VoucherStatusInfo response = LoyaltyCardHelper.GetSetVoucherInfo(input, null, null, null, null, null, null, false);
            if (!response.IsOK)
            {
                if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Voucher service ERROR: {0}", response.ErrorMessage);
                // An HTTP 503 ServiceUnavailable reply shows the localized connection message in
                // upper case; any other failure shows the service's own error text.
                throw new LoyaltyVoucherParserException(response.httpStatusCode == System.Net.HttpStatusCode.ServiceUnavailable 
                    ? Albeno.Pos.UI.Strings.List[(int)Albeno.Pos.UIStringsConstant.f834_LOYALTY_VOUCHER_CONNECTION_EXCEPTION].ToUpper() : response.ErrorMessage);
            }
            // Four statuses block the voucher; any other status falls through and a voucher is
            // built.
            if (response.VoucherStatus == VoucherStatusType.UsedInUnclosedReceipt)
                throw new LoyaltyVoucherParserException(Albeno.Pos.UI.Strings.List[(int)Albeno.Pos.UIStringsConstant.f783_VOUCHER_IN_USE]);
            if (response.VoucherStatus == VoucherStatusType.UsedInClosedReceipt)
                throw new LoyaltyVoucherParserException(Albeno.Pos.UI.Strings.List[(int)Albeno.Pos.UIStringsConstant.f784_VOUCHER_CLOSED]);
            if (response.VoucherStatus == VoucherStatusType.NotIssued) 
                throw new LoyaltyVoucherParserException(Albeno.Pos.UI.Strings.List[(int)Albeno.Pos.UIStringsConstant.f785_VOUCHER_NOTISSUED]);
            if(response.VoucherStatus == VoucherStatusType.InvalidRandomPart)
                throw new LoyaltyVoucherParserException(Albeno.Pos.UI.Strings.List[(int)Albeno.Pos.UIStringsConstant.f786_Greska_SN]);            
            LoyaltyVoucher lv = new LoyaltyVoucher(input);
            lv.Type = LoyaltyVoucher.VoucherType.Long;
            lv.SerialNumber = response.SerialNumber;
            lv.Amount = response.Amount;
            lv.ValidFrom = response.ValidFrom;
            // ValidTo is one day past the service's ValidThru, at the same time of day, e.g. a
            // ValidThru on the 10th gives a ValidTo on the 11th.
            lv.ValidTo = response.ValidThru.AddDays(1D);
            lv.MinimalAmount = response.MinValueOnReceipt;
            lv.ControlDigit = 0;
            return lv;
        }
        public override bool ChangeStatusOnLine(string input, VoucherStatusType statusType, Host host, bool Reverse)
        {
            // Reverse is passed through unchanged. A failed reply returns false without logging,
            // unlike Parse.
            VoucherStatusInfo changeStatusOnLineResponse = 
                LoyaltyCardHelper.GetSetVoucherInfo(input, statusType, null, (int)host.User.Point.Sector.Ptr, host.PosNumber, (int)host.User.Ptr, null, Reverse);
            if (!changeStatusOnLineResponse.IsOK)
                return false;

            return true;
        }
    }
}
