/*
 * Close-day print manager without output: PrintSlip returns null for any slip number.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.Devices {
    class NonFiscalPrintNullCloseDay : INonFiscalPrintManager {
        #region INonFiscalPrintManager Members

        public StringCollection PrintSlip(int brojSlipa) {
            return null;
        }

        #endregion
    }
}
