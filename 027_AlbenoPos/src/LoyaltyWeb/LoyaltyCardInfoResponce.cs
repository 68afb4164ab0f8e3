/*
 * Data classes for a loyalty card lookup response: customer, point and voucher statistics, voucher
 * entries, configuration, turnover discount and virtual receipt settings, all gathered in
 * LoyaltyCardInfoResponse. The constructors set defaults so a new response can be read without
 * null checks on its nested objects. The service result fields stay unset until filled. Other code
 * fills these objects through setters; only GenerateVirtualReceiptHelper is fixed once built.
 */
using System.Net;
using System;
using System.Collections.Generic;
using Albeno.Pos.Hosts;


namespace Albeno.Pos.LoyaltyWeb
{
    public class LoyaltyCardInfoResponceConfiguration : ILoyaltyCardInfoResponceConfiguration
    {
        /// <summary>
        /// Coupon acquisition is None unless a caller sets another mode.
        /// </summary>
        public LoyaltyCardInfoResponceConfiguration()
        {
            CouponAcquisitionMode = CouponAcquisitionModeType.None;
        }

        public CouponAcquisitionModeType CouponAcquisitionMode { get; set; }
    }

    public class LoyaltyCardInfoResponceCustomer : ILoyaltyCardInfoResponceCustomer
    {
        /// <summary>
        /// Uses empty strings rather than null, so the name and phone can be shown or concatenated
        /// directly.
        /// </summary>
        public LoyaltyCardInfoResponceCustomer()
        {
            Name = string.Empty;
            PhoneNumber = string.Empty;
        }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class LoyaltyCardInfoResponcePointStatistics : ILoyaltyCardInfoResponcePointStatistics
    {
        /// <summary>
        /// All counters start at zero. Nothing here ties TotalPoints to the other counts, so each
        /// must be set on its own.
        /// </summary>
        public LoyaltyCardInfoResponcePointStatistics()
        {
            PointsBeforeCurrentTransaction = 0;
            PointsFromCurrentTransaction = 0;
            TotalPoints = 0;
            UsedPoints = 0;
            PointsFromCurrentTransactionPayments = 0;
            PointsFromCurrentTransactionArticles = 0;
        }
        public int PointsBeforeCurrentTransaction { get; set; }
        public int PointsFromCurrentTransaction { get; set; }
        public int TotalPoints { get; set; }
        public int UsedPoints { get; set; }
        public int PointsFromCurrentTransactionPayments { get; set; }
        public int PointsFromCurrentTransactionArticles { get; set; }
    }

    public class LoyaltyCardInfoResponceVoucherStatistics : ILoyaltyCardInfoResponceVoucherStatistics
    {
        public LoyaltyCardInfoResponceVoucherStatistics()
        {
            AvailableForIssue = 0;
            Issued = 0;
            Total = 0;
            Used = 0;
        }
        public int AvailableForIssue { get; set; }
        public int Issued { get; set; }
        public int Total { get; set; }
        public int Used { get; set; }
    }

    public class LoyaltyCardInfoResponceVoucher : ILoyaltyCardInfoResponceVoucher
    {
        /// <summary>
        /// With these defaults an unset voucher has no time limit (MinValue to MaxValue), no
        /// receipt minimum, no repeat, and status None.
        /// </summary>
        public LoyaltyCardInfoResponceVoucher()
        {
            AllowRepeat = false;
            Amount = 0.0M;
            ID = string.Empty;
            LengthCouponControl = 0;
            MinValueOnReceipt = 0.0M;
            ValidFrom = DateTime.MinValue;
            ValidThru = DateTime.MaxValue;
            VoucherStatus = LoyaltyCardInfoVoucherStatusType.None;
        }
        public bool AllowRepeat { get; set; }
        public decimal Amount { get; set; }
        public string ID { get; set; }
        public int LengthCouponControl { get; set; }
        public decimal MinValueOnReceipt { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidThru { get; set; }
        public LoyaltyCardInfoVoucherStatusType VoucherStatus { get; set; }
    }

    /// <summary>
    /// Setters are internal, so only this assembly can fill the values. The response creates an
    /// empty instance, so every value reads 0 until set.
    /// </summary>
    public class LoyaltyCardTurnoverDiscount
    {
        internal decimal Off { get; set; }
        internal decimal Turnover { get; set; }
        internal short DiscountType { get; set; }
        internal decimal TotalBefore { get; set; }
        internal decimal TotalAfter { get; set; }
    }

