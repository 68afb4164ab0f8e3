/*
 * Holds returned items as Back records in a serializable collection, together with receipt-level
 * data for the return. Back.Total and the loyalty total compute their values on demand from the
 * stored fields. DeepClone copies any object graph through BinaryFormatter, which requires every
 * type in that graph to be serializable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections;

namespace Albeno.Pos {
    [Serializable()]
    class Back {
        public decimal Count;
        public int Ean;
        public int Fiscal;
        public bool Flags;
        public string ItemTagFiscal = string.Empty;
        public decimal Limit;
        public string Name;
        public decimal Off;
        public decimal Price;
        public decimal PriceOff;
        public int Ptr;
        public int Tariff;
        public decimal TaxRate;
        public int TariffFiscal;
        public string EanCode;
        public string IdItem = string.Empty;
        public string Jme;
        public DateTime ReceiptDate;
        public string LoyaltyCard;
        public int PointLoyalty;
        public string TransactionCodeSuperCard;
        public bool HasCover;
        public decimal RedeemPoints;
        public int IdClerk;
        public string NameClerk;
        public decimal RedeemBonusPoints;
        public bool Deactivated;
        public Albeno.Pos.ProfitApp.IDraftItemFlags DraftItemFlags;
        public DraftPropertyItem BackProperty = new DraftPropertyItem();

        public Back(int ptr, string name, decimal limit, decimal price, decimal priceoff, decimal off, int tariff, int ean, int fiscal, bool flags, decimal taxRate, int tariffFiscal, string eanCode, string jme, DateTime receiptDate, string loyaltyCard, int pointLoyalty, string transactionCodeSuperCard, bool hasCover, decimal redeemPoints, string itemTagFiscal, string idItem, int idClerk, string nameClerk, decimal redeemBonusPoints, bool deactivated, Albeno.Pos.ProfitApp.IDraftItemFlags draftItemFlags, DraftPropertyItem backProperty) {
            Ean = ean;
            Fiscal = fiscal;
            Flags = flags;
            Name = name;
            Limit = limit;
            Off = off;
            Price = price;
            PriceOff = priceoff;
            Ptr = ptr;
            Tariff = tariff;
            TaxRate = taxRate;
            TariffFiscal = tariffFiscal;
            EanCode = eanCode;
            Jme = jme;
            ReceiptDate = receiptDate;
            LoyaltyCard = loyaltyCard;
            PointLoyalty = pointLoyalty;
            TransactionCodeSuperCard = transactionCodeSuperCard;
            HasCover = hasCover;
            RedeemPoints = redeemPoints;
            ItemTagFiscal = itemTagFiscal;
            IdItem = idItem;
            IdClerk = idClerk;
            NameClerk = nameClerk;
            RedeemBonusPoints = redeemBonusPoints;
            Deactivated = deactivated;
            DraftItemFlags = draftItemFlags;
            BackProperty = backProperty;
        }

        /// <summary>
        /// Example with 2 decimals: PriceOff 4.125 and count 3 give 12.375, which rounds away from
        /// zero to 12.38. PriceOff is used here, not Price.
        /// </summary>
        public decimal Total(decimal count) {
            return decimal.Round(this.PriceOff * count, Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
        }
    }

    [Serializable()]
    class BackCollection : System.Collections.CollectionBase {
        /// <summary>
        /// The items typed, so a foreach over the collection reads them as Back.
        /// </summary>
        public new IEnumerator<Back> GetEnumerator() {
            // Casts every inner item to Back, so an item of another type stored through the IList
            // interface throws InvalidCastException while enumerating.
            foreach (Back item in InnerList)
                yield return item;
        }

        public long Ptr;
        public decimal Total;
        public int loyaltyPointTotal;
        public System.Guid GuidReceiptBacksNew { get; set; }
        public System.Guid GuidReceiptHeader { get; set; }
        public bool AgentForced { get; set; }
        public string IKOF { get; set; }
        public DateTime Datum_ZatvaranjaRacuna { get; set; }
        public int BacksNotAllowedOnReceipt { get; set; }
        public string JIKR { get; set; }
        public DateTime DatumVremeRef { get; set; }
        public string PIB { get; set; }
        public string BufferCodeStartLife { get; set; }
        public System.Guid GuidDocumentReference { get; set; }
        public int PaymentBacksSpecial { get; set; }
        public long ReceiptNumberDocumentRefund { get; set; } 
        public short PointOfSaleNumberDocumentRefund { get; set; } 
        public string PointOfSaleNameDocumentRefund { get; set; } 
        public System.Collections.Generic.IList<PaymentInfo> BacksDocumentPayments;
        public Albeno.Pos.ProfitApp.ProfitAppResponseOnBacks ProfitAppOnBacks;
        public PaymentsCashBack PaymentsCashBack;
        public Albeno.Pos.ProfitApp.IRequestIdGenerator RequestIdGenerator;
        public string AmbasadePodatak1 { get; set; }
        public string AmbasadePodatak2 { get; set; }
        public string AmbasadePodatak3 { get; set; }
        public string AmbasadePodatak4 { get; set; }
        public string NazivPartnerAmbasada { get; set; }
        /// <summary>
        /// Same value as backsId in Backs2PayConfiguration.
        /// </summary>
        public int IdPaymentBacks = 6;

        /// <summary>
        /// Null items are dropped without any error, so Count grows only for non-null additions.
        /// </summary>
        public void Add(Back item) {
            if (item != null) {
                List.Add(item);
            }
        }

        /// <summary>
        /// Copies the whole object graph by serializing it into memory and reading it back. The
        /// result shares no references with obj.
        /// </summary>
        public static T DeepClone<T>(T obj) {
            using (var ms = new MemoryStream()) {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Deserialize reads from the current position, so the stream must be rewound after
                // Serialize has left it at the end.
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Returns null for any index out of range instead of throwing, so callers must check the
        /// result for null.
        /// </summary>
        public Back this[int index] {
            get {
                if (index <= -1 || index >= this.List.Count) {
                    return null;
                }
                return (Back)this.List[index];
            }
        }

        /// <summary>
        /// Summed again from the items on every read. It neither reads nor updates the public
        /// loyaltyPointTotal field. Any exception during the loop returns 0 rather than a partial
        /// sum.
        /// </summary>
        public int LoyaltyPointTotal {
            get {
                int loyaltyPointTotal = 0;

                try {
                    foreach (Back back in this) {
                        loyaltyPointTotal += back.PointLoyalty;
                    }
                }
                catch {
                    return 0;
                }

                return loyaltyPointTotal;
            }
        }
    }
}
