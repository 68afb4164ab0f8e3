/*
 * Serializable data contracts describing a loyalty card: its identity and status, the customer,
 * vouchers and voucher counts, point counts, a coupon acquisition setting and discount data.
 * LoyaltyCardInfo inherits the error fields and IsOK from BaseInfo and holds the other types as
 * members. The enums are marked with EnumMember, so their member names are part of the contract.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LoyaltyCardHelperUtil
{
    [DataContract]
    public class LoyaltyCardInfo : BaseInfo
    {

        [DataMember]
        public int Fk_Kartica { get; set; }

        [DataMember]
        public string CardNumber { get; set; }

        [DataMember]
        public Customer Customer { get; set; }

        [DataMember]
        public IList<Voucher> Vouchers { get; set; }

        [DataMember]
        public VoucherStatistics VoucherStat { get; set; }

        [DataMember]
        public PointStatistics Points { get; set; }

        [DataMember]
        public CardStatusType CardStatus { get; set; }

        [DataMember]
        public Configuration Config { get; set; }

        [DataMember]
        public DiscountInfo Discount { get; set; }

        /// <summary>
        /// VoucherStat, Vouchers and Discount are created here so callers can read or add to them
        /// at once. Customer, Points and Config stay null until assigned, and CardStatus defaults
        /// to Inactive, the enum's zero value.
        /// </summary>
        public LoyaltyCardInfo()
            : base()
        {
            VoucherStat = new VoucherStatistics();
            Vouchers = new List<Voucher>();
            Discount = new DiscountInfo();
        }

    }

    [DataContract]
    public enum CardStatusType
    {
        [EnumMember]
        Inactive,
        [EnumMember]
        Active,
        [EnumMember]
        Blocked
    }

    [DataContract]
    public class Customer
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }
    }

    [DataContract]
    public enum CouponAcquisitionMode
    {
        [EnumMember]
        Before,
        [EnumMember]
        After,
        [EnumMember]
        BeforeAndAfter
    }

    /// <summary>
    /// CouponAcquisition defaults to Before, the zero value of CouponAcquisitionMode.
    /// </summary>
    [DataContract]
    public class Configuration
    {
        [DataMember]
        public CouponAcquisitionMode CouponAcquisition { get; set; }
    }

    [DataContract]
    public class Voucher
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public VoucherStatusType VoucherStatus { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public System.DateTime ValidFrom { get; set; }

        [DataMember]
        public System.DateTime ValidThru { get; set; }

        [DataMember]
        public bool AllowRepeat { get; set; }

        [DataMember]
        public int LengthCouponControl { get; set; }

        [DataMember]
        public decimal MinValueOnReceipt { get; set; }
    }

    /// <summary>
    /// Values run from 0 in declaration order, so Inactive is 0 and Returned is 24. Reordering or
    /// inserting members changes the number behind each name for anything that casts this enum to
    /// or from int.
    /// </summary>
    [DataContract]
    public enum VoucherStatusType
    {
        [EnumMember]
        Inactive,
        [EnumMember]
        Active,
        [EnumMember]
        Used,
        [EnumMember]
        Cancelled,
        [EnumMember]
        Notexists,
        [EnumMember]
        Created,
        [EnumMember]
        Reserved,
        [EnumMember]
        Reserated,
        [EnumMember]
        Sold,
        [EnumMember]
        UsedOK,
        [EnumMember]
        Paid,
        [EnumMember]
        NOTPaid,
        [EnumMember]
        Disabled,
        [EnumMember]
        Deaktivirana,
        [EnumMember]
        Iskoristena,
        [EnumMember]
        NepoznatBarkod,
        [EnumMember]
        Aktivna,
        [EnumMember]
        NijeAktivirana,
        [EnumMember]
        NotIssued,
        [EnumMember]
        InvalidRandomPart,
        [EnumMember]
        UsedInUnclosedReceipt,
        [EnumMember]
        UsedInClosedReceipt,
        [EnumMember]
        Deleted,
        [EnumMember]
        Free,
        [EnumMember]
        Returned
    }

    /// <summary>
    /// Plain counters. No code here ties Total to the other three, so each one is set on its own.
    /// </summary>
    [DataContract]
    public class VoucherStatistics
    {
        [DataMember]
        public int Total { get; set; }

        [DataMember]
        public int Issued { get; set; }

        [DataMember]
        public int Used { get; set; }

        [DataMember]
        public int AvailableForIssue { get; set; }
    }

    /// <summary>
    /// Each count is set independently. Nothing here computes TotalPoints or
    /// PointsFromCurrentTransaction from the other fields.
    /// </summary>
    [DataContract]
    public class PointStatistics
    {
        [DataMember]
        public int PointsBeforeCurrentTransaction { get; set; }

        [DataMember]
        public int PointsFromCurrentTransaction { get; set; }

        [DataMember]
        public int PointsFromCurrentTransactionArticles { get; set; }

        [DataMember]
        public int PointsFromCurrentTransactionPayments { get; set; }

        [DataMember]
        public int UsedPoints { get; set; }

        [DataMember]
        public int TotalPoints { get; set; }
    }
}
