/*
 * Declares the kinds of voucher and a parser for them. The parser validates input, turns it into a
 * LoyaltyVoucher, and changes a voucher's status online through a Host, with a flag that requests
 * a reversal.
 */
using System;
using System.Windows.Forms;
using System.Net.Http;

using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal enum LoyaltyVoucherType
    {
        Default,
        Super,
        OnLineVoucher,
        ExternalOnLine
    }

    internal interface ILoyaltyVoucherParser
    {
        Boolean Validate(String input);
        LoyaltyVoucher Parse(String input);
        Boolean ChangeStatusOnLine(String input, LoyaltyCardHelperUtil.VoucherStatusType statusType, Host host, Boolean Reverse);
    }
}
