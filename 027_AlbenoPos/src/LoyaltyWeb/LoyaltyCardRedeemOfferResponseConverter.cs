/*
 * Maps the loyalty service's offer and coupon redemption replies (redeem, cancel and confirm, each
 * in an offer-based and a coupon-based form) onto the POS response types. Every method copies the
 * shared result fields and rebuilds a non-null service status as a Redeem_Offer_Status. Where the
 * reply returns offers or coupon items, it turns them into Redeem_Offer entries. When IsOK is
 * false, it writes one debug line with the status description, error code and message. The
 * coupon-based ConvertV2 overloads fill the same Redeem_Offer fields as the offer-based ones, so
 * both reply families come out in one shape. No state is kept between calls.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using Albeno.Pos.SCO;
    using IxdaTia;
    using System;

    internal class LoyaltyCardRedeemOfferResponseConverter
    {
        /// <summary>
        /// Builds a redeem result from the offer-based reply. redeemRequestCode comes from the
        /// caller, not the service, and is stored unchanged on the result alongside the service's
        /// fields. responce must not be null, since its fields are read in the initializer before
        /// any check.
        /// </summary>
        internal static LoyaltyCardRedeemOfferResponse Convert(TelmeTec.ResponseRedeemOffer responce, string redeemRequestCode)
        {
            LoyaltyCardRedeemOfferResponse item = new LoyaltyCardRedeemOfferResponse
            {
                RedeemRequestCode = redeemRequestCode,
                transactionId = responce.transactionId,
                errorCode = responce.errorCode,
                errorMessage = responce.errorMessage,
                httpStatusCode = responce.httpStatusCode,
                IsOK = responce.IsOK,
                resultCode = responce.resultCode
            };
            // The status is copied field by field into a new Redeem_Offer_Status. When the reply
            // has none, item.status keeps whatever default the response type gives it.
            if (responce.status != null)
            {
                item.status = new Redeem_Offer_Status
                {
                    description = responce.status.description,
                    name = responce.status.name,
                    statusId = responce.status.statusId
                };
            }
            // The list is only created when the reply carries an array. A reply without one leaves
            // redeemOffers unassigned, while an empty array gives an empty list.
            if (responce.redeemOffers != null)
            {
                item.redeemOffers = new System.Collections.Generic.List<Redeem_Offer>();
                foreach (TelmeTec.REDEEM_OFFER redeem_offer in responce.redeemOffers)
                {
                    // Offers keep their reply order, and each one's status is copied the same way
                    // or left null. For example, two offers where the second has no status give
                    // two Redeem_Offer entries, the second with status null.
                    item.redeemOffers.Add(new Redeem_Offer {
                        status = (redeem_offer.status == null) ? null : new Redeem_Offer_Status { description = redeem_offer.status.description, name = redeem_offer.status.name, statusId = redeem_offer.status.statusId },
                        subjectOfferCode = redeem_offer.subjectOfferCode,
                        subjectOfferId = redeem_offer.subjectOfferId
                    });
                }
            }
            // Logging runs only after item is complete, so nothing that fails inside it can leave
            // the result half built. It reads responce.IsOK, which is the same value already
            // copied onto item.
            if (!responce.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (responce.status != null)
                    {
                        statusDescriptionAsText = responce.status.description ?? string.Empty;
                        // TrimEnd with an empty char array trims trailing white space, just as
                        // TrimEnd() does in the payment converters. A null description was already
                        // turned into an empty string on the line above.
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd(new char[0]);
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    // Placeholders are filled in order: status description, error code, then error
                    // message. Empty strings stand in for any missing value.
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardRedeemOfferResponseConverter checking ResponseRedeemOffer result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch (Exception e)
                {
                    // Any exception while collecting or formatting these values is logged and
                    // dropped, so the converted item is still returned.
                    OnLogger.OnDebugLog("LoyaltyCardRedeemOfferResponseConverter checking ResponseRedeemOffer result, Exception has been thrown", e);
                }
            }
            // A failed reply is returned like a successful one. Failure shows only in IsOK,
            // resultCode, errorCode, errorMessage and httpStatusCode.
            return item;
        }

        /// <summary>
        /// Coupon-based counterpart of the redeem Convert, also echoing the caller's
        /// redeemRequestCode. Unlike Convert, redeemOffers is always created in the initializer, so
        /// a reply without couponRedemptionItems gives an empty list rather than an unassigned one.
        /// </summary>
        internal static LoyaltyCardRedeemOfferResponse ConvertV2(TelmeTec.ResponseCouponRedemption responce, string redeemRequestCode)
        {
            LoyaltyCardRedeemOfferResponse item = new LoyaltyCardRedeemOfferResponse
            {
                RedeemRequestCode = redeemRequestCode,
                transactionId = responce.transactionId,
                errorCode = responce.errorCode,
                errorMessage = responce.errorMessage,
                httpStatusCode = responce.httpStatusCode,
                IsOK = responce.IsOK,
                resultCode = responce.resultCode,
                redeemOffers = new System.Collections.Generic.List<Redeem_Offer>()
            };
            // Status handling matches the offer-based Convert.
            if (responce.status != null)
            {
                item.status = new Redeem_Offer_Status
                {
                    description = responce.status.description,
                    name = responce.status.name,
                    statusId = responce.status.statusId
                };
            }
            // A null couponRedemptionItems skips the loop and leaves the list empty. For example,
            // three coupon items give three entries in reply order.
            if (responce.couponRedemptionItems != null)
            {
                foreach (TelmeTec.COUPON_REDEMPTION_ITEM coupon_redemption_item in responce.couponRedemptionItems)
                {
                    // Each coupon item is reshaped as an offer: barcode becomes subjectOfferCode,
                    // and couponRedemptionItemId becomes subjectOfferId. The result therefore has
                    // the same shape as one from Convert.
                    item.redeemOffers.Add(new Redeem_Offer {
                        status = (coupon_redemption_item.status == null) ? null : new Redeem_Offer_Status { description = coupon_redemption_item.status.description, name = coupon_redemption_item.status.name, statusId = coupon_redemption_item.status.statusId },
                        subjectOfferCode = coupon_redemption_item.barcode,
                        subjectOfferId = coupon_redemption_item.couponRedemptionItemId
                    });
                }
            }
            if (!responce.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (responce.status != null)
                    {
                        statusDescriptionAsText = responce.status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd(new char[0]);
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    // The message names ConvertV2, so its lines can be told apart from the
                    // offer-based Convert in the log.
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardRedeemOfferResponseConverter (ConvertV2) checking ResponseCouponRedemption result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch (Exception e)
                {
                    OnLogger.OnDebugLog("LoyaltyCardRedeemOfferResponseConverter (ConvertV2) checking ResponseCouponRedemption result, Exception has been thrown", e);
                }
            }
            return item;
        }

        /// <summary>
        /// Maps a cancel-redemption reply. It takes no request code, so the result carries only
        /// what the service returned. Offers are handled as in the redeem Convert, including
        /// leaving redeemOffers unassigned when the reply has none.
        /// </summary>
        internal static LoyaltyCardCancelRedeemOfferResponse Convert(TelmeTec.ResponseCancelRedeemOffer responce)
        {
            LoyaltyCardCancelRedeemOfferResponse item = new LoyaltyCardCancelRedeemOfferResponse
            {
                transactionId = responce.transactionId,
                errorCode = responce.errorCode,
                errorMessage = responce.errorMessage,
                httpStatusCode = responce.httpStatusCode,
                IsOK = responce.IsOK,
                resultCode = responce.resultCode
            };
            if (responce.status != null)
            {
                item.status = new Redeem_Offer_Status
                {
                    description = responce.status.description,
                    name = responce.status.name,
                    statusId = responce.status.statusId
                };
            }
            if (responce.redeemOffers != null)
            {
                item.redeemOffers = new System.Collections.Generic.List<Redeem_Offer>();
                foreach (TelmeTec.REDEEM_OFFER redeem_offer in responce.redeemOffers)
                {
                    // Same per-offer copy as the redeem Convert, keeping reply order and a null
                    // status where the offer has none.
                    item.redeemOffers.Add(new Redeem_Offer {
                        status = (redeem_offer.status == null) ? null : new Redeem_Offer_Status { description = redeem_offer.status.description, name = redeem_offer.status.name, statusId = redeem_offer.status.statusId },
                        subjectOfferCode = redeem_offer.subjectOfferCode,
                        subjectOfferId = redeem_offer.subjectOfferId
                    });
                }
            }
            if (!responce.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (responce.status != null)
                    {
                        statusDescriptionAsText = responce.status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd(new char[0]);
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    // The log text names ResponseCancelRedeemOffer to tell cancel failures apart
                    // from redeem failures.
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardRedeemOfferResponseConverter checking ResponseCancelRedeemOffer result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch (Exception e)
                {
                    OnLogger.OnDebugLog("LoyaltyCardRedeemOfferResponseConverter checking ResponseCancelRedeemOffer result, Exception has been thrown", e);
                }
            }
            return item;
        }

        /// <summary>
        /// Coupon-based cancel. Unlike the redeem ConvertV2, the list here is only created when
        /// couponRedemptionItems is present, so redeemOffers may be left unassigned.
        /// </summary>
        internal static LoyaltyCardCancelRedeemOfferResponse ConvertV2(TelmeTec.ResponseCancelCouponRedemption responce)
        {
            LoyaltyCardCancelRedeemOfferResponse item = new LoyaltyCardCancelRedeemOfferResponse
            {
                transactionId = responce.transactionId,
                errorCode = responce.errorCode,
                errorMessage = responce.errorMessage,
                httpStatusCode = responce.httpStatusCode,
                IsOK = responce.IsOK,
                resultCode = responce.resultCode
            };
            if (responce.status != null)
            {
                item.status = new Redeem_Offer_Status
                {
                    description = responce.status.description,
                    name = responce.status.name,
                    statusId = responce.status.statusId
                };
            }
            if (responce.couponRedemptionItems != null)
            {
                item.redeemOffers = new System.Collections.Generic.List<Redeem_Offer>();
                foreach (TelmeTec.COUPON_REDEMPTION_ITEM coupon_redemption_item in responce.couponRedemptionItems)
                {
                    // Same field mapping as the redeem ConvertV2: barcode goes to subjectOfferCode
                    // and couponRedemptionItemId goes to subjectOfferId.
                    item.redeemOffers.Add(new Redeem_Offer {
                        status = (coupon_redemption_item.status == null) ? null : new Redeem_Offer_Status { description = coupon_redemption_item.status.description, name = coupon_redemption_item.status.name, statusId = coupon_redemption_item.status.statusId },
                        subjectOfferCode = coupon_redemption_item.barcode,
                        subjectOfferId = coupon_redemption_item.couponRedemptionItemId
                    });
                }
            }
            if (!responce.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (responce.status != null)
                    {
                        statusDescriptionAsText = responce.status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd(new char[0]);
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardRedeemOfferResponseConverter checking ResponseCancelCouponRedemption result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch (Exception e)
                {
                    OnLogger.OnDebugLog("LoyaltyCardRedeemOfferResponseConverter checking ResponseCancelCouponRedemption result, Exception has been thrown", e);
                }
            }
            return item;
        }

        /// <summary>
        /// Maps a confirm-redemption reply. Only the shared fields and status are copied, and no
        /// offer list is built.
        /// </summary>
        internal static LoyaltyCardConfirmRedeemOfferResponse Convert(TelmeTec.ResponseConfirmRedeemOffer responce)
        {
            LoyaltyCardConfirmRedeemOfferResponse item = new LoyaltyCardConfirmRedeemOfferResponse
            {
                transactionId = responce.transactionId,
                errorCode = responce.errorCode,
                errorMessage = responce.errorMessage,
                httpStatusCode = responce.httpStatusCode,
                IsOK = responce.IsOK,
                resultCode = responce.resultCode
            };
            // A null reply status leaves item.status unassigned.
            if (responce.status != null)
            {
                item.status = new Redeem_Offer_Status
                {
                    description = responce.status.description,
                    name = responce.status.name,
                    statusId = responce.status.statusId
                };
            }
            if (!responce.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (responce.status != null)
                    {
                        statusDescriptionAsText = responce.status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd(new char[0]);
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardRedeemOfferResponseConverter checking ResponseConfirmRedeemOffer result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch (Exception e)
                {
                    OnLogger.OnDebugLog("LoyaltyCardRedeemOfferResponseConverter checking ResponseConfirmRedeemOffer result, Exception has been thrown", e);
                }
            }
            return item;
        }

        /// <summary>
        /// Coupon-based confirm. It matches the offer-based confirm apart from the reply type and
        /// log text, and no coupon items are read.
        /// </summary>
        internal static LoyaltyCardConfirmRedeemOfferResponse ConvertV2(TelmeTec.ResponseConfirmCouponRedemption responce)
        {
            LoyaltyCardConfirmRedeemOfferResponse item = new LoyaltyCardConfirmRedeemOfferResponse
            {
                transactionId = responce.transactionId,
                errorCode = responce.errorCode,
                errorMessage = responce.errorMessage,
                httpStatusCode = responce.httpStatusCode,
                IsOK = responce.IsOK,
                resultCode = responce.resultCode
            };
            if (responce.status != null)
            {
                item.status = new Redeem_Offer_Status
                {
                    description = responce.status.description,
                    name = responce.status.name,
                    statusId = responce.status.statusId
                };
            }
            // Same failure logging as the other methods, keyed on the reply's own IsOK.
            if (!responce.IsOK)
            {
                try
                {
                    string statusDescriptionAsText = string.Empty;
                    string errorCodeAsText = string.Empty;
                    string errorMessageAsText = string.Empty;
                    if (responce.status != null)
                    {
                        statusDescriptionAsText = responce.status.description ?? string.Empty;
                        statusDescriptionAsText = statusDescriptionAsText.TrimEnd(new char[0]);
                    }
                    if (!string.IsNullOrEmpty(responce.errorCode))
                    {
                        errorCodeAsText = responce.errorCode;
                    }
                    if (!string.IsNullOrEmpty(responce.errorMessage))
                    {
                        errorMessageAsText = responce.errorMessage;
                    }
                    OnLogger.OnDebugLog(string.Format("LoyaltyCardRedeemOfferResponseConverter checking ResponseConfirmCouponRedemption result, status IsOK equals false. errorStatus = {0}, errorCode = {1}, errorMessage = {2}", statusDescriptionAsText, errorCodeAsText, errorMessageAsText));
                }
                catch (Exception e)
                {
                    OnLogger.OnDebugLog("LoyaltyCardRedeemOfferResponseConverter checking ResponseConfirmCouponRedemption result, Exception has been thrown", e);
                }
            }
            return item;
        }
    }
}
