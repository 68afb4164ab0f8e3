/*
 * Wraps a fraud-management reply with its shopped items and coupons and can render the reply as
 * JSON. A plain reply gets empty item and coupon lists. A close-shopping reply passes its own
 * lists through, which may be null if the reply has none.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using FraudManagementHelperUtil;

namespace Albeno.Pos.LoyaltyWeb {
    internal class MScanResponse {
        private FraudManagementHelper.BaseResponse response;

        internal MScanResponse(FraudManagementHelper.BaseResponse response) {
            this.response = response;
            this.shoppedItems = new List<FraudManagementHelper.MBSItem>();
            this.couponList = new List<FraudManagementHelper.MBSCoupon>();
        }

        /// <summary>
        /// The lists are shared with the reply object, so changes through either reference are
        /// visible in both.
        /// </summary>
        internal MScanResponse(FraudManagementHelper.CloseShoppingResponse closeShoppingResponse) {
            response = closeShoppingResponse;
            this.shoppedItems = closeShoppingResponse.shoppedItems;
            this.couponList = closeShoppingResponse.coupons;
        }

        internal FraudManagementHelper.BaseResponse Response {
            get { return response; }
        }

        /// <summary>
        /// Serializes the reply, leaving out default values and writing dates in ISO format. If
        /// serialization throws, the exception message is returned in place of JSON, so the result
        /// is always a string.
        /// </summary>
        internal string PayloadCS() {
            string payload;
            try {
                payload = JsonConvert.SerializeObject(response, new JsonSerializerSettings() {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.IsoDateFormat
                });
            }
            catch (Exception ex) {
                payload = ex.Message;
            }

            return payload;
        }

        /// <summary>
        /// Public fields, also read through the internal properties below; reassigning them changes
        /// what the properties return.
        /// </summary>
        public IList<FraudManagementHelper.MBSItem> shoppedItems;
        internal IList<FraudManagementHelper.MBSItem> ShoppedItems { get {
                return shoppedItems;
            } }

        public IList<FraudManagementHelper.MBSCoupon> couponList;
        internal IList<FraudManagementHelper.MBSCoupon> CouponList { get {
                return couponList;
            } }
    }
}
