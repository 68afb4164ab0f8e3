/*
 * An unused-barcode record that also carries a redeem-offer status, adding it to the barcode and
 * reason held by UnusedBarcode.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    internal class UnusedBarcodeRedeemOffer : UnusedBarcode
    {

        private RedeemOfferStatusIdType redeemOfferStatusIdType;


        internal UnusedBarcodeRedeemOffer(string barcode, string reason, RedeemOfferStatusIdType redeemOfferStatusIdType)
            : base(barcode, reason)
        {
            this.redeemOfferStatusIdType = redeemOfferStatusIdType;
        }


        internal RedeemOfferStatusIdType RedeemOfferStatusIdType
        {
            get { return redeemOfferStatusIdType; }
        }


    }
}
