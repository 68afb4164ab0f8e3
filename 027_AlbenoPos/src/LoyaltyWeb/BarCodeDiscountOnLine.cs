/*
 * Pairs a discount barcode with a discount id and a flag saying whether online authorization is
 * needed. The values are set only through a constructor.
 */
using Albeno.Pos.Discounts;

namespace Albeno.Pos.LoyaltyWeb
{
    public class BarCodeDiscountOnLine
    {        
        /// <summary>
        /// Empty barcode and id, with authorization off. BarCodeDiscountOnLineSeries.IsOnLineCheck
        /// needs authorization on before it can return true.
        /// </summary>
        public BarCodeDiscountOnLine()
        {
            this.BarCode = new BillDiscountBarcode(string.Empty);
            this.OnLineAuthorization = false;
            this.DiscountId = string.Empty;
        }

        public BarCodeDiscountOnLine(BillDiscountBarcode barcode, bool onlineauthorization, string discountId)
        {
            this.BarCode = barcode;
            this.OnLineAuthorization = onlineauthorization;
            this.DiscountId = discountId;
        }

        public BillDiscountBarcode BarCode { get; private set; }
        public bool OnLineAuthorization { get; private set; }
        public string DiscountId { get; private set; }

    }
}
