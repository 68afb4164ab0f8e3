/*
 * Models one receipt: its sale lines in Items, their records in Records, barcode coupons and
 * loyalty data. Total sums the discounted amount of each line not skipped by status and with User
 * zero, and rounds to whole units when the fiscal printer asks for it. BigTotal instead sums raw
 * record price times count. DeepCopy detaches lines and records from the original. The nested
 * record collection returns null rather than throwing for absent entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Albeno.Pos.Kpos2;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos {
    internal class Receipt {
        /// <summary>
        /// Distinct powers of two, so flags combine in one long: FlagCover | FlagScalesWeight gives
        /// 5, and each flag is tested with a bitwise and.
        /// </summary>
        public const long FlagCover = 1;
        public const long FlagScales = 2;
        public const long FlagScalesWeight = 4;
        public const long FlagWork = 8;
        public const long FlagStandAloneCover = 16;
        private Context kpos2;
        private int lastCurrent = -1;
        private bool lastSelect;
        private int deleted;
        private decimal offUser;
        /// <summary>
        /// Written only by the Total setter and read only by GetTotal when the receipt has no
        /// items.
        /// </summary>
        private decimal total;
        private RecordCollection records = new RecordCollection();
        private ReceiptItemCollection items = new ReceiptItemCollection();
        private readonly IList<string> barcodeCoupons = new List<string>();
        private string externalLoyaltyIdentifier;

        public Receipt DeepCopy()
        {
            // Only Items and Records are carried over, and Records only when items is not null;
            // Kpos2, counters, coupons and the loyalty identifier keep their defaults.
            Receipt clone = new Receipt();

            if (items != null)
            {
                ReceiptItemCollection clonedItems = new ReceiptItemCollection();
                
                foreach (ReceiptItem item in items)
                {
                    // ReceiptItem.Copy shares Fiscal and Record with the source, so both are
                    // replaced by copies; this Record copy is a different object from the copy put
                    // into the cloned Records.
                    ReceiptItem cloneItem = item.Copy();
                    cloneItem.Fiscal = item.Fiscal.Copy();
                    cloneItem.Record = item.Record.Copy();

                    clonedItems.Add(cloneItem);
                }

                clone.Items = clonedItems;

                RecordCollection clonedRecords = new RecordCollection();

                foreach (ReceiptRecord record in records)
                {
                    ReceiptRecord cloneRecord = record.Copy();
                    cloneRecord.Fiscal = record.Fiscal.Copy();
                    
                    clonedRecords.Add(cloneRecord);
                }

                clone.Records = clonedRecords;
            }
            
            return clone;
        }

        public decimal Total
        {
            get {
                decimal total = 0.0M;
                bool roundTotal = false;

                if (items.Count > 0)
                {
                    foreach (ReceiptItem item in items)
                    {
                        if (!ReceiptItemStatusManager.SkipReceiptItem(item))
                        {
                            // The Kpos2 count replaces the line count only with a stick of model 1
                            // and the partner flag; a missing context or stick falls back to the
                            // line's own count.
                            if (item.User == 0)                            
                                if (kpos2 == null || kpos2.Stick == null || kpos2.Stick.Model != 1 || !kpos2.Stick.Partner)
                                    total += item.GetAmountFromDiscount();
                                else
                                    total += item.GetAmountFromDiscount(item.Record.CountKpos2);
                            
                            // The last line that passes the status check decides rounding,
                            // including lines with a non-zero User.
                            roundTotal = item.FiscalPrinterRoundTotalOnPayment;
                        }
                    }
                }
                                
                // Example: 12.30 + 3.20 = 15.50 rounds away from zero to 16.
                if (roundTotal)
                    return Decimal.Round(total, 0, MidpointRounding.AwayFromZero);   //hr fiskalizacija

                return total;            
            }
            set {
                this.total = value;
            }
        }

        public IList<String> BarcodeCoupons
        {
            get { return barcodeCoupons; }
        }

        public bool HasNonVoidItems()
        {
            foreach (ReceiptItem item in items)
            {
                if (ReceiptItemStatusManager.CheckReceiptItemStatusType(item, ReceiptItemStatusType.Item) && item.User == 0)
                    return true;
            }            
            return false;
        }

        public bool IsDifferentItemType(int fkst22, int checkForDifferentItemTypes) {
            if (items == null)
                return false;

            foreach(ReceiptItem item in items) {
                // True when a live line lies on the other side of the given type: with both
                // arguments 5, a line whose Fk_St_22 is 3 gives true; with fkst22 7, a line whose
                // Fk_St_22 is 5 gives true.
                if (ReceiptItemStatusManager.CheckReceiptItemStatusType(item, ReceiptItemStatusType.Item) && item.User == 0)
                    if ((fkst22 == checkForDifferentItemTypes && item.Record.Fk_St_22 != checkForDifferentItemTypes) || (fkst22 != checkForDifferentItemTypes && item.Record.Fk_St_22 == checkForDifferentItemTypes))
                        return true;
            }
            return false;
        }

        public bool ExceptionOnExceptionalItemsOnReceipt(IExceptionalItemsOnReceipt exceptionalItemsOnReceipt, int ptr) {
            // An id of zero disables the check; otherwise the same opposite-side test is made on
            // each line's Ptr against the exceptional id.
            if (items == null || exceptionalItemsOnReceipt == null || exceptionalItemsOnReceipt.Id == 0)
                return false;

            foreach (ReceiptItem item in items) {
                if (ReceiptItemStatusManager.CheckReceiptItemStatusType(item, ReceiptItemStatusType.Item) && item.User == 0)
                    if ((ptr == exceptionalItemsOnReceipt.Id && item.Record.Ptr != ptr) || (ptr != exceptionalItemsOnReceipt.Id && item.Record.Ptr == exceptionalItemsOnReceipt.Id))
                        return true;
            }
            return false;
        }

        public decimal GetTotal()
        {
            // With lines present, the computed Total is returned; with none, the value last given
            // to the Total setter, or zero.
            if (items.Count > 0)
                return Total;
            else
                return total;
        }

        public decimal BigTotal
        {
            get
            {
                decimal total = 0.0M;
                foreach (ReceiptRecord record in records)
                {
                    // Each product is rounded to two decimals with banker's rounding before it is
                    // summed, with no status filter: 0.335 × 3 = 1.005 becomes 1.00.
                    total += Decimal.Round(record.Price * record.Count, 2);
                }
                return total;
            }
        }

        public Context Kpos2
        {
            get { return kpos2; }
            set { kpos2 = value; }
        }

        public int LastCurrent
        {
            get { return lastCurrent; }
            set { lastCurrent = value; }
        }

        public bool LastSelect
        {
            get { return lastSelect; }
            set { lastSelect = value; }
        }

        public int Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        public decimal OffUser
        {
            get { return offUser; }
            set { offUser = value; }
        }

        public RecordCollection Records
        {
            get { return records; }
            set { records = value; }
        }

        public ReceiptItemCollection Items
        {
            get { return items; }
            set { items = value; }
        }

        public string ExternalLoyaltyIdentifier
        {
            get { return externalLoyaltyIdentifier; }
            set {  externalLoyaltyIdentifier = value; }
        }

        public class Cover
        {
            public decimal Count;
            public int Ptr;

            public Cover(int ptr, decimal count)
            {
                Count = count;
                Ptr = ptr;
            }
        }

        public class RecordCollection : CollectionBase
        {
            public void Add(ReceiptRecord item)
            {
                if (item == null)
                    return;

                List.Add(item);
            }

            public ReceiptRecord Get(int ptr)
            {
                // Returns the first record whose Ptr matches, or null when none does.
                foreach (ReceiptRecord receiptRecord in List)
                {
                    if (receiptRecord.Ptr == ptr)
                        return receiptRecord;
                }
                return null;
            }

            public void RemoveRecord(ReceiptRecord item)
            {
                // Any exception during removal is swallowed, and removing an absent record changes
                // nothing.
                try
                {
                    if (item != null)
                        List.Remove(item);
                }
                catch
                {
                }
            }


            public ReceiptRecord this[int index]
            {
                get
                {
                    return index > -1 && index < List.Count ? (List[index] as ReceiptRecord) : null;
                }
            }
        }
    }
}
