/*
 * Maps FraudManagementHelper reply objects to the POS enums. Every wrapper first passes the reply
 * through FraudManagementBaseResponse, which turns IsOK into OK or ERROR. The close-basket wrapper
 * then chooses the rescan mode. The rescan wrapper turns each reported difference into an
 * ItemPreview. A fault is flagged only when that difference list is non-empty.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using FraudManagementHelperUtil;

namespace Albeno.Pos.LoyaltyWeb {
    #region response mock-up
    internal class FraudManagementBaseResponse {
        private readonly FraudResponseType _fraudResponseType;
        /// <summary>
        /// Any exception while reading IsOK, including a null reply, becomes ERROR rather than
        /// escaping the constructor.
        /// </summary>
        internal FraudManagementBaseResponse(FraudManagementHelper.BaseClass res) {
            var isOK = false;
            try {
                isOK = res.IsOK;
                _fraudResponseType = (isOK ? FraudResponseType.OK : FraudResponseType.ERROR);
            }
            catch {
                _fraudResponseType = FraudResponseType.ERROR;
            }
        }

        public FraudResponseType FraudResult { get { return _fraudResponseType; } }
    }

    internal class FraudManagementCloseBasketResponse {
        private readonly int _rescanProductCount;
        private readonly FraudResponseType _fraudResponseType;
        private readonly FraudRescanType _fraudRescanType;

        /// <summary>
        /// The response status comes from the shared base mapping before the rescan fields are
        /// read.
        /// </summary>
        internal FraudManagementCloseBasketResponse(FraudManagementHelper.SetCloseBasketResponse res) {
            var baseRes = new FraudManagementBaseResponse(res);
            _fraudResponseType = baseRes.FraudResult;

            _rescanProductCount = res.rescanProductCount;
            // A count above zero means a partial rescan, otherwise skip. Example: count 3 gives
            // PartialRescan and count 0 gives SkipRescan.
            _fraudRescanType = (_rescanProductCount > 0) ? FraudRescanType.PartialRescan : FraudRescanType.SkipRescan;

            // A percentage of exactly 100 overrides the count-based choice with FullRescan,
            // whatever the count.
            if (res.rescanPercentage==100) {
                _fraudRescanType = FraudRescanType.FullRescan;
            }
        }

        public FraudResponseType FraudResult { get { return _fraudResponseType; } }
        public int RescanProductCount { get { return _rescanProductCount; } }
        public FraudRescanType RescanType { get { return _fraudRescanType; } }
    }

    internal class FraudManagementScanResponse {
        private readonly bool _rescanFault;
        private readonly FraudResponseType _fraudResponseType;
        private IList<ItemPreview> rescanDiffrence = new List<ItemPreview>();
        
        /// <summary>
        /// The empty reply reports NONE and no fault, unlike the other constructors, which always
        /// run the base mapping.
        /// </summary>
        internal FraudManagementScanResponse() {
            _rescanFault = false;
            _fraudResponseType = FraudResponseType.NONE;
        }

        /// <summary>
        /// A basket reply carries no differences, so RescanFault stays false and the list stays
        /// empty.
        /// </summary>
        internal FraudManagementScanResponse(FraudManagementHelper.GetBasketResponse res) {
            var baseRes = new FraudManagementBaseResponse(res);
            _fraudResponseType = baseRes.FraudResult;
        }

        internal FraudManagementScanResponse(FraudManagementHelper.RescanBasketResponse res) {
            var baseRes = new FraudManagementBaseResponse(res);

            if (res.rescanDifference != null && res.rescanDifference.Count > 0) {
                foreach (var item in res.rescanDifference) {
                    // The line Amount fills both OriginalPrice and Price, and unitAmount becomes
                    // Quantity.
                    rescanDiffrence.Add(new ItemPreview() { BarCode = item.Product.code, Name = item.Product.name, OriginalPrice = item.Amount, Price = item.Amount, Quantity = item.unitAmount } );
                }
            }
            _fraudResponseType = baseRes.FraudResult;
            // The same non-empty check that filled the list decides the fault flag, so RescanFault
            // is true exactly when Differences has entries.
            _rescanFault = (res.rescanDifference != null && res.rescanDifference.Count > 0);
        }

        public FraudResponseType FraudResult { get { return _fraudResponseType; } }
        public bool RescanFault { get { return _rescanFault; } }
        public IList<ItemPreview> Differences {  get { return rescanDiffrence; } }
    }
    #endregion response mock-up

}
