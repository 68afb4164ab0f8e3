/*
 * FraudManagement returns a FraudRescanType for an owner window. FraudManagementScan takes
 * rescanned items and can force a full rescan, and CloseShopping and FinishShopping return Errors.
 * Read-only properties expose barcodes, the rescan type, the rescan count and item previews.
 */
using System.Collections.Generic;
using System.Windows.Forms;





namespace Albeno.Pos.LoyaltyWeb
{
    interface IFraudManagementProxy
    {
        Errors CloseShopping();
        FraudRescanType FraudManagement(IWin32Window owner);
        ErrorsFraudManagementScanResponse FraudManagementScan(ReceiptItemCollection rescanItems, bool forceFullRescanRequest);
        Errors FinishShopping();
        IList<string> GetBarCodeList { get; }
        FraudRescanType GetRescanType { get; }
        int RescanCount { get; }
        IList<ItemPreview> GetItemPreview { get; }
    }
}
