/*
 * Runs the till side of a self-scan checkout against two services. One is the smart-shop service,
 * which closes and finishes the basket; the other is the fraud management service, which decides
 * how much the cashier must rescan. Calls depend on order. CloseShopping stores the closed basket
 * and its barcode list. FraudManagement opens and closes the fraud basket with those items and,
 * after operator dialogs, stores the rescan type and count. FraudManagementScan checks the
 * cashier's scan and remembers any fault. FinishShopping then closes both sides. Entry and exit
 * log entries bracket each step.
 */
using Albeno.Pos.UI.Forms;
using FraudManagementHelperUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _UI = Albeno.Pos.UI.Forms;

namespace Albeno.Pos.LoyaltyWeb {

    internal class FraudManagementProxy : IFraudManagementProxy {

        private ILogOnPos logOnPos;
        /// <summary>
        /// Flat barcode list from the closed cumulative cart, with one entry per piece.
        /// CloseShopping replaces it, and the preview dialog's item count is taken from it.
        /// </summary>
        IList<string> getBarCodeList = new List<string>();
        FraudManagement fraudManagement;
        MScanShoppingResponse mScanShoppingResponse;
        /// <summary>
        /// Stays null until CloseShopping runs. FraudManagement, CloseBasketTotal and
        /// GetItemPreview read its items without checking it for null, so CloseShopping must come
        /// first.
        /// </summary>
        MScanResponse closeShoppingAuthorization;
        IScanQRCode scanQRCode;
        /// <summary>
        /// Set by FraudManagement. FraudManagementScan uses it to choose between fetching the
        /// basket and rescanning it.
        /// </summary>
        FraudRescanType rescanType;
        /// <summary>
        /// Product count the service asks to rescan. It is reset to 0 whenever the operator's
        /// choice turns the check into a full rescan.
        /// </summary>
        int rescanCount;
        /// <summary>
        /// Fault flag from the last scan check with an OK result. A forced full rescan reports to
        /// the service only when this flag is set and the type is PartialRescan.
        /// </summary>
        bool rescanFault;
        /// <summary>
        /// Suffix appended to every CloseShopping error message.
        /// </summary>
        readonly string MSG_FULL_SCAN_INFO = "\n\nObavezno odskenirajte sve artikle iz korpe kao običan račun";

        internal FraudManagementProxy(IFraudMConfiguration fraudMConfiguration, IScanQRCode scanQRCode, ILogOnPos logOnPos) {
            this.fraudManagement = new FraudManagement(fraudMConfiguration, scanQRCode);
            this.mScanShoppingResponse = new MScanShoppingResponse(fraudMConfiguration);
            this.scanQRCode = scanQRCode;
            this.closeShoppingAuthorization = null;
            this.logOnPos = logOnPos;
        }

        /// <summary>
        /// Closes the basket on the smart-shop service, then loads its item barcodes. Returns null
        /// on success; otherwise returns an Errors message for the first failed check. The checks
        /// are: no reply, no response body, a service error (with its message when present), no
        /// shopped items, and a missing, erroring or empty item load. getBarCodeList is replaced
        /// only when all checks pass.
        /// </summary>
        public Errors CloseShopping() {

            logOnPos.ActionLog(string.Concat("[INFO] [CLOSE SHOPPING - ULAZ]"), 3000, ILogOnPosType.MSKEN_CLOSESHOPPING);

            this.closeShoppingAuthorization = this.mScanShoppingResponse.CloseShoppingResponse(this.scanQRCode);

            logOnPos.ActionLog(string.Concat("[INFO] [CLOSE SHOPPING - IZLAZ]"), 3001, ILogOnPosType.MSKEN_CLOSESHOPPING);


            if (this.closeShoppingAuthorization == null) {
                return new Errors($"Zatvaranje korpe Sken za tren neuspešno{MSG_FULL_SCAN_INFO}");
            }

            if (this.closeShoppingAuthorization.Response == null) {
                return new Errors($"Zatvaranje korpe Sken za tren neuspešno (Nema odgovora od strane servisa){MSG_FULL_SCAN_INFO}");
            }

            if (this.closeShoppingAuthorization.Response.isError) {
                return new Errors($"Zatvaranje korpe Sken za tren neuspešno. {(this.closeShoppingAuthorization.Response.error == null ? "/greška servisa/" : this.closeShoppingAuthorization.Response.error.message)}{MSG_FULL_SCAN_INFO}");
            }

            if (this.closeShoppingAuthorization.ShoppedItems == null || this.closeShoppingAuthorization.ShoppedItems.Count == 0) {
                return new Errors($"Stavke od strane Sken za tren servisa nisu dostupne{MSG_FULL_SCAN_INFO}");
            }

            logOnPos.ActionLog(string.Concat("[INFO] [CLOSE SHOPPING /GET ITEMS/ - ULAZ]"), 3002, ILogOnPosType.MSKEN_CLOSESHOPPING_GETITEMS);

            ErrorsMScanItems errorsMScanItems = this.mScanShoppingResponse.GetItems2Load(this.scanQRCode);

            logOnPos.ActionLog(string.Concat("[INFO] [CLOSE SHOPPING /GET ITEMS/ - IZLAZ]"), 3003, ILogOnPosType.MSKEN_CLOSESHOPPING_GETITEMS);
            

            if (errorsMScanItems == null) {
                return new Errors($"Stavke od strane Sken za tren servisa nisu dostupne{MSG_FULL_SCAN_INFO}");
            }
            if (!string.IsNullOrEmpty(errorsMScanItems.Message)) {
                return new Errors($"Stavke od strane Sken za tren servisa nisu dostupne{MSG_FULL_SCAN_INFO}");
            }
            if (errorsMScanItems.Items == null || errorsMScanItems.Items.Count == 0) {
                return new Errors($"Stavke od strane Sken za tren servisa nisu dostupne{MSG_FULL_SCAN_INFO}");
            }

            this.getBarCodeList = errorsMScanItems.Items;

            return null;
        }

