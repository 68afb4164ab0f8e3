/*
 * Plain data types for the device layer: fixed nine-slot tariff tables, trade items for sale
 * lines, item-count statistics and users. TradeItem is the one with behavior. Its static method
 * builds an item's display text from a data row, and Copy clones an item. Every price given
 * through the full constructor or the Price setter logs a stack-traced warning when the price is
 * zero and ptr is positive.
 */
using System;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Both arrays start with nine entries; the setters replace the whole array, so afterwards the
    /// length is whatever the caller assigned.
    /// </summary>
    internal class Tariffs
    {
        public decimal[] Tariff { get { return tariff; } set { tariff = value; } }
        public bool[] Used { get { return used; } set { used = value; } }

        decimal[] tariff = new decimal[9];
        bool[] used = new bool[9];
    }

    internal class TradeItem
    {
        private String name;
        private decimal price;
        private decimal originalPrice;
        private decimal discountPercent;
        private bool usePriceAlways = false;
        private int ptr;
        private byte tariff;
        private bool displayQuantityAlways;

        private String nameItemScreenDisplay;
        private string itemTagFiscal = String.Empty;
        private string idItem = String.Empty;
        private String jedinicaMere = String.Empty;

        private String barKod = String.Empty;


        public TradeItem() { }

        /// <summary>
        /// Uses one string as both screen and fiscal name and passes ptr 0, so the zero price never
        /// raises the zero-price warning, which needs ptr above 0.
        /// </summary>
        public TradeItem(String name, String barKod)
            : this(0, name, 0, 0, 0, name, 0, String.Empty, String.Empty,String.Empty, barKod)
        { }

        public TradeItem(int ptr, String name, decimal price, decimal originalPrice, byte tariff, String nameFiscalPrinter, decimal fixedPriceDiscount, string itemTagFiscal, string idItem, String jedinicaMere, String barKod)
        {
            this.ptr = ptr;
            // The check runs after ptr is set, since it is gated on ptr, but before the other
            // fields, so a logged warning shows the item with a default name and prices.
            LogPriceIfZero(price);
            // The name parameter becomes the screen text, while nameFiscalPrinter becomes Name.
            this.name = nameFiscalPrinter;
            this.price = price;
            this.originalPrice = originalPrice;
            this.tariff = tariff;
            this.nameItemScreenDisplay = name;
            this.FixedPriceDiscount = fixedPriceDiscount;
            this.itemTagFiscal = itemTagFiscal;
            this.idItem = idItem;
            this.jedinicaMere = jedinicaMere;
            this.barKod = barKod;
        }

        /// <summary>
        /// Builds the item text for a data row. When ModelPrikazaStavkeNaFiscalu is "3" the layout
        /// is fixed width whatever ss4564 is; otherwise ss4564 picks which code column, if any,
        /// precedes nazivArt.
        /// </summary>
        public static String TradeItemNameFormat(System.Data.DataRow dr, int ss4564)
        {

            try
            {
                if (dr["ModelPrikazaStavkeNaFiscalu"].ToString() == "3")
                {
                    int linelenght = ReceiptObjectsFactory.GetTradeItemHelper.ItemNameLength;
                    String naziv = dr["nazivArt"].ToString();
                    String jme = dr["JME"].ToString();

                    // Pads or cuts nazivArt to ItemNameLength minus 4 and right-aligns JME in
                    // three characters, so with the space the result is exactly ItemNameLength
                    // long. Example with 20: "Milk" becomes 16 characters, "L" becomes "  L",
                    // total 20.
                    String nazivSpaceTrimmed = naziv.PadRight(linelenght - 4).Substring(0, linelenght - 4).ToString();
                    String jmeSpaceTrimmed = jme.PadLeft(3).Substring(0, 3).ToString();

                    return nazivSpaceTrimmed + " " + jmeSpaceTrimmed;
                }
                else
                    if (ss4564 == 1)
                {
                    // Values 1, 2 and 3 prefix the name with sifraArt, Stara_Sifra or Sifra_Alfa;
                    // 4, 5 and 6 put the same codes in square brackets.
                    return dr["sifraArt"] + " " + dr["nazivArt"];
                }
                else
                        if (ss4564 == 2)
                {
                    return dr["Stara_Sifra"] + " " + dr["nazivArt"];
                }
                else
                            if (ss4564 == 3)
                {
                    return dr["Sifra_Alfa"] + " " + dr["nazivArt"];
                }
                else
                                if (ss4564 == 4)
                {
                    return "[" + dr["sifraArt"] + "] " + dr["nazivArt"];
                }
                else
                                    if (ss4564 == 5)
                {
                    return "[" + dr["Stara_Sifra"] + "] " + dr["nazivArt"];
                }
                else
                                        if (ss4564 == 6)
                {
                    return "[" + dr["Sifra_Alfa"] + "] " + dr["nazivArt"];
                }
                else
                                            if (ss4564 == 7 || ss4564 == 8 || ss4564 == 9)
                {
                    // Values 7, 8 and 9 show Naziv_Skr, falling back to nazivArt when Naziv_Skr is
                    // empty.
                    return dr["Naziv_Skr"].ToString().Length == 0 ? dr["nazivArt"].ToString() : dr["Naziv_Skr"].ToString();
                }
                else
                {
                    // Any other ss4564, including 0, gives the bare name.
                    return dr["nazivArt"].ToString();
                }
            }
            catch
            {
                // Any exception, such as a missing column, falls back to nazivArt; if nazivArt
                // itself is missing, this line throws out of the method.
                return dr["nazivArt"].ToString();
            }
        }
        public String NameItemScreenDisplay { get { return nameItemScreenDisplay; } set { nameItemScreenDisplay = value; } }
        public String Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Every assignment through the setter repeats the zero-price check.
        /// </summary>
        public decimal Price { get { return price; } set { price = value; LogPriceIfZero(price); } }
        public decimal OriginalPrice { set { originalPrice = value; } get { return originalPrice; } }
        public decimal DiscountPercent { set { discountPercent = value; } get { return discountPercent; } }
        public bool UsePriceAlways { set { usePriceAlways = value; } get { return usePriceAlways; } }
        public int Ptr { set { ptr = value; } get { return ptr; } }
        public byte Tariff { set { tariff = value; } get { return tariff; } }
        public bool DisplayQuantityAlways { set { displayQuantityAlways = value; } get { return displayQuantityAlways; } }
        public LoyaltyWeb.IRedemptionValuesBeforeDiscount RedemptionValuesBeforeDiscount { get; set; }
        public decimal DiscountRedemptionRoundDifference { get; set; }
        public decimal DiscountBonusRedemptionRoundDifference { get; set; }
        public decimal FixedPriceDiscount { get; set; }
        public String ItemTagFiscal { get { return itemTagFiscal; } set { itemTagFiscal = value; } }
        public String IdItem { get { return idItem; } set { idItem = value; } }
        public String BarKod { get { return barKod; } set { barKod = value; } }
        public String Jme { get { return jedinicaMere; } set { jedinicaMere = value; } }


        /// <summary>
        /// Logs the item and the current stack trace between marker lines when an item with
        /// positive ptr gets price 0.
        /// </summary>
        void LogPriceIfZero(decimal price)
        {
            if (ptr > 0 && price == 0)
            {
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                Logger.Log.Warn("***** ZERO PRICE WARNING *****");
                Logger.Log.Warn(this);
                Logger.Log.Warn(st);
                Logger.Log.Warn("***** END OF ZERO PRICE WARNING *****");
            }
        }
        /// <summary>
        /// Goes through the full constructor, so copying a zero-priced item logs the warning again.
        /// discountPercent, usePriceAlways and DisplayQuantityAlways are set afterwards.
        /// RedemptionValuesBeforeDiscount and both round-difference values are not copied and stay
        /// null and 0.
        /// </summary>
        public TradeItem Copy()
        {
            return new TradeItem(ptr, nameItemScreenDisplay, price, originalPrice, tariff, name, FixedPriceDiscount, itemTagFiscal, idItem, jedinicaMere, barKod)
            {
                DisplayQuantityAlways = displayQuantityAlways,
                discountPercent = discountPercent,
                usePriceAlways = usePriceAlways
            };
        }
        public override string ToString()
        {
            return String.Format("TradeItem [Ptr = {0}, Name = {1}, Price = {2}, OriginalPrice = {3}, Tariff = {4}, DisplayQuantityAlways = {5}]",
                ptr, name, price, originalPrice, tariff, displayQuantityAlways);
        }
    }

    internal class TradeItemsStatistics
    {
        private int capacity;
        private int count;
        private int name;

        public int Capacity { get { return capacity; } set { capacity = value; } }
        public int Count { get { return count; } set { count = value; } }
        public int Name { get { return name; } set { name = value; } }
    }

    /// <summary>
    /// Only Name can change after construction; password and ptr are fixed.
    /// </summary>
    internal class User
    {
        private String name;
        private readonly String password;
        private readonly uint ptr;

        public User(uint ptr, String name, String password)
        {
            this.name = name;
            this.password = password;
            this.ptr = ptr;
        }

        public String Name { get { return name; } set { name = value; } }
        public String Password { get { return password; } }
        public uint Ptr { get { return ptr; } }
    }
}
