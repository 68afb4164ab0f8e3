/*
 * Turns a loyalty service lookup into one of three outcomes that the voucher parsers act on.
 */
using LoyaltyCardHelperUtil;

namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSevenOnLine : IVoucherSevenOnLine
    {
        public VoucherSevenOnLineStatus VoucherOnLine(string input)
        {
            // A failed call with a negative ResultCode is treated as a server error, which lets
            // the parsers fall back to off-line parsing. A failed call with a non-negative code is
            // a rejection carrying the service's own message.
            VoucherStatusInfo vInfo = LoyaltyCardHelper.GetSetVoucherInfo(input);
            if (!vInfo.IsOK)
            {
                if (vInfo.ResultCode < 0)
                {
                    return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineServerError, vInfo.ErrorMessage);
                }
                else
                {
                    return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineOkWithError, vInfo.ErrorMessage);
                }
            }
            // A voucher that is Paid, Deleted, Free or Returned is rejected with its own message.
            // Any other status is accepted, and the full info is kept for GetVoucherSeven.
            if (vInfo.VoucherStatus == VoucherStatusType.Paid)
            {
                return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineOkWithError, Strings.List[783]);
            }
            if (vInfo.VoucherStatus == VoucherStatusType.Deleted)
            {
                return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineOkWithError, Strings.List[784]);
            }
            if (vInfo.VoucherStatus == VoucherStatusType.Free)
            {
                return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineOkWithError, Strings.List[785]);
            }
            if (vInfo.VoucherStatus == VoucherStatusType.Returned)
            {
                return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineOkWithError, Strings.List[786]);
            }
            return new VoucherSevenOnLineStatus(VoucherSevenOnLineStatusType.OnLineOK, string.Empty, vInfo);
        }
    }
}
