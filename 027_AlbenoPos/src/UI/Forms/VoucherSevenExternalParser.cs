/*
 * Parses and updates external vouchers through the loyalty service. Parse asks VoucherSevenOnLine
 * for the voucher's status and returns the server's voucher when it is OK. It returns an error
 * voucher when the server rejects the voucher or the prefix is "73". Otherwise it parses the
 * string off-line with VoucherSevenExternal.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using LoyaltyCardHelperUtil;

namespace Albeno.Pos.UI.Forms
{
    internal class VoucherSevenExternalParser : IVoucherSevenParser
    {
        private bool OnLineExclusive;
        internal VoucherSevenExternalParser(string leading)
        {
            if (leading == "73") //Voucher can be used only on-line
            {
                OnLineExclusive = true;
            }
        }
        public IVoucherSeven Parse (string input)
        {
            // The id is taken from the string before any service call, so a non-numeric id throws
            // here.
            int id = int.Parse(input.Substring(2, 7));
            IVoucherSevenOnLine VocherSevenOnLine = new VoucherSevenOnLine();
            VoucherSevenOnLineStatus vStatus = VocherSevenOnLine.VoucherOnLine (input);
            if (vStatus.StatusType == VoucherSevenOnLineStatusType.OnLineOK)
            {
                return vStatus.GetVoucherSeven(id);
            }
            if (OnLineExclusive || (vStatus.StatusType == VoucherSevenOnLineStatusType.OnLineOkWithError))
            {
                VoucherSeven rV7 = new VoucherSeven(new Errors(vStatus.Error));
                return rV7;
            }
            return new VoucherSevenExternal(input);
        }
        public bool ChangeStatusOnLine (string input, VoucherStatusType statusType, Host host, bool Reverse)
        {
            // Sends the status change with the sector, POS number and user, and reports only IsOK.
            VoucherStatusInfo voucherStatusInfo = LoyaltyCardHelper.GetSetVoucherInfo(input, statusType, null,(int)host.User.Point.Sector.Ptr, host.PosNumber, host.User.Ptr, null, Reverse);
            if (!voucherStatusInfo.IsOK)
            {
                return false;
            }
            return true;
        }
    }
}
