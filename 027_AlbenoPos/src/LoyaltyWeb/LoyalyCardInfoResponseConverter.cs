/*
 * Maps three versions of an external account-info reply onto one LoyaltyCardInfoResponse, so
 * callers need not know which version arrived. Each converter copies the shared fields one by one,
 * wraps digitalReceipt in a GenerateVirtualReceiptHelper and stamps the local time of the
 * conversion. V2 and V3 reduce club objects to code strings through ClubAdapterSuperCard. V3 also
 * turns activated offers into BarcodeDiscountLoyaltyOffer items.
 */
using System;
using IxdaTia;
using System.Collections.Generic;

namespace Albeno.Pos.LoyaltyWeb
{
    internal class LoyaltyCardInfoResponseConverter
    {
        /// <summary>
        /// The version-one source already holds clubs in the form Clubs expects, so it is assigned
        /// directly with no adapter.
        /// </summary>
        internal static LoyaltyCardInfoResponse Convert(IxdaTia.TelmeTec.ResponseAccountInfo responce)
        {
            LoyaltyCardInfoResponse response = new LoyaltyCardInfoResponse();
            response.ErrorCode = responce.errorCode;
            response.ErrorMessage = responce.errorMessage;
            response.ResultCode = responce.resultCode;
            response.HttpStatusCode = responce.httpStatusCode;
            response.TransactionId = responce.transactionId;
            response.Message = responce.message;
            response.IsOK = responce.IsOK;
            response.AccountPeriod = responce.accountPeriod;
            response.AccountSummary = responce.accountSummary;
            response.Status = responce.status;
            response.Clubs = responce.clubs;

            // All three converters pass String.Empty and 0m, so the receipt helper starts with no
            // extra text and a zero amount.
            GenerateVirtualReceiptHelper helper = new GenerateVirtualReceiptHelper(responce.digitalReceipt, String.Empty, 0m);
            response.VirtualReceiptHelper = helper;
            // DateTime.Now records when this process converted the reply, not when the server sent
            // it.
            response.DateTimeResponce = DateTime.Now;
            return response;
        }

        /// <summary>
        /// Differs from Convert only in clubs: the V2 source holds CLUB objects, and the adapter
        /// turns them into their codes.
        /// </summary>
        internal static LoyaltyCardInfoResponse ConvertV2(IxdaTia.TelmeTec.ResponseAccountInfoV2 responce)
        {
            LoyaltyCardInfoResponse response = new LoyaltyCardInfoResponse();
            response.ErrorCode = responce.errorCode;
            response.ErrorMessage = responce.errorMessage;
            response.ResultCode = responce.resultCode;
            response.HttpStatusCode = responce.httpStatusCode;
            response.TransactionId = responce.transactionId;
            response.Message = responce.message;
            response.IsOK = responce.IsOK;
            response.AccountPeriod = responce.accountPeriod;
            response.AccountSummary = responce.accountSummary;
            response.Status = responce.status;

            IxdaTia.TelmeTec.CLUB[] cl = responce.clubs;
            IClubAdapter clubAdapter = new ClubAdapterSuperCard(cl);
            // Clubs can end up null, because Execute returns null rather than an empty array when
            // the source has no clubs.
            response.Clubs = clubAdapter.Execute();
            GenerateVirtualReceiptHelper helper = new GenerateVirtualReceiptHelper(responce.digitalReceipt, String.Empty, 0m);
            response.VirtualReceiptHelper = helper;
            response.DateTimeResponce = DateTime.Now;
            return response;
        }

