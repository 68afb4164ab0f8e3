/*
 * Implements IFraudManagementProxy as a no-op: no errors, no rescan fault, empty lists and a zero
 * count. Note that FraudManagement answers SkipRescan while GetRescanType answers None.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos.LoyaltyWeb {
    internal class FraudManagementNull : IFraudManagementProxy {
        public Errors CloseShopping() {
            return null;
        }

        /// <summary>
        /// The owner window is ignored; no dialog is shown.
        /// </summary>
        public FraudRescanType FraudManagement(IWin32Window owner) {
            return FraudRescanType.SkipRescan; //Default
        }

        /// <summary>
        /// The input items are ignored and a fault-free result with an empty difference list is
        /// returned.
        /// </summary>
        public ErrorsFraudManagementScanResponse FraudManagementScan(ReceiptItemCollection rescanItems, bool forceFullRescanRequest) {
            return new ErrorsFraudManagementScanResponse(false);
        }

        public Errors FinishShopping() {
            return null;
        }

        /// <summary>
        /// Each read returns a new empty list.
        /// </summary>
        public IList<string> GetBarCodeList { get { return new List<string>(); } }

        public FraudRescanType GetRescanType { get { return FraudRescanType.None; } }

        public int RescanCount { get { return 0; } }

        public IList<ItemPreview> GetItemPreview { get { return new List<ItemPreview>(); } }
    }
}
