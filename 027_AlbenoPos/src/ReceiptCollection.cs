/*
 * Holds receipts in a list that ignores null additions and returns null for out-of-range indexes,
 * including -1, instead of throwing.
 */
using System.Collections;

namespace Albeno.Pos
{
    internal class ReceiptCollection : CollectionBase
    {
        

        public void Add(Receipt item)
        {
            if (item == null)
                return;

            List.Add(item);
            
        }

        public Receipt this[int index]
        {
            get
            {
                return index > -1 && index < List.Count ? (List[index] as Receipt) : null;
            }
        }
    }
}
