/*
 * Turns basket data into requests for the fraud management helper and wraps each reply in a
 * response object. One instance serves one scanned basket. The configuration supplies credentials,
 * partner and location; the scanned QR code supplies the basket ID and card code. A UUID made in
 * the constructor goes into the open, close and rescan requests. The proxy uses it to open the
 * basket, close it with the shopped items and coupons, then fetch or rescan it, and finally finish
 * it.
 */
using System;
using System.Collections.Generic;
using FraudManagementHelperUtil;
using _FH = FraudManagementHelperUtil.FraudManagementHelper;

namespace Albeno.Pos.LoyaltyWeb {
    internal class FraudManagement {

        private readonly IFraudMConfiguration configuration;
        private IScanQRCode scanQRCode;
        /// <summary>
        /// This value is set once in the constructor, so every open, close and rescan request from
        /// this instance carries the same identifier.
        /// </summary>
        private Guid UUID;

        public FraudManagement(IFraudMConfiguration configuration, IScanQRCode scanQRCode) {
            this.configuration = configuration;
            this.scanQRCode = scanQRCode;
            this.UUID = System.Guid.NewGuid();
        }

        internal FraudManagementBaseResponse OpenBasketResponse() {

            // Credentials go as separate arguments, while the request carries only identifying
            // data. The location code is sent as a string and the device type is fixed.
            _FH.OpenBasketResponse response = _FH.OpenBasket(this.configuration.UserName, this.configuration.PassWord, new _FH.OpenBasketRequest() {
                selfScanData = new _FH.SelfScanBasicDataInput() {
                    selfScanCode = this.scanQRCode.BasketID.ToString(),
                    cardCode = this.scanQRCode.CardCRD,
                    deviceTypeId = (_FH.DeviceTypeID)1,//!!! Fixed
                    locationCode = this.configuration.LocationCode.ToString(),
                    partnerId =  this.configuration.PartnerId,
                    uuid = this.UUID
                }
            }, _FH.LoyaltyID.Loyalty);

            return new FraudManagementBaseResponse(response);
        }

        /// <summary>
        /// Sends the whole basket as one ordered list of actions: shopped items first, then
        /// coupons. The numbering runs on across both groups.
        /// </summary>
        internal FraudManagementCloseBasketResponse CloseBasketResponse(IList<_FH.MBSItem> shoppedItems, IList<_FH.MBSCoupon> coupons) {

            _FH.SetCloseBasketRequest setCloseBasketRequest = new _FH.SetCloseBasketRequest();
            setCloseBasketRequest.selfScanData = new _FH.SelfScanBasicDataInput() {

                selfScanCode = this.scanQRCode.BasketID.ToString(),
                cardCode = this.scanQRCode.CardCRD,
                locationCode = this.configuration.LocationCode.ToString(),
                partnerId = this.configuration.PartnerId,
                uuid = this.UUID
            };

            // Each ordinal is the list count plus one at the moment of adding, and the action code
            // joins the basket ID to it. For basket 123 with two items and one coupon, the codes
            // are 123_1, 123_2 and 123_3.
            setCloseBasketRequest.actions = new List<_FH.SelfScanActionInput>();
            foreach (_FH.MBSItem item in shoppedItems) {
                // An item with a positive quantity gets action 4; a zero or negative quantity gets
                // action 5. Price and discount are divided by 100, so a priceBruto of 1999 is sent
                // as 19.99. Quantity is sent both as the unit amount and as the rescanable amount.
                setCloseBasketRequest.actions.Add(new _FH.SelfScanActionInput() {
                    selfScanActionCode = this.scanQRCode.BasketID + "_" + (setCloseBasketRequest.actions.Count + 1),
                    ordinal = setCloseBasketRequest.actions.Count + 1,
                    actionId = item.quantity > 0 ? 4 : 5,
                    productCode = item.internalCode,
                    productName = item.name,
                    selfScanItemTypeId = 1, //!!! Fixed
                    barcode = item.scanCode,
                    amount = item.priceBruto / (decimal)100,
                    discount = item.discountAmount / (decimal)100,
                    unitAmount = item.quantity,
                    unitCode = "KOM", //!!! Fixed
                    rescanableUnitAmount = item.quantity
                });
            }
            foreach (_FH.MBSCoupon coupon in coupons) {
                // Each coupon becomes a type 2 line with its coupon code as both product code and
                // barcode, and the promotion name as product name. It has one unit and zero
                // amount, discount and rescanable amount.
                setCloseBasketRequest.actions.Add(new _FH.SelfScanActionInput() {
                    selfScanActionCode = this.scanQRCode.BasketID + "_" + (setCloseBasketRequest.actions.Count + 1),
                    ordinal = setCloseBasketRequest.actions.Count + 1,
                    actionId = 4, //!!! Fixed
                    productCode = coupon.couponCode,
                    productName = coupon.promotionName,
                    selfScanItemTypeId = 2, //!!! Fixed
                    barcode = coupon.couponCode,
                    amount = (decimal)0, //!!! Fixed
                    discount = (decimal)0, //!!! Fixed
                    unitAmount = (decimal)1, //!!! Fixed
                    unitCode = "KOM", //!!! Fixed
                    rescanableUnitAmount = (decimal)0 //!!! Fixed
                });
            }

            _FH.SetCloseBasketResponse response = _FH.CloseBasket(this.configuration.UserName, this.configuration.PassWord, setCloseBasketRequest, _FH.LoyaltyID.Loyalty);
            return new FraudManagementCloseBasketResponse(response);
        }

