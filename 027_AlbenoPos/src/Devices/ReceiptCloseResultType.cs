/*
 * isOk is 0 and the default; the two failure members are 1 and 2.
 */
namespace Albeno.Pos.Devices {
    internal enum ReceiptCloseResultType {
        isOk = 0,

        isNotOkDrop = 1,

        isNotOkFiscalize = 2
    }
}
