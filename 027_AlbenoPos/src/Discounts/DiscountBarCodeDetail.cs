/*
 * One barcode line of a discount: its barcode, item name, quantity and value, read according to
 * ValueApplication.
 */
namespace Albeno.Pos.Discounts
{
    internal class DiscountBarCodeDetail
    {
        internal string NameItem { get; set; }
        internal string BarCode { get; set; }
        internal decimal Count { get; set; }
        internal ValueApplicationType ValueApplication { get; set; }
        internal decimal DiscountValue { get; set; }
    }
}
