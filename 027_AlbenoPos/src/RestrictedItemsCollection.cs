using System.Collections;

namespace Albeno.Pos
{
    /// bA<summary>
    /// Lista stavki koje se prodaju preko zabrane prodaje
    /// </summary>
    public class RestrictedItemsCollection : CollectionBase
    {
        public void Add(RestrictedItems item)
        {
            if (item == null)
                return;

            // Null items are silently dropped, so Count reflects only real entries.
            List.Add(item);
        }

        /// b<summary>
        /// 1)if user eliminated one in, and need to void inset restricted item with same count and unvoid
        /// 2)if user pressed +1 or +<NUMBER> or vag multiple times
        /// 3)if user eliminated one in  another session (e.g. barcode package sets and user selected +1 to continue weith next barcode)
        /// 4)if user eliminated one in and wrote it's new number (item1 has 1 and user wrote 3 or item2 have 2 and user wrote 4)
        /// </summary>
        public bool Removable(RestrictedItems item, decimal count)
        {
            // Any exception, including a null item, makes the answer false rather than
            // propagating.
            try
            {
                // set count to 0 to check if item is missing
                if (count == 0)
                    return true;


                // item is dereferenced here, before the null check below, so a null item lands in
                // the catch and returns false.
                decimal totalcount = item.Count;

                int pair = item.Pair;

                bool restrict = false;

                if (item != null)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        // conditions has to match
                        if (this[i].Pair == pair && i < this.Count - 1 && count == totalcount + this[i + 1].Count)
                        {
                            // Both matched entries are marked voided, not removed, so indexes stay
                            // stable during the loop.
                            this[i].Voided = true;
                            this[i + 1].Voided = true; // lets remove it , so we don't need to check it in next itteration
                            restrict = true;
                            i++;
                        }
                    }
                }


                return restrict;
            }
            catch
            {
                return false;
            }
        }

        public RestrictedItems this[int index]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing.
                return index > -1 && index < List.Count ? (List[index] as RestrictedItems) : null;
            }
        }
    }
}
