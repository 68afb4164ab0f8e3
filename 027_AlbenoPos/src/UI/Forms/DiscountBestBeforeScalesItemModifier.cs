/*
 * Applies best-before scales discounts to receipt items. Accept scans the receipt and collects
 * each qualifying item's Ptr, price and count. It then passes them to the host, which fills the
 * shared discountBestBeforeScalesItems list. Accept returns Errors when nothing qualifies, when
 * the host fails or when the list stays empty, and null otherwise. Apply looks up one item's entry
 * by Ptr and overwrites that item's prices, discount percent and model with the entry's values.
 * The constructor fixes, once, whether items are priced from the original or the current fiscal
 * price.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Carries one candidate item's Ptr, chosen price and count to the host lookup in Accept.
    /// </summary>
    class ItemBasic
    {
        public Int32 Ptr;
        public decimal Price;
        public decimal Count;

        public ItemBasic(Int32 ptr, decimal price, decimal count) 
        {
            Ptr = ptr;
            Price = price;
            Count = count;
        }

    }

    class DiscountBestBeforeScalesItemModifier : IDiscountManualModifier
    {
        Host host;
        /// <summary>
        /// Index into Strings.List, used for the error text and the discount description and
        /// exposed through StringsID.
        /// </summary>
        int idStringDiscountBestBeforeScales = 851;
        string splitter = "##";
        List<DiscountBestBeforeScalesItem> discountBestBeforeScalesItems = new List<DiscountBestBeforeScalesItem>();
        BestBeforeScalesDiscountType discountPriceType = BestBeforeScalesDiscountType.OnRegularPrice;

        internal DiscountBestBeforeScalesItemModifier(Host host)
        {
            this.host = host;
            // Reads the price basis from the point's static settings as an integer cast to the
            // enum; Accept uses it for every item it collects.
            discountPriceType = (BestBeforeScalesDiscountType)host.User.Point.StaticItems.GetInteger(StaticItemType.EnableButtonSnizenoRinfuz);
        }

        /// <summary>
        /// Does nothing unless the list holds an entry with this record's Ptr and a non-zero
        /// percent.
        /// </summary>
        public void Apply(ReceiptItem reciepetItem, List<DiscountBestBeforeScalesItem> discountBestBeforeScalesItems)
        {
            ReceiptRecord record = reciepetItem.Record;

            decimal discountPercent = 0;
            int id = 0;

            decimal originalPrice = reciepetItem.Fiscal.OriginalPrice;
            decimal price = reciepetItem.Fiscal.Price;
            decimal priceOff = 0;

            // Keeps the percent from before the change so the forced parameters can carry both old
            // and new values.
            decimal discountPercentOld = reciepetItem.Fiscal.DiscountPercent;

            int acModel = 36;

            DiscountBestBeforeScalesItem item = null; 
            try
            {
                // When no entry matches, Find gives null and the member reads below throw, so the
                // catch resets the values and the null check below returns early.
                item = discountBestBeforeScalesItems.Find(x => x.Ptr == record.Ptr);
                

                discountPercent = item.DiscountPercent;
                id = item.Id;
                priceOff = item.PriceOff;
                acModel = item.ModelAc;
                 
            }
            catch
            {
                item = null;
                discountPercent = 0;
                id = 0;
                priceOff = 0;
            }

            if (item == null)
                return;

            // A zero percent leaves the item untouched and ForcedDiscountApplied unset.
            if (discountPercent == 0)
                return;

            reciepetItem.ForcedDiscountApplied = true;
            // Passes the current price in both price slots along with the discounted price, the
            // count, and the old and new percent.
            reciepetItem.ForcedReceiptParameters = new DiscountForcedReceiptParameters(originalPrice,
                                                                                       price,
                                                                                       price,
                                                                                       priceOff,
                                                                                       record.Count,
                                                                                       discountPercentOld,
                                                                                       discountPercent,
                                                                                       acModel,
                                                                                       id,
                                                                                       DiscountDescription((DiscountType)acModel));
            

            reciepetItem.ForcedReceiptParameters.CenaForsirana = priceOff;

            // The same price and percent go to the record, its fiscal part and its discount part
            // so all three agree.
            reciepetItem.Record.Price = priceOff;
            reciepetItem.Record.Fiscal.Price = priceOff;
            reciepetItem.Record.Discount.Price = priceOff;
            reciepetItem.Record.DiscountPercent = discountPercent;
            reciepetItem.Record.Discount.Percent = discountPercent;
            reciepetItem.Record.Fiscal.DiscountPercent = discountPercent;
            reciepetItem.AcModel = acModel;
            reciepetItem.Record.Discount.AcModel = acModel;

           // Runs last so that the item's Fiscal is taken from the record's fiscal data after all
           // the updates above.
           reciepetItem.Fiscal = reciepetItem.Record.Fiscal.Copy();
        }

        /// <summary>
        /// Starts a fresh list on each call, so entries from an earlier Accept are dropped.
        /// </summary>
        public Errors Accept(ReceiptItemCollection receiptItemCollection)
        {
            string idString = string.Empty;

            discountBestBeforeScalesItems = new List<DiscountBestBeforeScalesItem>();

            List<ItemBasic> listOfItems = new List<ItemBasic>(); //lista poziva za provjeru posle prevjere

            decimal price = 0;

            foreach (ReceiptItem receiptItem in receiptItemCollection)
            {
                if (ReceiptItemStatusManager.SkipReceiptItem(receiptItem))
                    continue;

                // Only items whose DateUser year is 2000 or earlier, which are not already this
                // discount's model and which have flag bit 4 set are collected.
                if (receiptItem.DateUser.Year <= 2000)
                    if ( !DiscountAcModelHelper.IsDiscountBestBeforeScalesItem(receiptItem.AcModel) && (receiptItem.Record.Flags & 4L) == 4L)//ovdje idu uslovi za rinfuz
                    {
                        // Ptrs are joined with the splitter and the string keeps a trailing one;
                        // Ptrs 12 and 15 give "12##15##".
                        idString += receiptItem.Record.Ptr.ToString() + splitter;

                        price = receiptItem.Fiscal.OriginalPrice;
                        // With OnRegularDiscountPrice the current fiscal price is used; otherwise
                        // the original price is kept.
                        if (discountPriceType == BestBeforeScalesDiscountType.OnRegularDiscountPrice)
                            price = receiptItem.Fiscal.Price;
          
                        listOfItems.Add(new ItemBasic(receiptItem.Record.Ptr, price, receiptItem.Record.Count));//dodat u listu za provjeru dodatnu
                    }
            }

            // An empty string means no item qualified, so the host is never called.
            if (idString.Length == 0)
            {
                return new Errors(string.Format("{0}{1}{2}", Strings.List[544].ToUpper(), Environment.NewLine, Strings.List[idStringDiscountBestBeforeScales].ToUpper()));
            }
            

            Errors errors = host.DiscountBestBeforeScalesItems(idString, discountBestBeforeScalesItems, listOfItems);
            if (errors != null)
                return new Errors(errors.Message);

            // The host can succeed yet add nothing, which is reported with the same message as no
            // qualifying items.
            if (discountBestBeforeScalesItems.Count == 0)
            {
                return new Errors(string.Format("{0}{1}{2}", Strings.List[544].ToUpper(), Environment.NewLine, Strings.List[idStringDiscountBestBeforeScales].ToUpper()));
            }

            return null;
        }

        /// <summary>
        /// Returns the scales string for this discount's models and the general string 619 for any
        /// other model.
        /// </summary>
        private string DiscountDescription(DiscountType discountType)
        {
            if (DiscountAcModelHelper.IsDiscountBestBeforeScalesItem((int)discountType))
                return Strings.List[idStringDiscountBestBeforeScales];

            return Strings.List[619];
        }

        #region IDiscountManualModifier Members

        public List<DiscountBestBeforeScalesItem> DiscountBestBeforeScalesItems
        {
            get { return discountBestBeforeScalesItems; }
        }

        

        public int StringsID
        {
            get { return idStringDiscountBestBeforeScales; }
        }

        #endregion
    }
}
