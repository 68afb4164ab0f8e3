/*
 * Prints the copies produced by a slip builder on the fiscal printer and keeps retrying while the
 * operator allows. Print asks the builder for copies 1 to brojSlipova, dropping null ones, and
 * returns true when none remain. Each attempt prints the documents in order and stops at the first
 * error. The operator is then shown a printer-status dialog. Cancel closes any receipt left open
 * and returns false; any other answer reprints the whole set from the first document.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices {
    class NonFiscalSlip : IPosTerminalNonFiscalPrintManager {
        private IWin32Window owner = null;
        private IFiscal fiscal = null;
        private string message = null;

        internal NonFiscalSlip(IWin32Window owner, IFiscal fiscal, string message) {
            this.owner = owner;
            this.fiscal = fiscal;
            this.message = message;
        }

        public bool Print(INonFiscalPrintManager printerSlip, int brojSlipova) {
            bool bSuccess = true;
            bool bFirst = true;

            IList<StringCollection> docs = new List<StringCollection>();
            // Copy numbers start at 1, which the builders rely on to treat the first copy
            // specially.
            for (int i = 1; i <= brojSlipova; i++) {
                StringCollection commands = printerSlip.PrintSlip(i);
                if (commands != null)
                    docs.Add(commands);
            }

            if (docs.Count == 0)
                return true;

            /* Handle fiscal error */
            while (bFirst) {
                bFirst = false;
                bSuccess = true;

                Errors error = null;
                foreach (StringCollection doc in docs) {
                    error = fiscal.PrintNonFiscalReceipt(null, doc);
                    if (error != null) {
                        bSuccess = false;
                        break;
                    }
                }

                if (!bSuccess) {
                    // Reaching this point means the loop broke on a non-null error, so
                    // error.Message is available.
                    Logger.Log.Info(string.Format("NonFiscalSlip /{0}/ Print error on command: {1}", message, error.Message));

                    Permit permit = new Permit("Štampa isečka - " + message, "Proverite status štampača", true);
                    permit.StartPosition = FormStartPosition.CenterScreen;
                    permit.ShowDialog(owner);
                    permit.BringToFront();
                    ThreeStateResultType result = permit.Result;

                    // Cancel ends the attempt and closes any receipt left open; every
                    // other answer retries.
                    if (result == ThreeStateResultType.Cancel) {
                        Logger.Log.Warn("/Štampa isečka - " + message + " * Proverite status štampača */ Error has been detected while creating non-fiscal document.");
                        SkipDocument();
                        return false;
                    } else {
                        bFirst = true;
                    }
                }
            }

            return true;
        }

        private void SkipDocument() {
            Logger.Log.Info("Skipping document if necessary.");

            // The transaction state is queried before HasDocument is checked, and the receipt is
            // closed only when the fiscal device reports an open document.
            FiscalTransactionState state = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(state);
            if (fiscal.HasDocument) {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                fiscal.CloseNonFiscalReceipt();
            }
        }
    }
}
