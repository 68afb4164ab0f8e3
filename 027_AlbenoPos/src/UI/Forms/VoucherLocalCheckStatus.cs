/*
 * Declares the same voucher check outcomes, numbered implicitly with StatusOk as 0, Blocked as 1
 * and Used as 2.
 */
namespace Albeno.Pos.UI.Forms
{
    internal enum VoucherLocalCheckStatus
    {
        StatusOk,
        Blocked,
        Used
    }
}
