/*
 * Chooses the slip print manager. A terminal PrinterFlag of "1" means no slip printing; any other
 * value prints through NonFiscalSlip.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices {
    
    class PosTerminalNonFiscalPrintManagerFactory {

        internal IPosTerminalNonFiscalPrintManager Create(IPosTerminal posTerminal, IWin32Window owner, IFiscal fiscal, string message) {
            if (posTerminal.PrinterFlag == "1") {
                return new NonFiscalSlipNone();
            }

            return new NonFiscalSlip(owner, fiscal, message);
        }
    }
}
