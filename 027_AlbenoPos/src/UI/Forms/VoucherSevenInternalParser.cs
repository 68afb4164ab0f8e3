/*
 * Same flow as the external parser, used for "72" strings but with no on-line-only case. An OK
 * status gives the server's voucher, a server rejection gives a VoucherSeven carrying the error,
 * and a server error falls back to parsing the string with VoucherSevenInternal.
 * ChangeStatusOnLine forwards the sector, POS number and user, passes a null Guid and returns the
 * service's IsOK.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSevenInternalParser : IVoucherSevenParser
    {
        public IVoucherSeven Parse(string input)
        {
            int id = int.Parse(input.Substring(2, 7));
            IVoucherSevenOnLine VocherSevenOnLine = new VoucherSevenOnLine();
            VoucherSevenOnLineStatus vStatus = VocherSevenOnLine.VoucherOnLine(input);
            if (vStatus.StatusType == VoucherSevenOnLineStatusType.OnLineOK)
            {
                return vStatus.GetVoucherSeven(id);
            }
            if (vStatus.StatusType == VoucherSevenOnLineStatusType.OnLineOkWithError)
            {
                VoucherSeven rV7 = new VoucherSeven (new Errors (vStatus.Error));
                return rV7;
            }
            return new VoucherSevenInternal(input);
        }
        public bool ChangeStatusOnLine(string input, LoyaltyCardHelperUtil.VoucherStatusType statusType, Albeno.Pos.Hosts.Host host, bool Reverse)
        {
            LoyaltyCardHelperUtil.VoucherStatusInfo voucherStatusInfo = LoyaltyCardHelperUtil.LoyaltyCardHelper.GetSetVoucherInfo(input, statusType,
                null, new int?((int)host.User.Point.Sector.Ptr), new int?(host.PosNumber), new int?(host.User.Ptr), new System.Guid?(), Reverse);
            if (!voucherStatusInfo.IsOK)
            {
                return false;
            }
            return true;
        }
    }
}
