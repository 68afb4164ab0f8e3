/*
 * Handles redeem offers for a loyalty super card. It takes online barcode discounts with a
 * validator and a transaction code, exposes a LoyaltyCardRedeemOfferResponse, and confirms subject
 * offers by long id. It can also deactivate, look up or print unused barcodes. The OffLine region
 * repeats the print and deactivate operations but takes the BarCodeDiscountOnLine list as an
 * argument.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml.Serialization;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using IxdaTia;

namespace Albeno.Pos.LoyaltyWeb;
    internal interface ILoyaltySuperCardRedeemOffer
    {
        void OnLoyaltyCardRedeemOfferResponse(System.Collections.Generic.IList<BarCodeDiscountOnLine> list, ILoyaltyCardValidator loyaltyCardValidator, string transactionCode);
        LoyaltyCardRedeemOfferResponse LoyaltyCardRedeemOfferResponse { get; }
        void Deactivate(bool doCancelRedeem);

        UnusedBarcodeRedeemOffer GetBarCodeStatus(string barcode);
        void PrintUnusedBarCodes(Host host, IFiscal fiscal);

        /// <summary>
        /// Returns the codes it deactivated and removed from coupons.
        /// </summary>
        System.Collections.Generic.IList<string> DeactivateOnLineBarCodes(ReceiptModifiersManager manager, System.Collections.Generic.IList<string> coupons);
        /// <summary>
        /// Takes the response and the subject offer ids as a long array, and returns a bool.
        /// </summary>
        bool OnConfirmRedeemOffer(LoyaltyCardRedeemOfferResponse loyaltyCardRedeemOfferResponse, long[] subjectOfferIds);

        #region OffLine
        void PrintUnusedBarCodesOffLine(Host host, IFiscal fiscal, System.Collections.Generic.IList<BarCodeDiscountOnLine> coupons);
        /// <summary>
        /// Unlike the online DeactivateOnLineBarCodes, this returns void, so it does not report
        /// which codes it removed.
        /// </summary>
        void DeactivateOnLineBarCodesOffLine(ReceiptModifiersManager manager, System.Collections.Generic.IList<string> coupons, System.Collections.Generic.IList<BarCodeDiscountOnLine> couponsOnLine);
        #endregion OffLine
    }