        /// <summary>
        /// Looks the basket up by the basketId argument instead of the stored QR code. Besides the
        /// ID, the request carries only partner and location, with no card code or UUID.
        /// </summary>
        internal FraudManagementScanResponse GetBasketFullResponse(long basketId) {

            var getBasketRequest = new _FH.GetBasketRequest();
            getBasketRequest.selfscanCode = basketId.ToString();
            getBasketRequest.partnerId = this.configuration.PartnerId;
            getBasketRequest.locationCode = this.configuration.LocationCode.ToString();

            _FH.GetBasketResponse response = _FH.GetBasket(this.configuration.UserName, this.configuration.PassWord, getBasketRequest, _FH.LoyaltyID.Loyalty);

            return new FraudManagementScanResponse(response);

        }

        /// <summary>
        /// Sends the items the cashier scanned again at the till. rescanTypeOverride goes as the
        /// override action ID (its enum integer value), and rescanCount goes as the override
        /// product count.
        /// </summary>
        internal FraudManagementScanResponse RescanBasketResponse(IList<_FH.MBSItem> shoppedItems, FraudRescanType rescanTypeOverride, int rescanCount) {

            _FH.RescanBasketRequest rescanRequestObject = new _FH.RescanBasketRequest();

            rescanRequestObject.selfScanData = new _FH.SelfScanDataInput() {

                selfScanCode = this.scanQRCode.BasketID.ToString(),
                cardCode = this.scanQRCode.CardCRD,
                locationCode = this.configuration.LocationCode.ToString(),
                uuid = this.UUID.ToString(),
                partnerId = this.configuration.PartnerId
            };

            rescanRequestObject.rescanItems = new List<_FH.SelfScanRescanInput>();
            rescanRequestObject.overrideProductCount = rescanCount;
            rescanRequestObject.overrideRescanActionId = (int)rescanTypeOverride;

            foreach (_FH.MBSItem mbsitem in shoppedItems) {

                // Ordinals and rescan codes follow the same basketID_n scheme as close-basket
                // actions. The amount is priceBruto times quantity, rounded to two decimals away
                // from zero. For example, 199 times 0.255 is 50.745, which is sent as 50.75. The
                // discount goes through unchanged.
                rescanRequestObject.rescanItems.Add(new _FH.SelfScanRescanInput() {

                    selfScanRescanCode = this.scanQRCode.BasketID + "_" + (rescanRequestObject.rescanItems.Count + 1),
                    ordinal = rescanRequestObject.rescanItems.Count + 1,
                    productCode = mbsitem.internalCode,  
                    productName = mbsitem.name,
                    selfScanItemTypeId = 1, //!!! Fixed
                    barcode = mbsitem.scanCode,
                    amount = decimal.Round(mbsitem.priceBruto * mbsitem.quantity, 2, MidpointRounding.AwayFromZero),
                    discount = mbsitem.discountAmount,
                    unitAmount = mbsitem.quantity,
                    unitCode = "KOM" //!!! Fixed
                });
            }

            _FH.RescanBasketResponse response = _FH.RescanBasket(this.configuration.UserName, this.configuration.PassWord, rescanRequestObject, _FH.LoyaltyID.Loyalty);
            return new FraudManagementScanResponse(response);
        }

        // For Completion basket 

        internal FraudManagementBaseResponse FinishResponse() {
            // Completes the basket with the service, using the basket and card from the QR code
            // plus the configured location and partner.
            _FH.FinishRequest finishrequestObject = new _FH.FinishRequest() {
                selfScanData = new _FH.SelfScanData() {
                    selfScanCode = this.scanQRCode.BasketID.ToString(),
                    cardCode = this.scanQRCode.CardCRD,
                    locationCode = this.configuration.LocationCode.ToString(),
                    partnerId = this.configuration.PartnerId,
                }
            };
            _FH.FinishResponse response = _FH.Finish(this.configuration.UserName, this.configuration.PassWord, finishrequestObject, _FH.LoyaltyID.Loyalty);
            return new FraudManagementBaseResponse(response);
        }
    }
}
