/*
 * Settable loyalty card info response. It carries transport outcome fields (HTTP status, error and
 * result codes, IsOK and message), the TelmeTec account period, summary and status, card identity
 * and status, customer, points, vouchers and their statistics, and redemption values. The nested
 * parts are interface-typed, so any implementation can stand behind Customer, PointsStat,
 * VoucherStat and Configuration. Vouchers is an IList that the setter can replace whole.
 */
using System;

using System.Collections.Generic;


namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardInfoResponse
    {
        string ErrorCode { get; set; }
        string ErrorMessage { get; set; }
        string ResultCode { get; set; }
        /// <summary>
        /// HttpStatusCode and IsOK are separate settable properties, and nothing here ties one to
        /// the other.
        /// </summary>
        System.Net.HttpStatusCode HttpStatusCode { get; set; }
        long TransactionId { get; set; }
        string Message { get; set; }
        bool IsOK { get; set; }
        IxdaTia.TelmeTec.ACCOUNT_PERIOD AccountPeriod { get; set; }

        IxdaTia.TelmeTec.ACCOUNT_SUMMARY AccountSummary { get; set; }

        IxdaTia.TelmeTec.STATUS Status { get; set; }

        string[] Clubs { get; set; }    // internal id na club
        GenerateVirtualReceiptHelper VirtualReceiptHelper { get; set; }

        DateTime DateTimeResponce { get; set; }

        int Fk_Kartica { get; set; }

        string CardNumber { get; set; }

        LoyaltyCardInfoStatusType CardStatus { get; set; }

        ILoyaltyCardInfoResponceCustomer Customer { get; set; }
        ILoyaltyCardInfoResponcePointStatistics PointsStat { get; set; }
        IList<ILoyaltyCardInfoResponceVoucher> Vouchers { get; set; }
        ILoyaltyCardInfoResponceVoucherStatistics VoucherStat { get; set; }
        ILoyaltyCardInfoResponceConfiguration Configuration { get; set; }

        /// <summary>
        /// Redemption limits: a maximum allowed amount, the ScoRedemptionAllowed flag and a bonus
        /// redemption value.
        /// </summary>
        decimal MaximumRedemptionAllowed { get; set; }
        bool ScoRedemptionAllowed { get; set; }
        decimal BonusRedemptionValue { get; set; }

        LoyaltyCardTurnoverDiscount LoyaltyCardTurnoverDiscounts { get; set; }    // Lista korekcija sa breakdown po artiklima

        decimal DraftDiscountRedemptionRoundDifferenceTotal { get; set; } // Vrednost zaokruzivanja

        IList<BarcodeDiscountLoyaltyOffer> BarcodeDiscountLoyaltyOffers { get; set; }
    }
}
