/*
 * One row of the basket preview: unit prices, signed quantity, name and barcode.
 */
namespace Albeno.Pos.LoyaltyWeb  {
   internal class ItemPreview {
        internal decimal OriginalPrice { get; set; }
        internal decimal Price { get; set; }
        internal decimal Quantity { get; set; }
        internal string Name { get; set; }
        internal string BarCode { get; set; }
    }
}
