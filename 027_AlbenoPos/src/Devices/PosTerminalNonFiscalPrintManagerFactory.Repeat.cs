/*
 * Decides how terminal slips reach the fiscal printer. NonFiscalSlipNone prints nothing and
 * reports success. NonFiscalSlip prints each slip as a non-fiscal receipt and keeps asking the
 * operator until printing succeeds or is abandoned. The factory picks between them by the
 * terminal's PrinterFlag.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices {

    internal class NonFiscalSlipNone: IPosTerminalNonFiscalPrintManager {
        #region IPosTerminalNonFiscalPrintManager Members
        public bool Print(INonFiscalPrintManager printerSlip, int brojSlipova) {
            return true;
        }
        #endregion
    }

    internal class NonFiscalSlip: IPosTerminalNonFiscalPrintManager {
        IWin32Window owner;
        IFiscal fiscal;
        string message;

        internal NonFiscalSlip(IWin32Window owner, IFiscal fiscal, string message) {
            this.owner = owner;
            this.fiscal = fiscal;
            this.message = message;
        }

        #region IPosTerminalNonFiscalPrintManager Members
        /// <summary>
        /// Collects slips 1 to brojSlipova and drops nulls. A count of zero or less, or a list
        /// where every slip is null, returns true without printing.
        /// </summary>
        public bool Print(INonFiscalPrintManager printerSlip, int brojSlipova) {
            bool passed = true;
            bool showDialog = true;
            System.Collections.Generic.IList<System.Collections.Specialized.StringCollection> slipList = new System.Collections.Generic.List<System.Collections.Specialized.StringCollection>();

            for(int brojac = 1; brojac <= brojSlipova; brojac++) {
                System.Collections.Specialized.StringCollection sl = printerSlip.PrintSlip(brojac);
                if(sl != null)
                    slipList.Add(sl);
            }

            if(slipList.Count == 0) {
                return true;
            }

            // Each pass prints the whole list from the first slip and stops at the first non-null
            // Errors. After any dialog result other than No, the next pass starts over, so slips
            // that already printed are printed again.
            do {
                showDialog = false;
                passed = true;
                Errors errReceiptStep6 = null;
                foreach(System.Collections.Specialized.StringCollection sl in slipList) {
                    errReceiptStep6 = fiscal.PrintNonFiscalReceipt(null, sl);
                    if(errReceiptStep6 != null) {
                        passed = false;
                        break;
                    }
                }

                if(passed == false) {
                    Logger.Log.Info(string.Format("NonFiscalSlip /{0}/ Print error on command: {1}", message, errReceiptStep6.Message));
                    Albeno.Pos.UI.Forms.Permit frmPermit = new Albeno.Pos.UI.Forms.Permit("Štampa isečka - " + message, "Proverite status štampača", true);
                    frmPermit.StartPosition = FormStartPosition.CenterScreen;
                    frmPermit.ShowDialog(this.owner);
                    frmPermit.BringToFront();
                    Albeno.Pos.UI.Forms.ThreeStateResultType result = frmPermit.Result;

                    // No abandons printing. The failure is logged, any open document is closed
                    // through SkipDocument, and false is returned.
                    if(result == Albeno.Pos.UI.Forms.ThreeStateResultType.No) {
                        Logger.Log.Warn(@"/Štampa isečka - " + message + " * Proverite status štampača */ Error has been detected while creating non-fiscal document.");
                        SkipDocument();
                        return false;
                    } else {
                        showDialog = true;
                    }
                }
            } while(showDialog == true);

            return true;
        }
        #endregion

        /// <summary>
        /// Queries the transaction state before checking HasDocument, and calls
        /// CloseNonFiscalReceipt only when a document is open.
        /// </summary>
        private void SkipDocument() {
            Logger.Log.Info("Skipping document if necessary.");
            FiscalTransactionState state = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(state);
            if(fiscal.HasDocument) {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                fiscal.CloseNonFiscalReceipt();
            }
        }
    }

    internal class PosTerminalNonFiscalPrintManagerFactory {
        internal IPosTerminalNonFiscalPrintManager Create(IPosTerminal posTerminal, IWin32Window owner, IFiscal fiscal, string message) {
            // A PrinterFlag of exactly "1" selects the no-print manager. Any other value,
            // including null, prints through the fiscal device.
            if(posTerminal.PrinterFlag == "1") {
                return new NonFiscalSlipNone();
            } else {
                return new NonFiscalSlip(owner, fiscal, message);
            }
        }
    }
}