        /// <summary>
        /// Stores the outcome in rescanType so FraudManagementScan and GetRescanType see it,
        /// including None when the operator gives up.
        /// </summary>
        public FraudRescanType FraudManagement(IWin32Window owner) {

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT - ULAZ]"), 3010, ILogOnPosType.MSKEN_FRAUDMANAGEMENT);

            this.rescanType = this.CheckFraudManagement(owner);

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT - IZLAZ]"), 3020, ILogOnPosType.MSKEN_FRAUDMANAGEMENT);

            return this.rescanType;
        }

        /// <summary>
        /// Opens and then closes the fraud basket. Each call runs in a loop that repeats while the
        /// call fails (a null reply or a non-OK result) and the operator agrees to retry. Declining
        /// either prompt returns None.
        /// </summary>
        private FraudRescanType CheckFraudManagement(IWin32Window owner) {

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_OPENBASKET - ULAZ]"), 3011, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_OPENBASKET);

            bool repeatOpenBasket;
            FraudManagementBaseResponse fraudManagementOpenbasketObject;
            do {
                repeatOpenBasket = false;
                fraudManagementOpenbasketObject = this.fraudManagement.OpenBasketResponse();
                
                if (fraudManagementOpenbasketObject == null || fraudManagementOpenbasketObject.FraudResult != FraudResponseType.OK) {
                    if (Permit.Show(owner, "Otvaranje korpe neuspešno /fraud management/", "Da li želite da pokušate ponovo?")) {
                        repeatOpenBasket = true;
                    } else {
                        return FraudRescanType.None;
                    }
                }
            } while (repeatOpenBasket);

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_OPENBASKET - IZLAZ]"), 3012, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_OPENBASKET);

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_CLOSEBASKET - ULAZ]"), 3013, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_CLOSEBASKET);

            bool repeatClosebasket;
            FraudManagementCloseBasketResponse fraudManagementclosebasketObject;
            do {
                repeatClosebasket = false;
                fraudManagementclosebasketObject = this.fraudManagement.CloseBasketResponse(this.closeShoppingAuthorization.ShoppedItems, this.closeShoppingAuthorization.CouponList);
                if (fraudManagementclosebasketObject == null || fraudManagementclosebasketObject.FraudResult != FraudResponseType.OK) {
                    if (Permit.Show(owner, "Zatvaranje korpe neuspešno /fraud management/", "Da li želite da pokušate ponovo?")) {
                        repeatClosebasket = true;
                    } else {
                        return FraudRescanType.None;
                    }
                }
            } while (repeatClosebasket);

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_CLOSEBASKET - IZLAZ]"), 3014, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_CLOSEBASKET);

            // Read before the dialogs so the partial-rescan dialog title can show the count.
            this.rescanCount = fraudManagementclosebasketObject.RescanProductCount;

            ThreeStateResultType result;
            // The item count comes from the barcode list, and the total comes from the summed net
            // prices of the shopped items.
            string itemcounter = string.Format("[BROJ ARTIKALA]: [{0}]", this.CloseBasketItemsCount.ToString("N0", Formats.Digits.LocalFull));
            string totalamount = string.Format("TOTAL KORPE: {0}", this.CloseBasketTotal.ToString("N2", Formats.Digits.LocalFull));

            // Partial and skip decisions show the operator a preview of the closed basket. For
            // partial, Ok keeps PartialRescan, and any other result forces FullRescan with count
            // 0. For skip, Ok returns FullRescan with count 0, and any other result keeps
            // SkipRescan. Every other rescan type is returned unchanged, with no dialog.
            if (fraudManagementclosebasketObject.RescanType == FraudRescanType.PartialRescan) {
                using (ScannedItemsPreview dialog = new ScannedItemsPreview(this.GetItemPreview, "PARCIJALNO SKENIRANJE KORPE, BROJ ARTIKALA ZA PROVERU: " + this.rescanCount, "POTVRDITE STATUS PROVERE", itemcounter, totalamount, 684, 683, "Sken za tren - pregled korpe")) {
                    dialog.ShowDialog(owner);
                    result = dialog.Result;
                }
                if (result == ThreeStateResultType.Ok) {
                    return FraudRescanType.PartialRescan;
                } else {
                    //treba isforsirati full
                    this.rescanCount = 0;
                    return FraudRescanType.FullRescan;
                }
            } else if (fraudManagementclosebasketObject.RescanType == FraudRescanType.SkipRescan) {
                using (var dlg = new ScannedItemsPreview(this.GetItemPreview, "PROVERA ARTIKLA NIJE POTREBNA", "POTVRDITE STATUS PROVERE", itemcounter, totalamount, 410, 684, "Sken za tren - pregled korpe")) {
                    dlg.ShowDialog(owner);
                    result = dlg.Result;
                }
                if (result == ThreeStateResultType.Ok) {
                    this.rescanCount = 0;
                    return FraudRescanType.FullRescan;
                }
                return FraudRescanType.SkipRescan;
            }

            return fraudManagementclosebasketObject.RescanType;
        }

        /// <summary>
        /// A forced full rescan always returns a no-fault result. It first sends the items as a
        /// FullRescan with count 0, but only when the last check reported a fault during a partial
        /// rescan, and it ignores that reply. Otherwise, None is an error, SkipRescan fetches the
        /// stored basket, and any other type sends a rescan with the stored type and count.
        /// </summary>
        public ErrorsFraudManagementScanResponse FraudManagementScan(ReceiptItemCollection rescanItems, bool forceFullRescanRequest) {
            if (forceFullRescanRequest) {
                if (this.rescanFault && this.rescanType == FraudRescanType.PartialRescan) {
                    //forsirano je full skeniranje, potrebno je uraditi full
                    logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK - ULAZ]"), 3036, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK);
                    this.fraudManagement.RescanBasketResponse(this.ItemsRescanConverter(rescanItems), FraudRescanType.FullRescan, 0);
                    logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK - IZLAZ]"), 3037, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK);
                }
                return new ErrorsFraudManagementScanResponse(false);
            } else if (this.rescanType == FraudRescanType.None) {
                return new ErrorsFraudManagementScanResponse("Status za proveru potrošačke korpe nije korektan! (nepostojeći)");
            }

            FraudManagementScanResponse response;
            if (this.rescanType == FraudRescanType.SkipRescan) {
                logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_GETBASKET - ULAZ]"), 3031, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_GETBASKET);
                response = this.fraudManagement.GetBasketFullResponse(this.scanQRCode.BasketID);
                logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_GETBASKET - IZLAZ]"), 3031, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_GETBASKET);
            } else {
                logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_RESCANBASKET - ULAZ]"), 3033, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_RESCANBASKET);

                IList<FraudManagementHelper.MBSItem> rescanItems2 = this.ItemsRescanConverter(rescanItems);
                
                response = this.fraudManagement.RescanBasketResponse(rescanItems2, this.rescanType, this.rescanCount);

                logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_RESCANBASKET - IZLAZ]"), 3034, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_RESCANBASKET);
            }

            // A non-OK result becomes an error and leaves rescanFault unchanged.
            if (response.FraudResult != FraudResponseType.OK) {
                return new ErrorsFraudManagementScanResponse("Greška prilikom provere potrošačke korpe (u okviru fraud managementa)");
            }

            // Kept so that a later forced full rescan knows whether to report to the service.
            this.rescanFault = response.RescanFault;

            return new ErrorsFraudManagementScanResponse(response.RescanFault, response.Differences);
        }

        /// <summary>
        /// Converts receipt lines to the helper's item type, keeping only lines whose User is zero
        /// or less. Positions count from 1 over the kept lines. Bruto and neto price are both the
        /// fiscal price, and discount is 0. codeQuantity is 1 when bit value 4 of the record flags
        /// is set, otherwise the count. The scan code prefers the original barcode over the record
        /// barcode.
        /// </summary>
        private IList<FraudManagementHelper.MBSItem> ItemsRescanConverter(ReceiptItemCollection rescanItems) {
            IList<FraudManagementHelper.MBSItem> list = new List<FraudManagementHelper.MBSItem>();
            foreach (ReceiptItem receiptItem in rescanItems) {
                if (receiptItem.User <= 0) {

                    list.Add(new FraudManagementHelper.MBSItem() {
                        codeQuantity = ((receiptItem.Record.Flags & 4L) == 4L ? 1 : (long)receiptItem.Count),
                        codeType = null,
                        discountAmount = 0,
                        eanCode = receiptItem.Record.Barcode ?? string.Empty,
                        elementsNumber = 0,
                        internalCode = receiptItem.Fiscal.IdItem,
                        name = receiptItem.Fiscal.Name,
                        packing = 0,
                        positionNumber = list.Count + 1,
                        priceBruto = receiptItem.Fiscal.Price,
                        priceNeto = receiptItem.Fiscal.Price,
                        quantity = receiptItem.Count,
                        scanCode = receiptItem.BarcodeOriginal ?? receiptItem.Record.Barcode,
                        scanTimestamp = System.DateTime.Now
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Reports the finish to the fraud service first, then to the smart-shop service; the
        /// second call runs even if the first fails. A fraud-side failure adds a line that prefixes
        /// any smart-shop error, or is returned alone. Null means both sides succeeded.
        /// </summary>
        public Errors FinishShopping() {

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_FINISH - ULAZ]"), 3041, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_FINISH);

            FraudManagementBaseResponse fraudManagementfinishObject = this.fraudManagement.FinishResponse();

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FRAUDMANAGEMENT_FINISH - IZLAZ]"), 3042, ILogOnPosType.MSKEN_FRAUDMANAGEMENT_FINISH);

            string globallMessage = string.Empty;
            if (fraudManagementfinishObject.FraudResult != FraudResponseType.OK) {
                globallMessage += "Zatvaranje korpe prema MPC nije izvršeno" + Environment.NewLine;
            }


            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FINISHSHOPPING - ULAZ]"), 3043, ILogOnPosType.MSKEN_FINISHSHOPPING);

            MScanResponse serverResponse = this.mScanShoppingResponse.FinishShoppingResponse(this.scanQRCode);

            logOnPos.ActionLog(string.Concat("[INFO] [MSKEN_FINISHSHOPPING - IZLAZ]"), 3044, ILogOnPosType.MSKEN_FINISHSHOPPING);

            if (serverResponse == null) {
                return new Errors(globallMessage + "Zatvaranje korpe Sken za tren neuspešno");
            };

            if (serverResponse.Response == null) {
                return new Errors(globallMessage + "Zatvaranje korpe Sken za tren neuspešno (Nema odgovora od strane servisa)");
            }
            if (serverResponse.Response.isError) {
                return new Errors(globallMessage + $"Zatvaranje korpe Sken za tren neuspešno. {(serverResponse.Response.error == null ? "/greška servisa/" : serverResponse.Response.error.message)}");
            }
            if (!string.IsNullOrEmpty(globallMessage)) {
                return new Errors(globallMessage);
            }

            return null;
        }

        public IList<string> GetBarCodeList {
            get {
                return this.getBarCodeList;
            }
        }

        public FraudRescanType GetRescanType {
            get {
                return this.rescanType;
            }
        }

        public int RescanCount {
            get {
                return this.rescanCount;
            }
        }

        /// <summary>
        /// Counts barcode entries, so a piece bought three times counts as three.
        /// </summary>
        int CloseBasketItemsCount {
            get {
                return this.getBarCodeList.Count;
            }
        }

        /// <summary>
        /// Returns the sum of net prices divided by 100, so net prices of 5000 and 3000 give 80. A
        /// null or empty item list gives 0, but closeShoppingAuthorization itself must be set.
        /// </summary>
        decimal CloseBasketTotal {
            get {
                if (this.closeShoppingAuthorization.ShoppedItems == null || this.closeShoppingAuthorization.ShoppedItems.Count == 0) {
                    return 0;
                }
                else {
                    return this.closeShoppingAuthorization.ShoppedItems.Sum(x => x.priceNeto) / 100;
                }
            }
        }

        /// <summary>
        /// Builds a new grouped preview from the shopped items on every read.
        /// </summary>
        public IList<ItemPreview> GetItemPreview {
            get {
                IItemPreviewManager itemPreviewManager = new ItemPreviewMSkenFraud(this.closeShoppingAuthorization.ShoppedItems);
                return itemPreviewManager.ItemsPreview;
            }
        }
    }
}
