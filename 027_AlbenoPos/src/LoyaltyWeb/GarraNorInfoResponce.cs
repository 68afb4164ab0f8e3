/*
 * Carries the result of a loyalty card information query: the card, customer, points, voucher,
 * error and configuration members of ILoyaltyCardInfoResponse, plus account period, summary,
 * status, club, redemption, turnover discount and barcode offer data. The constructor gives every
 * member outside the interface region a starting value, so a fresh response holds empty strings,
 * zeros, new instances and an empty offer list rather than nulls. The interface members keep their
 * type defaults, so references such as CardNumber, Customer and Vouchers stay null until a caller
 * assigns them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using IxdaTia;

namespace Albeno.Pos.LoyaltyWeb
{
    public class GarraNorInfoResponce : ILoyaltyCardInfoResponse
    {
        public GarraNorInfoResponce()
        {
            this.ErrorCode = string.Empty;
            this.ResultCode = string.Empty;
            // Defaults to OK, so a response that is never given a status reads as a successful
            // HTTP exchange, while ErrorCode and ResultCode start empty rather than null.
            this.HttpStatusCode = HttpStatusCode.OK;
            this.TransactionId = 0;
            this.Message = string.Empty;
            this.AccountPeriod = new TelmeTec.ACCOUNT_PERIOD();
            this.AccountSummary = new TelmeTec.ACCOUNT_SUMMARY();
            this.Status = new TelmeTec.STATUS();
            // Starts as a one-element array holding an empty string, not an empty array, so
            // Clubs.Length is 1 and a loop over it sees one blank entry.
            this.Clubs = new string[] { "" };
            this.VirtualReceiptHelper = new GenerateVirtualReceiptHelper();
            // MaxValue stays until a response time is assigned, and it compares later than any
            // real timestamp.
            this.DateTimeResponce = DateTime.MaxValue;
            // A fresh response carries a zero maximum and a zero bonus value, with
            // ScoRedemptionAllowed off.
            this.MaximumRedemptionAllowed = 0;
            this.ScoRedemptionAllowed = false;
            this.BonusRedemptionValue = 0;
            this.LoyaltyCardTurnoverDiscounts = new LoyaltyCardTurnoverDiscount();
            this.DraftDiscountRedemptionRoundDifferenceTotal = 0;
            // An empty list rather than null, so callers can enumerate it or add offers without a
            // null check.
            this.BarcodeDiscountLoyaltyOffers = new List<BarcodeDiscountLoyaltyOffer>();
        }

        #region Properties
        public string ErrorCode { get; set; }
        public string ResultCode { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public long TransactionId { get; set; }
        public string Message { get; set; }
        public TelmeTec.ACCOUNT_PERIOD AccountPeriod { get; set; }
        public TelmeTec.ACCOUNT_SUMMARY AccountSummary { get; set; }
        public TelmeTec.STATUS Status { get; set; }
        public string[] Clubs { get; set; }

        #endregion

        #region ILoyaltyCardInfoResponse Members

        /// <summary>
        /// FK_kartice from table Kartica
        /// </summary>
        public int Fk_Kartica
        {
            get;
            set;
        }

        /// <summary>
        /// CC_broj from table KARTICA
        /// </summary>
        public string CardNumber
        {
            get;
            set;
        }

        /// <summary>
        /// CC_status from table KARTICA
        /// </summary>
        public LoyaltyCardInfoStatusType CardStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Customer information
        /// </summary>
        public ILoyaltyCardInfoResponceCustomer Customer
        {
            get;
            set;
        }

        /// <summary>
        /// Points statistical information on card
        /// </summary>
        public ILoyaltyCardInfoResponcePointStatistics PointsStat
        {
            get;
            set;
        }

        /// <summary>
        /// Information about vouchers
        /// </summary>
        public IList<ILoyaltyCardInfoResponceVoucher> Vouchers
        {
            get;
            set;
        }

        /// <summary>
        /// Voucher statistical information
        /// </summary>
        public ILoyaltyCardInfoResponceVoucherStatistics VoucherStat
        {
            get;
            set;
        }

        /// <summary>
        /// Error strin
        /// </summary>
        public string ErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Is query complete
        /// </summary>
        public bool IsOK
        {
            // The constructor does not set this, so it is false until a caller marks the query
            // complete.
            get;
            set;
        }

        /// <summary>
        /// Loyalty program configuration
        /// </summary>
        public ILoyaltyCardInfoResponceConfiguration Configuration
        {
            get;
            set;
        }

        #endregion

        public GenerateVirtualReceiptHelper VirtualReceiptHelper
        {
            get;
            set;
        }

        public DateTime DateTimeResponce { get; set; }
        public decimal MaximumRedemptionAllowed { get; set; }
        public bool ScoRedemptionAllowed { get; set; }
        public decimal BonusRedemptionValue { get; set; }
        public LoyaltyCardTurnoverDiscount LoyaltyCardTurnoverDiscounts { get; set; }
        public decimal DraftDiscountRedemptionRoundDifferenceTotal { get; set; }
        public IList<BarcodeDiscountLoyaltyOffer> BarcodeDiscountLoyaltyOffers { get; set; }
    }
}
