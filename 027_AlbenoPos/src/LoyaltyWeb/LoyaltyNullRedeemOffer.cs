/*
 * Stands in where online coupon redemption is not set up: every member does nothing or returns a
 * fixed value. Callers can therefore use the redeem-offer interface without checking which
 * implementation they hold.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Albeno.Pos.Discounts;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.Devices;
    
    internal class LoyaltyNullRedeemOffer : ILoyaltySuperCardRedeemOffer
    {
        #region ILoyaltySuperCardRedeemOffer Members

        /// <summary>
        /// Nothing is sent to a service, so the response property below stays null and callers see
        /// no reservation.
        /// </summary>
        public void OnLoyaltyCardRedeemOfferResponse(IList<BarCodeDiscountOnLine> list, ILoyaltyCardValidator loyaltyCardValidator, string transactionCode) {}

        public LoyaltyCardRedeemOfferResponse LoyaltyCardRedeemOfferResponse
        {
            get
            {
                return null;
            }
        }

        public void Deactivate(bool doCancelRedeem) {}

        public UnusedBarcodeRedeemOffer GetBarCodeStatus(string barcode)
        {
            return null;
        }

        public void PrintUnusedBarCodes(Host host, IFiscal fiscal)
        {
        }

        public IList<string> DeactivateOnLineBarCodes(ReceiptModifiersManager manager, IList<string> coupons)
        {
            // Returns a fresh empty list rather than null, so callers can count or iterate the
            // removed coupons without a null check.
            return new List<string>();
        }

        public bool OnConfirmRedeemOffer(LoyaltyCardRedeemOfferResponse loyaltyCardRedeemOfferResponse, long[] subjectOfferIds)
        {
            // Always reports success, as there is nothing to confirm.
            return true;
        }

        public void PrintUnusedBarCodesOffLine(Host host, IFiscal fiscal, IList<BarCodeDiscountOnLine> coupons)
        {
        }

        public void DeactivateOnLineBarCodesOffLine(ReceiptModifiersManager manager, IList<string> coupons, IList<BarCodeDiscountOnLine> couponsOnLine)
        {
        }

        #endregion
    }
}
