/*
 * One voucher: its ID, amount, minimum value on receipt, ValidFrom and ValidThru window,
 * AllowRepeat flag, LengthCouponControl and status.
 */
using System;



namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardInfoResponceVoucher
    {
        bool AllowRepeat { get; set; }
        decimal Amount { get; set; }
        string ID { get; set; }
        int LengthCouponControl { get; set; }
        decimal MinValueOnReceipt { get; set; }
        DateTime ValidFrom { get; set; }
        DateTime ValidThru { get; set; }
        LoyaltyCardInfoVoucherStatusType VoucherStatus { get; set; }
    }
}
