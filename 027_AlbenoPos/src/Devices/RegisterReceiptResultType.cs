/*
 * Implicit values 0 to 4; None is the default.
 */
namespace Albeno.Pos.Devices {
    internal enum RegisterReceiptResultType {
        None,
        FiscalizedOk,
        FiscalizeOffLine,
        FiscalizeError,
        UnknowError
    }
}
