using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Linq;
using System.Transactions;
using Albeno.Pos.Devices;
using Albeno.IngenicoBull;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    /// <summary>
    /// One line of an open sale. It carries its quantity, its prices and its discount state, and
    /// keeps a log of copies taken at each discount change.
    /// </summary>
    internal class DraftItem
    {
        private decimal count;
        private readonly bool isCheckoutCount;
        private readonly decimal countNotAccepted;
        private DateTime date;
        private readonly DateTime dateUser;
        private decimal off;
        private readonly int ean;
        private readonly long flags;
        private int originOff;
        private int discountBlockType;
        private long noDiscountBaseFlag;
        private bool persistDiscount;
        private int discountId;
        private readonly decimal price;
        private decimal originalPrice;
        private decimal discountPercent;
        private readonly int ptr;
        private readonly TradeItem fiscal;
        private readonly int user;
        private int tariff;
        private string additionalData;
        private bool forcedDiscountApplied;
        private DiscountForcedReceiptParameters forcedReceiptParameters;
        private bool loyaltyCardNumberDiscountApplied;
        private bool protectedPrice;
        private IDraftItemFlags draftItemFlags = new DraftItemFrofitAppFlags();
        private DraftPropertyItemCollection draftItemProperty = new DraftPropertyItemCollection();
        private decimal taxPercentage;
        private IList<IDiscountValues> redemptionValues = new List<IDiscountValues>();
        private IList<DraftItem> draftItemDiscountLog = new List<DraftItem>();

        public DraftItem(int ptr, TradeItem fiscal, decimal count, decimal price, decimal off, int ean, int tariff, long flags, DateTime date, int user, DateTime dateUser)
        {
            this.count = count;
            this.date = date;
            this.dateUser = dateUser;
            this.off = off;
            this.ean = ean;
            this.flags = flags;
            this.fiscal = fiscal;
            this.price = price;
            this.ptr = ptr;
            this.tariff = tariff;
            this.user = user;
            // OriginalPrice starts as the trade item's original price, not as the price argument.
            this.originalPrice = fiscal.OriginalPrice;
        }

        public DraftItem(int ptr, TradeItem fiscal, decimal count, decimal price, decimal off, int ean, int tariff, long flags,
                                                                                                                DateTime date, int user, DateTime dateUser,
                                                                                                                DiscountParameters discount)
        : this(ptr, fiscal, count, price, off, ean, tariff, flags, date, user, dateUser)
        {
            originOff = discount.AcModel;
            discountId = discount.Id;

            // A positive discount model marks the discount to persist. Zero or negative leaves it
            // unset.
            if (originOff > 0)
                persistDiscount = true;
        }

        public DraftItem(int ptr, TradeItem fiscal, decimal count, decimal price, decimal off, int ean, int tariff, long flags,
                                                                                                                DateTime date, int user, DateTime dateUser,
                                                                                                                int originOff, int discountBlockType,
                                                                                                                long noDiscountBaseFlag)
        : this(ptr, fiscal, count, price, off, ean, tariff, flags, date, user, dateUser)
        {
            this.originOff = originOff;
            this.discountBlockType = discountBlockType;
            this.noDiscountBaseFlag = noDiscountBaseFlag;
        }

        /// <summary>
        /// The checkout count fields are readonly, so only this constructor can set them.
        /// </summary>
        public DraftItem(int ptr, TradeItem fiscal, decimal count, bool isCheckoutCount, decimal countNotAccepted, decimal price, decimal off, int ean, int tariff, long flags,
                                                                                                                DateTime date, int user, DateTime dateUser,
                                                                                                                int originOff, int discountBlockType,
                                                                                                                long noDiscountBaseFlag)
        : this(ptr, fiscal, count, price, off, ean, tariff, flags, date, user, dateUser, originOff, discountBlockType, noDiscountBaseFlag)
        {
            this.isCheckoutCount = isCheckoutCount;
            this.countNotAccepted = countNotAccepted;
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

        public bool IsCheckoutCount
        {
            get
            {
                return isCheckoutCount;
            }
        }

        public decimal CountNotAccepted
        {
            get
            {
                return countNotAccepted;
            }
        }
        public DateTime Date
        {
            get
            {
                return date;
            }
        }

        public void SetDateItem(DateTime dt)
        {
            date = dt;
        }

        public DateTime DateUser
        {
            get
            {
                return dateUser;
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

        public int Ean
        {
            get
            {
                return ean;
            }
        }

        public long Flags
        {
            get
            {
                return flags;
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

        public bool PersistDiscount
        {
            get
            {
                return persistDiscount;
            }
            set
            {
                persistDiscount = value;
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

        public IDraftItemFlags DraftItemFlags
        {
            get
            {
                return draftItemFlags;
            }
            set
            {
                draftItemFlags = value;
            }
        }

        public DraftPropertyItemCollection PropertyItemCollection
        {
            get
            {
                return draftItemProperty;
            }
            set
            {
                draftItemProperty = value;
            }
        }

        public int Ptr
        {
            get
            {
                return ptr;
            }
        }

        public TradeItem Fiscal
        {
            get
            {
                return fiscal;
            }
        }

        public int User
        {
            get
            {
                return user;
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

        public string AdditionalData
        {
            get
            {
                return additionalData;
            }
            set
            {
                additionalData = value;
            }
        }

        public bool FiscalPrinterRoundTotalOnPayment { get; set; }

        public bool IsGuidIdReference { get; set; }

        public Guid GuidIdReference { get; set; }

        public string BarcodeOriginal { get; set; }

        public decimal CenaPreTip4 { get; set; }

        public decimal ProcPopustaPreTip4 { get; set; }

        public long FkAkcijaModel11_PreTip4 { get; set; }

        public bool ForcedDiscountApplied
        {
            get { return forcedDiscountApplied; }
            set { forcedDiscountApplied = value; }
        }

        public bool LoyaltyCardNumberDiscountApplied
        {
            get { return loyaltyCardNumberDiscountApplied; }
            set { loyaltyCardNumberDiscountApplied = value; }
        }

        public DiscountForcedReceiptParameters ForcedReceiptParameters
        {
            get { return forcedReceiptParameters; }
            set { forcedReceiptParameters = value; }
        }

        public bool ProtectedPrice
        {
            get { return protectedPrice; }
            set { protectedPrice = value; }
        }

        public decimal TaxPercentage
        {
            get { return taxPercentage; }
            set { taxPercentage = value; }
        }

        public ReceiptItem OnReceiptItem { get; set; }

        public void RedemptionValuesAdd(IDiscountValues redemptionValue)
        {
            redemptionValues.Add(redemptionValue);
        }

        public IList<IDiscountValues> RedemptionValuesCollection
        {
            get { return redemptionValues; }
        }

        public IRedemptionValuesTester RedemptionValuesTester { get; set; }

        public decimal DiscountRedemptionRoundDifference { get; set; }

        public decimal DiscountBonusRedemptionRoundDifference { get; set; }

        public bool AllowDiscountOnExternalItem { get; set; }

        public IAdditionalDataOnReceiptItem AdditionalDataOnReceiptItem { get; set; }

        public IClerk Clerk { get; set; }

        public IList<DraftItem> DraftItemDiscountLog
        {
            get { return draftItemDiscountLog; }
        }

        public void AddDaftItemDiscountLog(DraftItem item, decimal originalPrice, string additionalData)
        {
            // The log stores a copy, so later changes to this item or to the source item do not
            // alter the entries already logged.
            DraftItem newItem = item.Copy();
            newItem.OriginalPrice = originalPrice;
            // The copy's Fiscal is its own Fiscal.Copy(), so setting its OriginalPrice does not
            // touch the source item.
            newItem.fiscal.OriginalPrice = originalPrice;

            // An empty or null additionalData keeps whatever AdditionalData was copied.
            if (!string.IsNullOrEmpty(additionalData))
                newItem.AdditionalData = additionalData;

            // Duplicate snapshots are not logged, so repeated calls with an unchanged state add
            // nothing.
            if (AllowInput(newItem))
                draftItemDiscountLog.Add(newItem);
        }

        /// <summary>
        /// Returns false when an existing log entry matches on all tracked fields. The check
        /// compares the logged OriginalPrice with the candidate's Fiscal.OriginalPrice.
        /// </summary>
        private bool AllowInput(DraftItem draftItem)
        {
            foreach (var itemDiscountLog in draftItemDiscountLog)
            {
                if (itemDiscountLog.Ptr == draftItem.Ptr
                    && itemDiscountLog.Count == draftItem.Count
                    && itemDiscountLog.OriginalPrice == draftItem.Fiscal.OriginalPrice
                    && itemDiscountLog.DiscountPercent == draftItem.DiscountPercent
                    && itemDiscountLog.Fiscal.Price == draftItem.Fiscal.Price
                    && itemDiscountLog.Tariff == draftItem.Tariff
                    && itemDiscountLog.DateUser == draftItem.DateUser
                    && itemDiscountLog.Date == draftItem.Date
                    && itemDiscountLog.OriginOff == draftItem.OriginOff
                    && itemDiscountLog.DiscountId == draftItem.DiscountId
                    && itemDiscountLog.AdditionalData == draftItem.AdditionalData)
                    return false;

                // Also rejects a candidate with discount model 11 whose price equals its original
                // price, when it matches an entry on every field except AdditionalData.
                if (itemDiscountLog.Ptr == draftItem.Ptr
                   && itemDiscountLog.Count == draftItem.Count
                   && itemDiscountLog.OriginalPrice == draftItem.Fiscal.OriginalPrice
                   && itemDiscountLog.DiscountPercent == draftItem.DiscountPercent
                   && itemDiscountLog.Fiscal.Price == draftItem.Fiscal.Price
                   && itemDiscountLog.Tariff == draftItem.Tariff
                   && itemDiscountLog.DateUser == draftItem.DateUser
                   && itemDiscountLog.Date == draftItem.Date
                   && itemDiscountLog.OriginOff == draftItem.OriginOff
                   && itemDiscountLog.DiscountId == draftItem.DiscountId
                   && draftItem.Fiscal.Price == draftItem.Fiscal.OriginalPrice
                   && draftItem.OriginOff == 11)
                    return false;
            }

            return true;
        }

        public DraftItem Copy()
        {
            // The copy takes every field below, but not the flags, properties, redemption values,
            // the discount log, tax percentage, protected price or the auto-properties.
            return new DraftItem(Ptr, Fiscal.Copy(), Count, IsCheckoutCount, CountNotAccepted, Price, Off, Ean, Tariff, Flags, Date, User, DateUser, OriginOff, DiscountBlockType, NoDiscountBaseFlag)
            {
                DiscountId = DiscountId,
                DiscountPercent = DiscountPercent,
                OriginalPrice = OriginalPrice,
                PersistDiscount = PersistDiscount,
                AdditionalData = AdditionalData,
                ForcedDiscountApplied = ForcedDiscountApplied,
                ForcedReceiptParameters = ForcedReceiptParameters
            };
        }

        public override string ToString()
        {
            return string.Format("DraftItem [Count = {0}, IsCheckoutCount = {1}, CountNotAccepted = {2}, Date = {3}, DateUser = {4}, Off = {5}, Ean = {6}, Flags = {7}, OriginOff = {8}, DiscountBlockType = {9}, PersistDiscount = {10}, DiscountId = {11}, Price = {12}, OriginalPrice = {13}, DiscountPercent = {14}, Ptr = {15}, Fiscal = {16}, User = {17}, Tariff = {18}, AdditionalData = {19}, Count = {20}, IsCheckoutCount = {21}, CountNotAccepted = {22}, Date = {23}, DateUser = {24}, Off = {25}, Ean = {26}, Flags = {27}, OriginOff = {28}, DiscountBlockType = {29}, PersistDiscount = {30}, DiscountId = {31}, Price = {32}, OriginalPrice = {33}, DiscountPercent = {34}, Ptr = {35}, Fiscal = {36}, User = {37}, Tariff = {38}, AdditionalData = {39}, NoDiscountBaseFlag = {40}]",
                count, isCheckoutCount, countNotAccepted, date, dateUser, off, ean, flags, originOff, discountBlockType, persistDiscount, discountId, price, originalPrice, discountPercent, ptr, fiscal, user, tariff, additionalData, Count, IsCheckoutCount, CountNotAccepted, Date, DateUser, Off, Ean, Flags, OriginOff, DiscountBlockType, PersistDiscount, DiscountId, Price, OriginalPrice, DiscountPercent, Ptr, this.Fiscal, User, Tariff, AdditionalData, NoDiscountBaseFlag);
        }
    }

    internal class DraftItemDiscount
    {
        private long draftID;
        private IList<DraftItemDiscounts> draftItemDiscounts;

        internal DraftItemDiscount(long draftID)
        {
            this.draftID = draftID;
            draftItemDiscounts = new List<DraftItemDiscounts>();
        }

        /// <summary>
        /// Adds the discount only when no stored entry matches on all fields. Returns true if it
        /// was added and false for a duplicate.
        /// </summary>
        internal bool AllowInput(DraftItemDiscounts diDiscount)
        {
            bool dataExists = true;

            foreach (var itemDiscount in draftItemDiscounts)
            {
                if (itemDiscount.ItemID == diDiscount.ItemID
                    && itemDiscount.Count == diDiscount.Count
                    && itemDiscount.OriginalPrice == diDiscount.OriginalPrice
                    && itemDiscount.DiscountPercent == diDiscount.DiscountPercent
                    && itemDiscount.Price == diDiscount.Price
                    && itemDiscount.Tariff == diDiscount.Tariff
                    && itemDiscount.DateTimeInput == diDiscount.DateTimeInput
                    && itemDiscount.ACModel == diDiscount.ACModel
                    && itemDiscount.DiscountID == diDiscount.DiscountID
                    && itemDiscount.AdditionalData == diDiscount.AdditionalData
                    )
                {
                    dataExists = false;
                    break;
                }
            }

            if (dataExists)
            {
                draftItemDiscounts.Add(diDiscount);
            }

            return dataExists;
        }

        internal long DraftID
        {
            get { return draftID; }
        }

        internal IList<DraftItemDiscounts> DraftItemDiscounts
        {
            get { return draftItemDiscounts; }
        }
    }

    internal class DraftItemDiscounts
    {
        internal int ItemID
        {
            get;
            set;
        }

        internal decimal Count
        {
            get;
            set;
        }

        internal decimal OriginalPrice
        {
            get;
            set;
        }

        internal decimal DiscountPercent
        {
            get;
            set;
        }

        internal decimal Price
        {
            get;
            set;
        }

        internal int Tariff
        {
            get;
            set;
        }

        internal DateTime DateTimeInput
        {
            get;
            set;
        }

        internal int ACModel
        {
            get;
            set;
        }

        internal int DiscountID
        {
            get;
            set;
        }

        internal string AdditionalData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adds the extra receipt-line parameters for cashback: the group, the no-cashback bit, and the
    /// static item link.
    /// </summary>
    internal class RacunStavkaDodatnoProfitApp : IRacunStavkaDodatnoSetParameters
    {
        private readonly SqlCommand command;
        private readonly DraftItem draftItem;
        private readonly Guid guidHeaderReceipt;

        internal RacunStavkaDodatnoProfitApp(SqlCommand command, DraftItem draftItem, Guid receiptId)
        {
            this.command = command;
            this.draftItem = draftItem;
            guidHeaderReceipt = receiptId;
        }

        public void SetParameters()
        {
            // The static item is the ProfitApp URL only when the flags are the ProfitApp kind. Any
            // other kind of flags sends 0.
            SetParameters(draftItem.DraftItemFlags.CashBackGroup,draftItem.DraftItemFlags.NoCashBack,
                          draftItem.DraftItemFlags is DraftItemFrofitAppFlags ? (int)StaticItemType.ProfitAppUrl : 0);
        }

        private void SetParameters(string flagString, bool flagBit, int fkStaticnaStavka)
        {
            command.Parameters.Add("@FlagString", System.Data.SqlDbType.NVarChar, 30).Value = flagString;
            command.Parameters.Add("@FlagBit", System.Data.SqlDbType.Bit).Value = flagBit;
            command.Parameters.Add("@Fk_StaticnaStavka", SqlDbType.Int).Value = fkStaticnaStavka;
            command.Parameters.Add("@GUID_Racun", System.Data.SqlDbType.UniqueIdentifier).Value = guidHeaderReceipt;

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoProfitApp (sp_posInsertDnevniRacunStavka) @FlagString {0}, @FlagBit = {1}, @Fk_StaticnaStavka = {2}, @GUID_Racun = {3}",
                                        flagString, flagBit, (int)fkStaticnaStavka, guidHeaderReceipt);
            }
        }
    }

    internal class RacunStavkaDodatnoStartLife : IRacunStavkaDodatnoSetParameters
    {
        private readonly SqlCommand command;
        private readonly Guid guidHeaderReceipt;

        internal RacunStavkaDodatnoStartLife(SqlCommand command, Guid receiptId)
        {
            this.command = command;
            guidHeaderReceipt = receiptId;
        }

        public void SetParameters()
        {
            command.Parameters.Add("@Fk_StaticnaStavka", SqlDbType.Int).Value = (int)StaticItemType.StartLifeUrl;
            command.Parameters.Add("@GUID_Racun", System.Data.SqlDbType.UniqueIdentifier).Value = guidHeaderReceipt;

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoStartLife (sp_posInsertDnevniRacunStavka) @Fk_StaticnaStavka (StaticItemType) = {0}, @GUID_Racun = {1}",
                                        StaticItemType.StartLifeUrl, guidHeaderReceipt);
            }
        }
    }

    internal class RacunStavkaDodatnoNull : IRacunStavkaDodatnoSetParameters
    {
        /// <summary>
        /// Adds no parameters. It is used when a line belongs to neither the ProfitApp programme
        /// nor the StartLife programme.
        /// </summary>
        public void SetParameters() { } //null object pattern
    }

    internal class RacunStavkaDodatnoBacksProfitApp : IRacunStavkaDodatnoSetParameters
    {
        private readonly SqlCommand command;
        private readonly Back item;
        private readonly Guid guidHeaderReceipt;

        internal RacunStavkaDodatnoBacksProfitApp(SqlCommand command, Back item, Guid receiptId)
        {
            this.command = command;
            this.item = item;
            guidHeaderReceipt = receiptId;
        }

        public void SetParameters()
        {
            SetParameters(item.DraftItemFlags.CashBackGroup, item.DraftItemFlags.NoCashBack,
                          item.DraftItemFlags is DraftItemFrofitAppFlags ? (int)StaticItemType.ProfitAppUrl : 0);
        }

        private void SetParameters(string flagString, bool flagBit, int fkStaticnaStavka)
        {
            // The parameter values are read again from the item. The arguments are used only in
            // the log message.
            command.Parameters.Add("@FlagString", System.Data.SqlDbType.NVarChar, 30).Value = item.DraftItemFlags.CashBackGroup;
            command.Parameters.Add("@FlagBit", System.Data.SqlDbType.Bit).Value = item.DraftItemFlags.NoCashBack;
            command.Parameters.Add("@Fk_StaticnaStavka", SqlDbType.Int).Value = item.DraftItemFlags is DraftItemFrofitAppFlags ? (int)StaticItemType.ProfitAppUrl : 0;
            command.Parameters.Add("@GUID_Racun", System.Data.SqlDbType.UniqueIdentifier).Value = guidHeaderReceipt;

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoBacksProfitApp (sp_posInsertDnevniRacunStavka) @FlagString {0}, @FlagBit = {1}, @Fk_StaticnaStavka = {2}, @GUID_Racun = {3}",
                                        flagString, flagBit, fkStaticnaStavka, guidHeaderReceipt);
            }
        }
    }
    internal class RacunStavkaDodatnoDraftItem
    {
        private readonly SqlCommand command;
        private readonly DraftItem draftItem;
        private readonly bool profitApp;

        internal RacunStavkaDodatnoDraftItem(SqlCommand command, DraftItem draftItem, bool profitApp)
        {
            this.command = command;
            this.draftItem = draftItem;
            this.profitApp = profitApp;
        }

        /// <summary>
        /// ProfitApp takes precedence. The StartLife parameters are added only when the profitApp
        /// flag is off and the StartLife property is present and true.
        /// </summary>
        internal void SetParameters(Guid receiptId)
        {
            if (profitApp)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoDraftItem for profitApp: item = {0}", draftItem.Fiscal.Name);
                }

                new RacunStavkaDodatnoProfitApp(command, draftItem, receiptId).SetParameters();
            }
            else
            {
                // The key is checked before GetBoolean, so an item that lacks the property falls
                // through to the null handler.
                if (draftItem.PropertyItemCollection.ContainsKey(DraftPropertyType.StartLifeDiscountItem)
                    && draftItem.PropertyItemCollection.GetBoolean(DraftPropertyType.StartLifeDiscountItem))
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoDraftItem for StartLifeDiscountItem: item = {0}", draftItem.Fiscal.Name);
                    }

                    new RacunStavkaDodatnoStartLife(command, receiptId).SetParameters();
                }
                else
                {
                    new RacunStavkaDodatnoNull().SetParameters();
                }
            }
        }
    }

    internal class RacunStavkaDodatnoBacksItem
    {
        private readonly SqlCommand command;
        private readonly Back item;
        private readonly bool profitApp;

        internal RacunStavkaDodatnoBacksItem(SqlCommand command, Back item, bool profitApp)
        {
            this.command = command;
            this.item = item;
            this.profitApp = profitApp;
        }

        /// <summary>
        /// This follows the same choice as for draft items, but it reads the StartLife state from
        /// the item's single BackProperty.
        /// </summary>
        internal void SetParameters(Guid receiptId)
        {
            if (profitApp)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoBacksItem for profitApp: item = {0}", item.Name);
                }

                new RacunStavkaDodatnoBacksProfitApp(command, item, receiptId).SetParameters();
            }
            else
            {
                if (item.BackProperty.ItemType == DraftPropertyType.StartLifeDiscountItem && item.BackProperty.ValueBool)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Adding parameters via RacunStavkaDodatnoBacksItem for StartLifeDiscountItem: item = {0}", item.Name);
                    }

                    new RacunStavkaDodatnoStartLife(command, receiptId).SetParameters();
                }
                else
                {
                    new RacunStavkaDodatnoNull().SetParameters();
                }
            }
        }
    }

    internal class DraftItemCollection : CollectionBase
    {
        /// <summary>
        /// The items typed, so a foreach over the collection reads them as DraftItem.
        /// </summary>
        public new IEnumerator<DraftItem> GetEnumerator()
        {
            foreach (DraftItem item in InnerList)
                yield return item;
        }

        private decimal total;

        public decimal Total
        {
            get
            {
                // The total is rounded to 2 places with halves away from zero. TotalNoRound gives
                // the stored value exactly, so 10.125 reads as 10.13 here and as 10.125 there.
                return decimal.Round(total, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                total = value;
            }
        }

        public decimal TotalNoRound
        {
            get { return total; }
            set
            {
                total = value;
            }
        }
        public void Add(DraftItem draftItem)
        {
            if (draftItem != null)
                List.Add(draftItem);
        }

        public void Remove(DraftItem item)
        {
            List.Remove(item);
        }

        /// <summary>
        /// Sets the tariff on every item whose Fiscal.Ptr matches plu. Items matched by
        /// DraftItem.Ptr are not affected.
        /// </summary>
        public void Tariff(int plu, int tariff)
        {
            foreach (DraftItem ditem in List)
            {
                if (ditem.Fiscal.Ptr == plu)
                {
                    ditem.Tariff = tariff;
                }
            }
        }

        public DraftItem this[int index]
        {
            get
            {
                // An index out of range returns null instead of throwing.
                if (index > -1 && index < List.Count)
                {
                    return (DraftItem) List[index];
                }
                return null;
            }
        }
    }

    internal class ErrorsValidation : Errors
    {
        private bool isValid;

        public ErrorsValidation(string message, bool valid) : base(message)
        {
            isValid = valid;
        }

        public ErrorsValidation(int ptr, bool valid) : base(ptr)
        {
            isValid = valid;
        }

        public bool IsValid
        {
            get{return isValid;}
            set{isValid = value;}
        }
    }

    /// <summary>
    /// Holds the fiscal entries and the sessions for a closing.
    /// </summary>
    public class Finish
    {
        public class SessionCollection : CollectionBase
        {
            public void Add(Session item)
            {
                // Null sessions are skipped.
                if (item != null)
                    List.Add(item);
            }

            public Session this[int index]
            {
                get
                {
                    if (index > -1 && index < List.Count)
                    {
                        return (Session)List[index];
                    }
                    return null;
                }
            }
        }

        public class Session
        {
            public DateTime Opened;
            public long Ptr;
            public String User;

            public Session(long ptr, String user, DateTime opened)
            {
                Opened = opened;
                Ptr = ptr;
                User = user;
            }
        }
        public ArrayList Fiscals = new ArrayList();
        public SessionCollection Sessions = new SessionCollection();
    }
}