    public class LoyaltyCardInfoResponse : ILoyaltyCardInfoResponse
    {
        /// <summary>
        /// Nested objects and lists are created here, so their members can be read on a fresh
        /// response. ErrorCode, ErrorMessage, ResultCode, Message, Clubs and the account and status
        /// objects stay null. IsOK is false, TransactionId is 0, and HttpStatusCode holds the
        /// numeric value 0.
        /// </summary>
        public LoyaltyCardInfoResponse()
        {
            ActivePoints = 0;
            Fk_Kartica = 0;
            CardNumber = string.Empty;
            // A fresh response reports the card as Active before any service data is copied in.
            CardStatus = LoyaltyCardInfoStatusType.Active;
            Customer = new LoyaltyCardInfoResponceCustomer();
            PointsStat = new LoyaltyCardInfoResponcePointStatistics();
            Vouchers = new List<ILoyaltyCardInfoResponceVoucher>();
            VoucherStat = new LoyaltyCardInfoResponceVoucherStatistics();
            this.Configuration = new LoyaltyCardInfoResponceConfiguration();
            this.VirtualReceiptHelper = new GenerateVirtualReceiptHelper();
            // Starts at MaxValue, so a check such as "response time is before now" stays false
            // until a real time is set.
            DateTimeResponce = DateTime.MaxValue;
            MaximumRedemptionAllowed = 0M;
            ScoRedemptionAllowed = false;
            BonusRedemptionValue = 0M;
            LoyaltyCardTurnoverDiscounts = new LoyaltyCardTurnoverDiscount();
            DraftDiscountRedemptionRoundDifferenceTotal = 0.0M;
            BarcodeDiscountLoyaltyOffers = new List<LoyaltyWeb.BarcodeDiscountLoyaltyOffer>();
        }

        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string ResultCode { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public long TransactionId { get; set; }
        public string Message { get; set; }
        public bool IsOK { get; set; }
        public IxdaTia.TelmeTec.ACCOUNT_PERIOD AccountPeriod { get; set; }
        public IxdaTia.TelmeTec.ACCOUNT_SUMMARY AccountSummary { get; set; }
        public IxdaTia.TelmeTec.STATUS Status { get; set; }
        /// <summary>
        /// The constructor leaves this null; LoyaltySuperCardComparator.CompareCardClub returns
        /// false for a null array.
        /// </summary>
        public string [] Clubs { get; set; }

        public int ActivePoints { get; set; }
        public int Fk_Kartica { get; set; }
        public string CardNumber { get; set; }
        public LoyaltyCardInfoStatusType CardStatus { get; set; }
        public ILoyaltyCardInfoResponceCustomer Customer { get; set; }
        public ILoyaltyCardInfoResponcePointStatistics PointsStat { get; set; }
        public IList<ILoyaltyCardInfoResponceVoucher> Vouchers { get; set; }
        public ILoyaltyCardInfoResponceVoucherStatistics VoucherStat { get; set; }
        public ILoyaltyCardInfoResponceConfiguration Configuration { get; set; }
        public GenerateVirtualReceiptHelper VirtualReceiptHelper { get; set; }
        public DateTime DateTimeResponce { get; set; }
        public decimal MaximumRedemptionAllowed { get; set; }
        public bool ScoRedemptionAllowed { get; set; }
        public decimal BonusRedemptionValue { get; set; }
        public LoyaltyCardTurnoverDiscount LoyaltyCardTurnoverDiscounts { get; set; }
        public decimal DraftDiscountRedemptionRoundDifferenceTotal { get; set; }
        public IList<BarcodeDiscountLoyaltyOffer> BarcodeDiscountLoyaltyOffers { get; set; }
    }
    /// <summary>
    /// This class contains configuration for generating virtual receipts.
    /// </summary>
    public class GenerateVirtualReceiptHelper
    {
        /// <summary>
        /// Default: no virtual receipt, an empty transaction code and zero points.
        /// </summary>
        public GenerateVirtualReceiptHelper()
        {
            GenerateVR = false;
            TransactionCode = string.Empty;
            LoyaltyPoints = 0.0M;
        }

        public GenerateVirtualReceiptHelper(bool generateVR, string transactionCode, decimal loyaltyPoints)
        {
            GenerateVR = generateVR;
            TransactionCode = transactionCode;
            LoyaltyPoints = loyaltyPoints;
        }

        /// <summary>
        /// Private setters mean values come only from a constructor; changed settings need a new
        /// helper.
        /// </summary>
        public bool GenerateVR { get; private set; }
        public string TransactionCode { get; private set; }
        public decimal LoyaltyPoints { get; private set; }
    }
}
