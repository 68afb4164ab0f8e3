namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The records of one receipt, looked up by item (Ptr) and, for an item whose price may change, by price too:
    /// one record an item and price, to which the receipt's lines of that item add their count.
    /// </summary>
    internal class ReceiptManager
    {
        private readonly Albeno.Pos.Receipt receipt;

        public ReceiptManager(Albeno.Pos.Receipt receipt)
        {
            this.receipt = receipt;
        }

        public bool HasRecord(int ptr, bool usePrice, decimal price)
        {
            return GetRecord(ptr, usePrice, price) != null;
        }

        public ReceiptRecord GetRecord(int ptr, bool usePrice, decimal price)
        {
            foreach (ReceiptRecord record in receipt.Records)
            {
                if (record.Ptr == ptr && (!usePrice || record.Fiscal.Price == price))
                    return record;
            }
            return null;
        }

        public void Add(ReceiptRecord record)
        {
            receipt.Records.Add(record);
        }

        public void RemoveRecord(ReceiptRecord record)
        {
            receipt.Records.RemoveRecord(record);
        }

        public void Clear()
        {
            receipt.Records.Clear();
        }
    }
}
