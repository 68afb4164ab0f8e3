using Albeno.Pos.Hosts;
using LoyaltyCardHelperUtil;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Parses input into an IVoucherSeven and changes a voucher's status online through a host,
    /// optionally reversed.
    /// </summary>
    internal interface IVoucherSevenParser
    {
        IVoucherSeven Parse(string input);
        bool ChangeStatusOnLine(string input, VoucherStatusType statusType, Host host, bool Reverse);
    }
}
