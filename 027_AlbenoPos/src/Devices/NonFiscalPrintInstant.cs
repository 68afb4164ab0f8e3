/*
 * Adapts a prepared list of slip lines to INonFiscalPrintManager. PrintSlip returns that stored
 * instance for every slip number, or null if null was given.
 */
using System.Collections.Specialized;

namespace Albeno.Pos.Devices {
    class NonFiscalPrintInstant : INonFiscalPrintManager {
        readonly StringCollection strings = null;

        internal NonFiscalPrintInstant(StringCollection strings) {
            this.strings = strings;
        }

        #region INonFiscalPrintManager Members

        public StringCollection PrintSlip(int brojSlipa) {
            return strings;
        }

        #endregion
    }
}
