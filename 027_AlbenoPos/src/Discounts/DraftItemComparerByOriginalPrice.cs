/*
 * Orders draft items by OriginalPrice in cents; differences under one cent truncate to 0 and
 * compare equal.
 */
namespace Albeno.Pos.Discounts
{
    using System.Collections.Generic;

    class DraftItemComparerByOriginalPrice : IComparer<DraftItem>
    {
        public int Compare(DraftItem x, DraftItem y)
        {
            return (int)((x.OriginalPrice * 100) - (y.OriginalPrice * 100));
        }
    }
}
