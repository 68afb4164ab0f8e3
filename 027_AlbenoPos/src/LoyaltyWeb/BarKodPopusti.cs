/*
 * BarcodeDiscount has no explicit value, so it becomes 31, one after BarcodeTradeItemChoice.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public enum BarKodPopusti
    {
        SaveByRest = 0,
        BarcodeBill = 21,
        BarcodeTradeItem = 22,
        BarcodeTradeItemChoice = 30,
        BarcodeDiscount,
    }
}