        /// <summary>
        /// Builds the same result as ConvertV2 and also fills BarcodeDiscountLoyaltyOffers from the
        /// activated offers.
        /// </summary>
        internal static LoyaltyCardInfoResponse ConvertV3(IxdaTia.TelmeTec.ResponseAccountInfoV3 responce)
        {
            LoyaltyCardInfoResponse response = new LoyaltyCardInfoResponse();
            response.ErrorCode = responce.errorCode;
            response.ErrorMessage = responce.errorMessage;
            response.ResultCode = responce.resultCode;
            response.HttpStatusCode = responce.httpStatusCode;
            response.TransactionId = responce.transactionId;
            response.Message = responce.message;
            response.IsOK = responce.IsOK;
            response.AccountPeriod = responce.accountPeriod;
            response.AccountSummary = responce.accountSummary;
            response.Status = responce.status;

            IxdaTia.TelmeTec.CLUB[] cl = responce.clubs;
            IClubAdapter clubAdapter = new ClubAdapterSuperCard(cl);
            response.Clubs = clubAdapter.Execute();
            GenerateVirtualReceiptHelper helper = new GenerateVirtualReceiptHelper(responce.digitalReceipt, String.Empty, 0m);
            response.VirtualReceiptHelper = helper;
            response.DateTimeResponce = DateTime.Now;
			
			response.BarcodeDiscountLoyaltyOffers = ConverterOffers(responce);
            
            return response;
        }

        /// <summary>
        /// Builds one BarcodeDiscountLoyaltyOffer per activated offer, in source order, copying
        /// each field one to one. When activatedOffers is null the result is an empty list rather
        /// than null. For example, two activated offers give a list of two.
        /// </summary>
        internal static IList<BarcodeDiscountLoyaltyOffer> ConverterOffers(IxdaTia.TelmeTec.ResponseAccountInfoV3 responce)
        {
            IList <BarcodeDiscountLoyaltyOffer> offers = new List<BarcodeDiscountLoyaltyOffer>();
            if (responce.activatedOffers != null)
            {
                foreach (var item in responce.activatedOffers)
                {
                    offers.Add(new BarcodeDiscountLoyaltyOffer
                    {
                        Amount = item.amount,
                        MaxAmount = item.maxAmount,
                        MinAmount = item.minAmount,
                        PromotionCode = item.promotionCode,
                        ValidTo = item.validTo,
                        ValidFrom = item.validFrom,
                        Barcode = item.barcode,
                        FlowId = item.flowId,
                        PackageElementFlowId = item.packageElementFlowId,
                        PackageElementId = item.packageElementId
                    });
                }
            }

            return offers;
        }

        #region IClubsAdapter
        internal interface IClubAdapter
        {
            String[] Execute();
        }
        #endregion IClubsAdapter

        #region ClubAdapterSuperCard
        /// <summary>
        /// Keeps a reference to the caller's array and reads it only when Execute runs, so changes
        /// made to the array before then show up in the result.
        /// </summary>
        internal class ClubAdapterSuperCard : IClubAdapter
        {
            private IxdaTia.TelmeTec.CLUB[] clubs;

            internal ClubAdapterSuperCard(IxdaTia.TelmeTec.CLUB[] clubs)
            {
                this.clubs = clubs;
            }

            public String[] Execute()
            {
                String[] tmpClubs = null;
                // Three clubs give a three-element array of their codes in the same order. A null
                // or zero-length array skips the block and returns null.
                if (clubs != null && clubs.Length > 0)
                {
                    tmpClubs = new String[clubs.Length];
                    int i = 0;
                    foreach (IxdaTia.TelmeTec.CLUB cl in clubs)
                    {
                        // The post-increment writes slots 0 through Length-1, matching the array
                        // size set just above.
                        tmpClubs[i++] = cl.code;
                    }
                }
                return tmpClubs;
            }
        }
        #endregion ClubAdapterSuperCard
    }

    /// <summary>
    /// Plain public holder for one activated offer, filled only by ConverterOffers.
    /// </summary>
    public class BarcodeDiscountLoyaltyOffer
    {
        public decimal Amount { get; set; }
        public decimal MaxAmount { get; set; }
        public decimal MinAmount { get; set; }
        public System.DateTime ValidTo { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public string PromotionCode { get; set; }
        public string Barcode { get; set; }
        public long FlowId { get; set; }
        public long PackageElementId { get; set; }
        public long PackageElementFlowId { get; set; }
    }
}
