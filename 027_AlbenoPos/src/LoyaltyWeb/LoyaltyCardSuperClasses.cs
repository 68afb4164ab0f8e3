/*
 * Data shapes for loyalty card redeem-offer replies. The base class carries the error, HTTP and
 * status fields every reply has. The redeem reply adds the offers list and a barcode lookup, the
 * cancel reply reuses that shape unchanged, and the confirm reply adds only a transaction id.
 * Nothing here calls the service; the classes only hold values that other code sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Albeno.Pos.LoyaltyWeb
{
    internal class Super_Card_Responce_Base
    {
        public String errorCode { get; set; }
        public String errorMessage { get; set; }
        public HttpStatusCode httpStatusCode { get; set; }
        public Boolean IsOK { get; set; }
        public String resultCode { get; set; }
        public Redeem_Offer_Status status { get; set; }
    }

    internal class LoyaltyCardRedeemOfferResponse : Super_Card_Responce_Base
    {
        internal List<Redeem_Offer> redeemOffers { get; set; }
        internal Int64 transactionId { get; set; }
        internal String RedeemRequestCode { get; set; }
        internal Boolean AllClear { get; set; }

        /// <summary>
        /// Returns the first offer whose subjectOfferCode equals the barcode by case-sensitive
        /// ordinal comparison, or null when none matches. Any exception is swallowed and also gives
        /// null, such as the ArgumentNullException from Where when redeemOffers was never set, so
        /// callers cannot tell "no list" from "no match".
        /// </summary>
        internal Redeem_Offer Is_Redeem_Offer(String barcode)
        {
            try
            {
                return redeemOffers.Where(x => x.subjectOfferCode == barcode).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Has the same fields and barcode lookup as the redeem reply, so code that reads a redeem
    /// reply can read a cancel reply too.
    /// </summary>
    internal class LoyaltyCardCancelRedeemOfferResponse : LoyaltyCardRedeemOfferResponse
    {
    }

    internal class LoyaltyCardConfirmRedeemOfferResponse : Super_Card_Responce_Base
    {
        public Int64 transactionId { get; set; }
    }

    internal class Redeem_Offer
    {
        internal Redeem_Offer_Status status { get; set; }
        internal String subjectOfferCode { get; set; }
        internal Int64 subjectOfferId { get; set; }
    }

    internal class Redeem_Offer_Status
    {
        internal String description { get; set; }
        internal String name { get; set; }
        internal int statusId { get; set; }
    }
}
