/*
 * Splits a draft line in two by copying it, giving newItemQuantity to the copy and reducing the
 * original by the same amount.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    class DraftItemSplitter
    {
        private readonly Host host;

        public DraftItemSplitter(Host host)
        {
            this.host = host;
        }

        public DraftItemSplitResult Split(DraftItem original, decimal newItemQuantity)
        {
            var result = new DraftItemSplitResult();

            result.OriginalItem = original;
            result.NewItem = original.Copy();
            // The copy is marked as referring to the original's GuidIdReference.
            result.NewItem.GuidIdReference = original.GuidIdReference;
            result.NewItem.IsGuidIdReference = true;

            // Splitting 5 units with a new quantity of 2 leaves 3 on the original.
            result.OriginalItem.Count -= newItemQuantity;
            result.NewItem.Count = newItemQuantity;

            // The host sets the PLU in the copy's fiscal data from its Ptr.
            host.SetFiscalTradeItemPlu(
                result.NewItem.Fiscal,
                result.NewItem.Ptr);

            return result;
        }
    }
}
