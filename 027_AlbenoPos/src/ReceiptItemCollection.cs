using System.Collections;

namespace Albeno.Pos
{
    /// <summary>
    /// The items of a receipt, in the order they were scanned.
    /// </summary>
    internal class ReceiptItemCollection : CollectionBase
    {
        public int Add(ReceiptItem item)
        {
            return List.Add(item);
        }

        public void Remove(ReceiptItem item)
        {
            List.Remove(item);
        }

        public ReceiptItem this[int index]
        {
            get { return (ReceiptItem)List[index]; }
        }
    }
}
