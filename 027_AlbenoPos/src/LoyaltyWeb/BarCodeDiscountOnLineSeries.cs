/*
 * Decides whether a scanned discount barcode needs online authorization by comparing it with one
 * configured entry. Both the scanned text and the configured number are run through
 * BarcodeParserFactory. A match on a non-empty discount id, or on the parsed number, counts only
 * when the entry has OnLineAuthorization set.
 */
using Albeno.Pos.Discounts;

namespace Albeno.Pos.LoyaltyWeb
{
    public class BarCodeDiscountOnLineSeries
    {
        public static bool IsOnLineCheck(BarCodeDiscountOnLine barCodeDiscountOnLine, string inputBC)
        {
            // Parsing happens before the try, so an exception here, for example on null input,
            // reaches the caller instead of returning false.
            BillDiscountBarcode scanned = BarcodeParserFactory.Create(inputBC);
            BillDiscountBarcode configured = BarcodeParserFactory.Create(barCodeDiscountOnLine.BarCode.Number);
            try
            {
                // The scanned id is compared with the entry's own DiscountId, not with the id
                // parsed from its barcode.
                if (!string.IsNullOrEmpty(scanned.DiscountId)
                    && !string.IsNullOrEmpty(barCodeDiscountOnLine.DiscountId)
                    && scanned.DiscountId == barCodeDiscountOnLine.DiscountId
                    && barCodeDiscountOnLine.OnLineAuthorization)
                    return true;

                if (scanned.Number == configured.Number && barCodeDiscountOnLine.OnLineAuthorization)
                    return true;
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
