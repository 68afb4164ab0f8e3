/*
 * Represents one receipt line: its prices, quantities, discount values, tiered discounts and item
 * flags, together with the fiscal printer used to price it. Most members are plain get/set pairs
 * over private fields. The behaviour sits in Copy, which builds a new record over the same
 * printer, and in GetPriceFromDiscount and GetAmountFromDiscount, which pack fields into a
 * SaleItem and let the printer compute the figure. DiscountItemCollection picks a discount by
 * quantity threshold. Fiscal must be set before either pricing method is called, since both read
 * Fiscal.Price and Fiscal.UsePriceAlways.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    class ReceiptRecord
    {
        /// <summary>
        /// Copy carries over neither this nor the other four auto-properties declared with it, nor
        /// DaLiKomadni or CountKpos2Locked; a copy starts with their default values.
        /// </summary>
        public decimal CenaPreTip4 { get; set; }

        public decimal ProcPopustaPreTip4 { get; set; }

        public Int64 FkAkcijaModel11_PreTip4 { get; set; }

        public bool IzuzetakProfitAppCashBack { get; set; }
        public string GrupePopustaProfitAppCashBack { get; set; }

        /// <summary>
        /// Set once in the constructor and handed unchanged to every copy, so a record and its
        /// copies price through the same printer.
        /// </summary>
        readonly IFiscal fiscalPrinter;

        /// <summary>
        /// Creates the one discount parameters object and the two empty loyalty lists, so Copy and
        /// callers can use them without null checks; every other field starts at its default.
        /// </summary>
        public ReceiptRecord(IFiscal fiscalPrinter)
        {
            this.fiscalPrinter = fiscalPrinter;
            discount = new DiscountParameters();
            loyaltyDiscounts = new List<DiscountParameters>();
            loyaltyCardsDiscounts = new List<DiscountParameters>();
        }

        int acModel;
        decimal count;
        decimal countKpos2;
        bool countKpos2Locked;
        Receipt.Cover cover;
        int ean;
        TradeItem fiscal;
        long flags;
        bool checkoutScaleCheck;
        decimal checkoutScaleTolerance;
        int id;
        decimal off;
        int discountBlockType;
        long noDiscountBaseFlag;
        decimal offCount;
        decimal offKpos;
        decimal offUser;
        int originOff;
        int discountId;
        decimal price;
        decimal originalPrice;
        decimal discountPercent;
        int ptr;
        int tariff;
        bool canChangePrice;
        /// <summary>
        /// Threshold table read through DiscountItemCollection.Off; Copy rebuilds it item by item,
        /// so changing the copy's table leaves the original's alone.
        /// </summary>
        DiscountItemCollection discounts = new DiscountItemCollection();
        DiscountParameters discount;
        /// <summary>
        /// Readonly and exposed by getter-only properties: the list instance is fixed for the life
        /// of the record, and callers change its contents, not the reference.
        /// </summary>
        readonly List<DiscountParameters> loyaltyDiscounts;
        readonly List<DiscountParameters> loyaltyCardsDiscounts;
        string barcode;
        bool itemAntiTheftTagSCO;
        bool item18Plus;
        bool itemWeightNoCheckSCO;
        bool isMeasurable;
        string loyaltyCardsDiscount;
        int fkSt22;
        bool protectedPrice;
        decimal taxPercentage;

        public bool DaLiKomadni { get; set; }

        public int AcModel
        {
            get
            {
                return acModel;
            }
            set
            {
                acModel = value;
            }
        }

        public decimal Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }
        public decimal CountKpos2
        {
            get
            {
                return countKpos2;
            }
            set
            {
                countKpos2 = value;
            }
        }

        public bool CountKpos2Locked
        {
            get
            {
                return countKpos2Locked;
            }
            set
            {
                countKpos2Locked = value;
            }
        }

        public Receipt.Cover Cover
        {
            get
            {
                return cover;
            }
            set
            {
                cover = value;
            }
        }

        public Receipt.Cover CoverSecondary { get; set; }

        public DiscountItemCollection Discounts
        {
            get
            {
                return discounts;
            }
            set
            {
                discounts = value;
            }
        }

        public int Ean
        {
            get
            {
                return ean;
            }
            set
            {
                ean = value;
            }
        }

        public TradeItem Fiscal
        {
            get
            {
                return fiscal;
            }
            set
            {
                fiscal = value;
            }
        }

        public long Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }
        public bool CheckoutScaleCheck
        {
            get
            {
                return checkoutScaleCheck;
            }
            set
            {
                checkoutScaleCheck = value;
            }
        }
        public decimal CheckoutScaleTolerance
        {
            get
            {
                return checkoutScaleTolerance;
            }
            set
            {
                checkoutScaleTolerance = value;
            }
        }
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public decimal Off
        {
            get
            {
                return off;
            }
            set
            {
                off = value;
            }
        }
        public int DiscountBlockType
        {
            get
            {
                return discountBlockType;
            }
            set
            {
                discountBlockType = value;
            }
        }

        public long NoDiscountBaseFlag
        {
            get
            {
                return noDiscountBaseFlag;
            }
            set
            {
                noDiscountBaseFlag = value;
            }
        }

        public decimal OffCount
        {
            get
            {
                return offCount;
            }
            set
            {
                offCount = value;
            }
        }

        public decimal OffKpos
        {
            get
            {
                return offKpos;
            }
            set
            {
                offKpos = value;
            }
        }

        public decimal OffUser
        {
            get
            {
                return offUser;
            }
            set
            {
                offUser = value;
            }
        }

        public int OriginOff
        {
            get
            {
                return originOff;
            }
            set
            {
                originOff = value;
            }
        }

        public int DiscountId
        {
            get
            {
                return discountId;
            }
            set
            {
                discountId = value;
            }
        }

        public decimal Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        /// <summary>
        /// Returns a new record over the same fiscal printer. Value fields are copied one by one.
        /// The DiscountParameters in Discount and in both loyalty lists are duplicated with their
        /// own Copy method, and discount items are rebuilt from Count and Off. Fiscal, Cover and
        /// CoverSecondary are assigned as they are, with no Copy call.
        /// </summary>
        public ReceiptRecord Copy()
        {
            ReceiptRecord copy = new ReceiptRecord(fiscalPrinter);
            copy.Ptr = Ptr;
            copy.Price = Price;
            copy.Ean = Ean;
            copy.Count = Count;
            copy.Fiscal = Fiscal;
            copy.AcModel = AcModel;
            copy.DiscountId = DiscountId;
            copy.DiscountPercent = DiscountPercent;
            copy.OriginOff = OriginOff;
            copy.OffUser = OffUser;
            copy.OffKpos = OffKpos;
            copy.OffCount = OffCount;
            copy.NoDiscountBaseFlag = NoDiscountBaseFlag;
            copy.DiscountBlockType = DiscountBlockType;
            copy.Off = Off;
            copy.Id = Id;
            copy.CheckoutScaleTolerance = CheckoutScaleTolerance;
            copy.CheckoutScaleCheck = CheckoutScaleCheck;
            copy.Flags = Flags;
            copy.Count = Count;
            copy.Ean = Ean;
            copy.OriginalPrice = OriginalPrice;
            copy.Cover = Cover;
            copy.CoverSecondary = CoverSecondary;
            copy.Tariff = Tariff;
            copy.CanChangePrice = CanChangePrice;
            copy.CountKpos2 = CountKpos2;


            // Adds to the list the new record's constructor created, so source and copy do not
            // share a loyalty list.
            foreach (DiscountParameters dp in LoyaltyDiscounts)
            {
                DiscountParameters dpi = dp.Copy();
                copy.LoyaltyDiscounts.Add(dpi);
            }

            foreach (DiscountParameters dp in LoyaltyCardsDiscounts)
            {
                DiscountParameters dpi = dp.Copy();
                copy.LoyaltyCardsDiscounts.Add(dpi);
            }

            // Discount.Copy() is called unconditionally, so Copy throws if Discount has been set
            // to null.
            copy.Discount = Discount.Copy();
            copy.discounts = new DiscountItemCollection();
            foreach (DiscountItem item in discounts)
                copy.discounts.Add(new DiscountItem(item.Count, item.Off));

            // Strings are assigned as references, which is harmless because a string cannot change
            // in place.
            copy.Barcode = Barcode;
            copy.ItemAntiTheftTagSCO = ItemAntiTheftTagSCO;
            copy.Item18Plus = Item18Plus;
            copy.ItemWeightNoCheckSCO = ItemWeightNoCheckSCO;
            copy.IsMeasurable = IsMeasurable;

            copy.LoyaltyCardsDiscount = LoyaltyCardsDiscount;
            copy.Fk_St_22 = Fk_St_22;
            copy.ProtectedPrice = ProtectedPrice;
            copy.TaxPercentage = TaxPercentage;

            return copy;
        }


        /// <summary>
        /// Builds a SaleItem from the current price, count and off and lets the fiscal printer
        /// compute the unit price. Unlike GetAmountFromDiscount it passes off directly instead of
        /// GetDiscountPercent, so off 0 is sent even when DiscountPercent holds a value.
        /// </summary>
        public decimal GetPriceFromDiscount()
        {
            var saleItem = new SaleItem(price, count, off, Fiscal.Price, Fiscal.UsePriceAlways);
            return fiscalPrinter.CalculateItemPrice(saleItem);
        }


        /// <summary>
        /// The count parameter hides the count field, so the amount is for the quantity given, not
        /// the record's Count. It prices from originalPrice with the rate chosen by
        /// GetDiscountPercent, and the fiscal printer computes the result.
        /// </summary>
        public decimal GetAmountFromDiscount(decimal count)
        {
            var saleItem = new SaleItem(originalPrice, count, GetDiscountPercent(), Fiscal.Price, Fiscal.UsePriceAlways);
            return fiscalPrinter.CalculateItemAmount(saleItem);
        }


        /// <summary>
        /// A positive off wins over discountPercent. Example: off 5 with discountPercent 10 gives
        /// 5; off 0 or below gives 10.
        /// </summary>
        public decimal GetDiscountPercent()
        {
            if (off > 0)
                return off;
            else
                return discountPercent;
        }


        public decimal OriginalPrice
        {
            get
            {
                return originalPrice;
            }
            set
            {
                originalPrice = value;
            }
        }

        public decimal DiscountPercent
        {
            get
            {
                return discountPercent;
            }
            set
            {
                discountPercent = value;
            }
        }

        public int Ptr
        {
            get
            {
                return ptr;
            }
            set
            {
                ptr = value;
            }
        }

        public int Tariff
        {
            get
            {
                return tariff;
            }
            set
            {
                tariff = value;
            }
        }

        public bool CanChangePrice
        {
            get
            {
                return canChangePrice;
            }
            set
            {
                canChangePrice = value;
            }
        }

        public DiscountParameters Discount
        {
            get
            {
                return discount;
            }
            set
            {
                discount = value;
            }
        }

        /// <summary>
        /// No setter: Copy fills the new record's list through Add instead of replacing it.
        /// </summary>
        public List<DiscountParameters> LoyaltyDiscounts
        {
            get
            {
                return loyaltyDiscounts;
            }
        }

        public List<DiscountParameters> LoyaltyCardsDiscounts
        {
            get
            {
                return loyaltyCardsDiscounts;
            }
        }

        public string Barcode
        {
            get
            {
                return barcode;
            }
            set
            {
                barcode = value;
            }
        }

        public bool ItemAntiTheftTagSCO
        {
            get
            {
                return itemAntiTheftTagSCO;
            }
            set
            {
                itemAntiTheftTagSCO = value;
            }
        }

        public bool Item18Plus
        {
            get
            {
                return item18Plus;
            }
            set
            {
                item18Plus = value;
            }
        }

        public bool ItemWeightNoCheckSCO
        {
            get
            {
                return itemWeightNoCheckSCO;
            }
            set
            {
                itemWeightNoCheckSCO = value;
            }
        }

        public bool IsMeasurable
        {
            get
            {
                return isMeasurable;
            }
            set
            {
                isMeasurable = value;
            }
        }

        public string LoyaltyCardsDiscount
        {
            get
            {
                return loyaltyCardsDiscount;
            }
            set
            {
                loyaltyCardsDiscount = value;
            }
        }

        public int Fk_St_22
        {
            get
            {
                return fkSt22;
            }
            set
            {
                fkSt22 = value;
            }
        }

        public bool ProtectedPrice
        {
            get
            {
                return protectedPrice;
            }
            set
            {
                protectedPrice = value;
            }
        }

        public decimal TaxPercentage
        {
            get
            {
                return taxPercentage;
            }
            set
            {
                taxPercentage = value;
            }
        }

        /// <summary>
        /// One tier of a quantity discount: from Count units upwards, Off applies.
        /// </summary>
        public class DiscountItem
        {
            public decimal Count;
            public decimal Off;

            public DiscountItem(decimal count, decimal off)
            {
                Count = count;
                Off = off;
            }
        }

        /// <summary>
        /// Typed wrapper over CollectionBase holding DiscountItem tiers in the order they were
        /// added.
        /// </summary>
        public class DiscountItemCollection : System.Collections.CollectionBase
        {
            /// <summary>
            /// Adds new item to the collection (of type DiscountItem)
            /// </summary>
            /// <param name="item">DiscountItem to be added</param>
            public void Add(DiscountItem item)
            {
                // A null item is dropped, so Add never puts a null entry in the list, and the cast
                // in Off never meets one from here.
                if (item != null)
                    List.Add(item);
            }

            /// <summary>
            /// Returns the discount value for requested count
            /// </summary>
            /// <param name="count">Quantity</param>
            public decimal Off(decimal count)
            {
                // Scans from the last added item backwards and returns Off of the first whose
                // Count is at or below count. With tiers added in ascending Count this is the
                // highest tier reached. Example: tiers (1, 5), (10, 8), (50, 12) with count 20
                // skip 50 and return 8; count 0.5 matches none and gives 0.
                if (List.Count > 0)
                {
                    decimal off = 0;
                    for (int i = List.Count; i > 0; i--)
                    {
                        DiscountItem item = (DiscountItem)List[i - 1];
                        if (count >= item.Count)
                        {
                            off = item.Off;
                            break;
                        }
                    }

                    return off;
                }
                // An empty collection gives no discount.
                return 0;
            }

            /// <summary>
            /// Gets item at index
            /// </summary>
            public DiscountItem this[int index]
            {
                get
                {
                    // An index outside 0 to Count - 1 returns null rather than throwing.
                    if (index > -1 && index < List.Count)
                        return (DiscountItem)List[index];
                    else
                        return null;
                }
            }
        }
    }
}
