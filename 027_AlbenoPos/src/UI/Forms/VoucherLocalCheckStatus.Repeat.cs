/*
 * Three local voucher check outcomes; StatusOk is 0 and therefore the default value.
 */
namespace Albeno.Pos.UI.Forms {
    internal enum VoucherLocalCheckStatus {
        StatusOk,
        Blocked,
        Used
    }
}
