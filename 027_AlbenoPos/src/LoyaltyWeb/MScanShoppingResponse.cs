/*
 * Wraps the helper's smart-shop calls that close, finish and read a self-scan basket. Each call
 * uses the basket ID and card code from the scanned QR code and the configured location code.
 * GetItems2Load flattens the closed cumulative cart into the barcode list the till works from.
 */
using System;
using System.Collections.Generic;
using FraudManagementHelperUtil;

using _FH = FraudManagementHelperUtil.FraudManagementHelper;

namespace Albeno.Pos.LoyaltyWeb {

    internal class MScanShoppingResponse {

        IFraudMConfiguration fraudMConfiguration;

        internal MScanShoppingResponse(IFraudMConfiguration fraudMConfiguration) {
            this.fraudMConfiguration = fraudMConfiguration;
        }

        internal MScanResponse CloseShoppingResponse(IScanQRCode scanQrCode) {
            _FH.CloseShoppingResponse response = FraudManagementHelper.SmartShopCloseShopping(new _FH.CloseShoppingRequest() {
                basketId = scanQrCode.BasketID,
                cardcode = scanQrCode.CardCRD,
            }, this.fraudMConfiguration.LocationCode);
            return new MScanResponse(response);
        }

        internal MScanResponse FinishShoppingResponse(IScanQRCode scanQrCode) {
            _FH.FinishShoppingResponse response = FraudManagementHelper.SmartShopFinishShopping(new _FH.FinishShoppingRequest() {
                basketId = scanQrCode.BasketID,
                cardcode = scanQrCode.CardCRD,
            }, this.fraudMConfiguration.LocationCode);
            return new MScanResponse(response);
        }

        /// <summary>
        /// Returns an error when the cart read fails, using the helper's message or a default text.
        /// It also returns an error when a piece item has a fractional quantity, and the first such
        /// item ends the whole load.
        /// </summary>
        internal ErrorsMScanItems GetItems2Load(IScanQRCode scanQrCode) {
            

            IList<string> barcodeList = new List<string>();
            _FH.ClosedCumulativeShoppingCartResponse response = FraudManagementHelper.SmartShopGetClosedCumulativeShoppingCart(scanQrCode.BasketID, this.fraudMConfiguration.LocationCode);
            if (!response.IsOK) {
                return new ErrorsMScanItems(string.IsNullOrEmpty(response.errorMessage) ? "GREŠKA PRILIKOM UČITAVANJA STAVKI" : response.errorMessage);
            }

            foreach (_FH.ClosedCumulativeShoppingCartResponse.CumulativeItem item in response.items) {
                // An item with a positive FlagVaga adds its barcode once, whatever its quantity.
                if (item.FlagVaga > 0) {
                    barcodeList.Add(item.barcode);
                } else {
                    // A quantity equal to its integer part passes. A quantity of 2.5 truncates to
                    // 2 and is rejected.
                    if (item.quantity != (decimal)((int)item.quantity)) {
                        return new ErrorsMScanItems($"KOMADNI ARTIKAL SADRŽI NEDOZVOLJENU KOLIČINU;{Environment.NewLine}BARKOD:{item.barcode}, KOLIČINA:{item.quantity}");
                    }
                    // Adds the barcode once per unit, so quantity 3 gives three entries and a zero
                    // or negative quantity gives none.
                    for (int i = 1; i <= item.quantity; i++) {
                        barcodeList.Add(item.barcode); 
                    }             
                }
            }
            return new ErrorsMScanItems(barcodeList);
        }
    }
}
