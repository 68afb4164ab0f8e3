/*
 * Print is 0 and so the default; NoPrint (-201) and PrintInfo (-101) are negative.
 */
namespace Albeno.Pos.Devices {
    internal enum PrintReceiptFiscOnLineType {
        Print = 0,
        NoPrint = -201,
        PrintInfo = -101,
    }
}
