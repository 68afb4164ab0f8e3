/*
 * Three online voucher status values with explicit numbers 0, 1 and 2.
 */
namespace Albeno.Pos.UI.Forms {
    internal enum VoucherSevenOnLineStatusType {
        OnLineOK = 0,
        OnLineServerError = 1,
        OnLineOkWithError = 2
    }
}
