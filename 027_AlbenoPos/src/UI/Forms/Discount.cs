/*
 * Finds scale-weighed receipt items that can get a best-before discount, asks the host for those
 * discounts, and applies one found discount to a single receipt item. Accept builds a "##"-joined
 * string of item Ptr values and a matching ItemBasic list, then passes both with a fresh result
 * list to host.DiscountBestBeforeScalesItems. Apply takes a discount list, such as the one exposed
 * by the DiscountBestBeforeScalesItems property, and finds the entry whose Ptr matches the item's
 * record. It then rewrites price and percent across the item's record, discount and fiscal data. A
 * point setting read in the constructor picks which price Accept reports per item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Albeno.Displays.Ocd.Client;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// item basic
    /// </summary>
    class ItemBasic
    {
        /// <summary>
        /// Record Ptr of the receipt item, the key Apply later matches discount entries against.
        /// </summary>
        public int Ptr;
        /// <summary>
        /// Either the fiscal original price or the current fiscal price, depending on the discount
        /// price type setting.
        /// </summary>
        public decimal Price;
        public decimal Count;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ptr">item ptr</param>
        /// <param name="price">item price</param>
        /// <param name="count">item count</param>
        public ItemBasic(int ptr, decimal price, decimal count)
        {
            Ptr = ptr;
            Price = price;
            Count = count;
        }
    }


    /// <summary>
    /// create discount best before scales
    /// </summary>
    class DiscountBestBeforeScalesItemModifier : IDiscountManualModifier
    {
        #region declarations

        private Host host;
        /// <summary>
        /// Index into Strings.List for the discount name, used in error text, in
        /// DiscountDescription and through StringsID.
        /// </summary>
        private int idStringDiscountBestBeforeScales = 851;
        /// <summary>
        /// Appended after every Ptr, so the string always ends with it: Ptrs 5 and 9 give "5##9##".
        /// </summary>
        private string splitter = "##";
        private List<DiscountBestBeforeScalesItem> discountBestBeforeScalesItems = new List<DiscountBestBeforeScalesItem>();
        private BestBeforeScalesDiscountType discountPriceType = BestBeforeScalesDiscountType.OnRegularPrice;

        #endregion

        /// <summary>
        ///  constructor
        /// </summary>
        internal DiscountBestBeforeScalesItemModifier( Host host )
        {
            this.host = host;
            // The integer setting is cast straight to the enum and replaces the OnRegularPrice
            // default.
            discountPriceType = (BestBeforeScalesDiscountType)host.User.Point.StaticItems.GetInteger( StaticItemType.EnableButtonSnizenoRinfuz );
        }

        /// <summary>
        /// apply
        /// </summary>
        public void Apply( ReceiptItem reciepetItem, List<DiscountBestBeforeScalesItem> discountBestBeforeScalesItems, Discounts.DiscountType discountType )
        {
            var record = reciepetItem.Record;
            decimal discountPercent = 0;
            int discountID = 0;

            decimal originalPrice = reciepetItem.Fiscal.OriginalPrice;
            decimal price = reciepetItem.Fiscal.Price;
            decimal newPrice = 0;
            // Old price and percent are read before any write so ForcedReceiptParameters can hold
            // both old and new values.
            decimal discountPercentOld = reciepetItem.Fiscal.DiscountPercent;

            DiscountBestBeforeScalesItem discountBestBeforeScalesItem;

            // List.Find returns null when no entry matches, so reading DiscountPercent throws; the
            // catch turns that, or a null list, into the early return below.
            try
            {
                discountBestBeforeScalesItem = discountBestBeforeScalesItems.Find( x => x.Ptr == record.Ptr );
                discountPercent = discountBestBeforeScalesItem.DiscountPercent;
                discountID = discountBestBeforeScalesItem.Id;
                newPrice = discountBestBeforeScalesItem.PriceOff;
            }
            catch
            {
                discountBestBeforeScalesItem = null;
                discountPercent = 0;
                discountID = 0;
                newPrice = 0;
            }

            if ( discountBestBeforeScalesItem == null )
                return;

            // A matching entry with zero percent leaves the item untouched and not marked as
            // forced.
            if ( discountPercent == 0 )
                return;

            reciepetItem.ForcedDiscountApplied = true;
            reciepetItem.ForcedReceiptParameters =
               new DiscountForcedReceiptParameters( originalPrice, price, price, newPrice, record.Count, discountPercentOld, discountPercent, (int)discountType, discountID, DiscountDescription( discountType ) );

            reciepetItem.ForcedReceiptParameters.CenaForsirana = newPrice;

            // The new price goes to record, fiscal and discount parts so all three agree.
            reciepetItem.Record.Price = newPrice;
            reciepetItem.Record.Fiscal.Price = newPrice;
            reciepetItem.Record.Discount.Price = newPrice;

            reciepetItem.Record.DiscountPercent = discountPercent;
            reciepetItem.Record.Discount.Percent = discountPercent;
            reciepetItem.Record.Fiscal.DiscountPercent = discountPercent;

            reciepetItem.AcModel = (int)discountType;
            reciepetItem.Record.Discount.AcModel = (int)discountType;
            // Fiscal is refreshed only after the record's fiscal values are set, so it carries the
            // new price and percent.
            reciepetItem.Fiscal = reciepetItem.Record.Fiscal.Copy();
        }
        /// <summary>
        /// accept
        /// </summary>
        public Errors Accept( ReceiptItemCollection receiptItemCollection )
        {
            string items = string.Empty;
            // A new list on each call, so results from an earlier Accept never linger.
            discountBestBeforeScalesItems = new List<DiscountBestBeforeScalesItem>();
            List<ItemBasic> itemBasics = new List<ItemBasic>();

            decimal itemPrice = 0;

            foreach ( ReceiptItem item in receiptItemCollection )
            {
                if ( ReceiptItemStatusManager.SkipReceiptItem( item ) )
                    continue;

                // An item qualifies only if it is not yet user-dated, is not already a best-before scales
                // discount and carries the Scales flag; every bit of Scales must be set, not just
                // one.
                if ( item.DateUser.Year <= 2000 && item.AcModel != (int)Discounts.DiscountType.DiscountBestBeforeScalesItem && ( item.Record.Flags & (long)ReceiptRecordItemFlags.Scales ) == (long)ReceiptRecordItemFlags.Scales )
                {
                    items += item.Record.Ptr + splitter;
                    itemPrice = item.Fiscal.OriginalPrice;

                    // With OnRegularDiscountPrice, an item with original 100 and fiscal price 80
                    // is sent as 80; otherwise as 100.
                    if ( discountPriceType == BestBeforeScalesDiscountType.OnRegularDiscountPrice )
                        itemPrice = item.Fiscal.Price;


                    itemBasics.Add( new ItemBasic( item.Record.Ptr, itemPrice, item.Record.Count ) );
                }
            }

            // An empty string means no item qualified; the error joins string 544 and the discount
            // name, uppercased, on two lines.
            if ( items.Length == 0 )
                return new Errors( Strings.List[ 544 ].ToUpper() + Environment.NewLine + Strings.List[ idStringDiscountBestBeforeScales ].ToUpper() );

            // A host error is rewrapped with only its message.
            Errors error = host.DiscountBestBeforeScalesItems( items, discountBestBeforeScalesItems, itemBasics );
            if ( error != null )
                return new Errors( error.Message );

            // Reaching here with no entries also counts as no discount available.
            if ( discountBestBeforeScalesItems.Count == 0 )
                return new Errors( Strings.List[ 544 ].ToUpper() + Environment.NewLine + Strings.List[ idStringDiscountBestBeforeScales ].ToUpper() );

            // Null signals success to the caller.
            return null;
        }
        /// <summary>
        /// get discount description on basis of discount type
        /// </summary>
        string DiscountDescription( Discounts.DiscountType discountType )
        {
            if ( discountType == Discounts.DiscountType.DiscountBestBeforeScalesItem )
                return Strings.List[ idStringDiscountBestBeforeScales ];

            // Any other discount type gets the generic description at index 619.
            return Strings.List[ 619 ];
        }

        public List<DiscountBestBeforeScalesItem> DiscountBestBeforeScalesItems
        {
            get { return discountBestBeforeScalesItems; }
        }

        public int StringsID
        {
            get { return idStringDiscountBestBeforeScales; }
        }
    }
}
