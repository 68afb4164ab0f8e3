/*
 * Holds the two draft items produced by DraftItemSplitter: the original line with its reduced
 * count and the new line carrying the split-off quantity.
 */
namespace Albeno.Pos.Discounts
{
    class DraftItemSplitResult
    {
        private DraftItem originalItem;
        private DraftItem newItem;

        public DraftItem OriginalItem
        {
            get
            {
                return originalItem;
            }
            set
            {
                originalItem = value;
            }
        }

        public DraftItem NewItem
        {
            get
            {
                return newItem;
            }
            set
            {
                newItem = value;
            }
        }
    }
}
