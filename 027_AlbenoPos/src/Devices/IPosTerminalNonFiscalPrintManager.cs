/*
 * Prints through the given INonFiscalPrintManager with an int slip argument and returns the result
 * as a bool.
 */
namespace Albeno.Pos.Devices {
    internal interface IPosTerminalNonFiscalPrintManager {
        bool Print(INonFiscalPrintManager printerSlip, int brojSlipova);
    }
}
