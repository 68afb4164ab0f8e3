/*
 * Show takes a barcode and returns a string.
 */
namespace Albeno.Pos.Discounts {
    internal interface IBarCodeDiscountManualShow {
        string Show(string barcode);
    }
}
