/*
 * Maps data between the loyalty helper library and the POS LoyaltyWeb models, in both directions.
 * The first Convert overload turns a library LoyaltyCardInfo into a GarraNorInfoResponce. Missing
 * nested objects there become zeros, empty strings or default enum values instead of nulls. The
 * second overload builds the library's SetTransactionOnLine from the POS transaction model plus
 * receipt header values. Small private mappers translate each enum by comparing values one by one
 * and falling back to a default.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.LoyaltyWeb;
using LoyaltyCardHelperUtil;

namespace Albeno.Pos.LoyaltyWeb
{
    //Konverter modela iz LoyaltyCardHelperUtil
    //u GarraNorInfoResponce (Albeno.Pos.LoyaltyWeb)
    internal class GarraNorInfoResponseConverter
    {
        /// <summary>
        /// Konvertuje LoyaltyCardInfo u GarraNorInfoResponce
        /// </summary>
        /// <param name="responce"></param>
        /// <returns></returns>
        internal static GarraNorInfoResponce Convert(LoyaltyCardInfo responce)
        {
            // The argument itself is dereferenced without a check, so it must not be null; only
            // its nested Points, Customer, Vouchers, VoucherStat, Config and Discount objects are
            // tested.
            GarraNorInfoResponce toResponce = new GarraNorInfoResponce();
            // Each counter falls back to 0 when Points is null, so a card with no point data
            // yields an all-zero statistics object rather than a null one.
            toResponce.PointsStat = new LoyaltyCardInfoResponcePointStatistics() { 
                PointsBeforeCurrentTransaction = (responce.Points != null) ? responce.Points.PointsBeforeCurrentTransaction : 0, 
                PointsFromCurrentTransaction = (responce.Points != null) ? responce.Points.PointsFromCurrentTransaction : 0, 
                TotalPoints = (responce.Points != null) ? responce.Points.TotalPoints : 0, 
                UsedPoints = (responce.Points != null) ? responce.Points.UsedPoints : 0,
                PointsFromCurrentTransactionPayments = (responce.Points != null) ? responce.Points.PointsFromCurrentTransactionPayments : 0,
                PointsFromCurrentTransactionArticles = (responce.Points != null) ? responce.Points.PointsFromCurrentTransactionArticles : 0
            };

            toResponce.CardNumber = responce.CardNumber;
            toResponce.Fk_Kartica = responce.Fk_Kartica;
            // Any status other than Active, Blocked or Inactive becomes Void.
            toResponce.CardStatus = GetLoyaltyCardInfoStatusType(responce.CardStatus);
            // A missing customer yields empty name and phone strings.
            toResponce.Customer = new LoyaltyCardInfoResponceCustomer() { Name = (responce.Customer != null) ? responce.Customer.Name : string.Empty, 
                PhoneNumber = (responce.Customer != null) ? responce.Customer.PhoneNumber : string.Empty}; 
            // A null voucher list becomes an empty list.
            toResponce.Vouchers = (responce.Vouchers != null) ? GetLoyaltyCardInfoResponceVoucher(responce.Vouchers) : new List<ILoyaltyCardInfoResponceVoucher>();
            // All four voucher counters become 0 when VoucherStat is absent.
            toResponce.VoucherStat = new LoyaltyCardInfoResponceVoucherStatistics() { AvailableForIssue = (responce.VoucherStat != null) ? responce.VoucherStat.AvailableForIssue : 0, 
                Issued = (responce.VoucherStat != null) ? responce.VoucherStat.Issued : 0,
                Total = (responce.VoucherStat != null) ? responce.VoucherStat.Total : 0,
                Used = (responce.VoucherStat != null) ? responce.VoucherStat.Used : 0};

            toResponce.ErrorMessage = responce.ErrorMessage;
            toResponce.IsOK = responce.IsOK;
            // Note the source property is spelled httpStatusCode in lower camel case.
            toResponce.HttpStatusCode = responce.httpStatusCode;

            // Configuration is always created; CouponAcquisitionMode is None when the library sent
            // no Config.
            toResponce.Configuration = new LoyaltyCardInfoResponceConfiguration();
            toResponce.Configuration.CouponAcquisitionMode = (responce.Config != null) ? 
                GetCouponAcquisitionModeType(responce.Config.CouponAcquisition) : 
                CouponAcquisitionModeType.None;

            // Starting from a fresh object means LoyaltyCardTurnoverDiscounts is never null after
            // Convert, even when Discount is missing.
            LoyaltyCardTurnoverDiscount cardTurnoverDiscount = new LoyaltyCardTurnoverDiscount();
            if (responce.Discount != null)
            {
                // If any read or the log call throws, the partly filled object is replaced by a
                // new default one. This keeps half-copied values out of the response.
                try
                {
                    cardTurnoverDiscount.Off = responce.Discount.DiscountPercent;
                    cardTurnoverDiscount.Turnover = responce.Discount.PeriodTurnover;
                    cardTurnoverDiscount.DiscountType = responce.Discount.DiscountType;

                    Albeno.Pos.SCO.OnLogger.OnDebugLog(string.Format("GarraNorInfoResponseConverter on LoyaltyCardInfo object to GarraNorInfoResponce. LoyaltyCardTurnoverDiscount properties: Fk_Kartica: {0}, Off: {1}, Turnover: {2}, DiscountType: {3}",
                        toResponce.Fk_Kartica, cardTurnoverDiscount.Off, cardTurnoverDiscount.Turnover, cardTurnoverDiscount.DiscountType));
                }
                catch (Exception ex)
                {
                    Albeno.Pos.SCO.OnLogger.OnDebugLog("GarraNorInfoResponseConverter on LoyaltyCardInfo object to GarraNorInfoResponce. LoyaltyCardTurnoverDiscount Exception.", ex);
                    cardTurnoverDiscount = new LoyaltyCardTurnoverDiscount();
                }
            }

            // ModifyDraft in the receipt modifier reads Off and DiscountType from this object and
            // writes TotalBefore and TotalAfter back into it.
            toResponce.LoyaltyCardTurnoverDiscounts = cardTurnoverDiscount;
            
            return toResponce;
        }



        /// <summary>
        /// Konvertuje LoyaltyCardHelperUtil.CouponAcquisitionMode u
        /// Albeno.Pos.LoyaltyWeb.CouponAcquisitionModeType
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>Albeno.Pos.LoyaltyWeb.CouponAcquisitionModeType</returns>
        private static CouponAcquisitionModeType GetCouponAcquisitionModeType(LoyaltyCardHelperUtil.CouponAcquisitionMode mode)
        {
            // After, Before and BeforeAndAfter map to the same-named values; every other library
            // value becomes None.
            if (mode == global::LoyaltyCardHelperUtil.CouponAcquisitionMode.After) return CouponAcquisitionModeType.After;
            if (mode == global::LoyaltyCardHelperUtil.CouponAcquisitionMode.Before) return CouponAcquisitionModeType.Before;
            if (mode == global::LoyaltyCardHelperUtil.CouponAcquisitionMode.BeforeAndAfter) return CouponAcquisitionModeType.BeforeAndAfter;
            return CouponAcquisitionModeType.None;
        }



        /// <summary>
        /// Konvertuje LoyaltyCardHelperUtil.CardStatusType u
        /// Albeno.Pos.LoyaltyWeb.LoyaltyCardInfoStatusType
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>Albeno.Pos.LoyaltyWeb.LoyaltyCardInfoStatusType</returns>
        private static LoyaltyCardInfoStatusType GetLoyaltyCardInfoStatusType(LoyaltyCardHelperUtil.CardStatusType mode)
        {
            // Active, Blocked and Inactive map directly; anything else, including values added to
            // the library enum later, becomes Void.
            if (mode == LoyaltyCardHelperUtil.CardStatusType.Active) return LoyaltyCardInfoStatusType.Active;
            if (mode == LoyaltyCardHelperUtil.CardStatusType.Blocked) return LoyaltyCardInfoStatusType.Blocked;
            if (mode == LoyaltyCardHelperUtil.CardStatusType.Inactive) return LoyaltyCardInfoStatusType.Inactive;
            return LoyaltyCardInfoStatusType.Void;
        }



        /// <summary>
        /// Konvertuje IList<LoyaltyCardHelperUtil.Voucher> u
        /// IList<LoyaltyCardInfoResponceVoucher> objekte
        /// </summary>
        /// <param name="vouchers"></param>
        /// <returns>IList<LoyaltyCardInfoResponceVoucher></returns>
        public static IList<ILoyaltyCardInfoResponceVoucher> GetLoyaltyCardInfoResponceVoucher(IList<LoyaltyCardHelperUtil.Voucher> vouchers)
        {
            // One output voucher is produced per input, in input order. The input list must be
            // non-null because foreach would throw; the Convert above only calls this with a
            // non-null list.
            IList<ILoyaltyCardInfoResponceVoucher> retVal = new List<ILoyaltyCardInfoResponceVoucher>();
            ILoyaltyCardInfoResponceVoucher voucher = null;

            foreach (LoyaltyCardHelperUtil.Voucher v in vouchers)
            {
                voucher = new LoyaltyCardInfoResponceVoucher();

                voucher.AllowRepeat = v.AllowRepeat;
                voucher.Amount = v.Amount;
                voucher.ID = v.ID;
                voucher.LengthCouponControl = v.LengthCouponControl;
                voucher.MinValueOnReceipt = v.MinValueOnReceipt;
                voucher.ValidFrom = v.ValidFrom;
                voucher.ValidThru = v.ValidThru;
                // The status goes through its own mapper, which falls back to None.
                voucher.VoucherStatus = GetLoyaltyCardInfoVoucherStatusType(v.VoucherStatus);

                retVal.Add(voucher);

            }//foreach

            return retVal;
        }//GetLoyaltyCardInfoResponceVoucher



        /// <summary>
        /// Konvertuje LoyaltyCardHelperUtil.VoucherStatusType u
        /// Albeno.Pos.LoyaltyWeb.LoyaltyCardInfoVoucherStatusType
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>Albeno.Pos.LoyaltyWeb.LoyaltyCardInfoVoucherStatusType</returns>
        private static LoyaltyCardInfoVoucherStatusType GetLoyaltyCardInfoVoucherStatusType(LoyaltyCardHelperUtil.VoucherStatusType mode)
        {
            // Five statuses map directly by name; any other value becomes None.
            if (mode == LoyaltyCardHelperUtil.VoucherStatusType.Inactive) return LoyaltyCardInfoVoucherStatusType.Inactive;
            if (mode == LoyaltyCardHelperUtil.VoucherStatusType.Active) return LoyaltyCardInfoVoucherStatusType.Active;
            if (mode == LoyaltyCardHelperUtil.VoucherStatusType.Used) return LoyaltyCardInfoVoucherStatusType.Used;
            if (mode == LoyaltyCardHelperUtil.VoucherStatusType.Cancelled) return LoyaltyCardInfoVoucherStatusType.Cancelled;
            if (mode == LoyaltyCardHelperUtil.VoucherStatusType.Notexists) return LoyaltyCardInfoVoucherStatusType.Notexists;
            return LoyaltyCardInfoVoucherStatusType.None;
        }



        /// <summary>
        /// Konvertuje Albeno.Pos.LoyaltyWeb.SetTransactionOnLine u
        /// LoyaltyCardHelperUtil.SetTransactionOnLine
        /// </summary>
        /// <param name="setTransactionOnLine"></param>
        /// <returns>LoyaltyCardHelperUtil.SetTransactionOnLine</returns>
        internal static LoyaltyCardHelperUtil.SetTransactionOnLine Convert(
            SetTransactionOnLine setTransactionOnLine,
            int fkKartica,
            int fkOrgJedinica,
            int brojKase,
            int fkKasir,
            DateTime datumRacuna,
            string brojRacuna,
            Guid idRacuna,
            long receiptNo, 
            decimal amountBefore, 
            decimal amountAfter,
            decimal totalBezPrimenePopusta)
        {

            #region Mapiranje IList<TipoviPlacanjaOnLine> TipoviPlacanjaOnLine u
            // The payment, coupon-saving and receipt-line lists are each rebuilt element by
            // element into library types, keeping their order. setTransactionOnLine and all three
            // of its lists must be non-null for the loops to run.
            IList<LoyaltyCardHelperUtil.TipoviPlacanjaOnLine> TipoviPlacanjaOnLine = new List<LoyaltyCardHelperUtil.TipoviPlacanjaOnLine>();
            LoyaltyCardHelperUtil.TipoviPlacanjaOnLine garraNorTipoviPlacanjaOnLine = null;
            foreach (Albeno.Pos.LoyaltyWeb.TipoviPlacanjaOnLine cardTipoviPlacanjaOnLine in setTransactionOnLine.TipoviPlacanjaOnLine)
            {
                garraNorTipoviPlacanjaOnLine = new LoyaltyCardHelperUtil.TipoviPlacanjaOnLine();
                garraNorTipoviPlacanjaOnLine.Amount = cardTipoviPlacanjaOnLine.Amount;
                garraNorTipoviPlacanjaOnLine.CurrencyCode = cardTipoviPlacanjaOnLine.CurrencyCode;
                garraNorTipoviPlacanjaOnLine.PaymentId = cardTipoviPlacanjaOnLine.PaymentId;
                garraNorTipoviPlacanjaOnLine.VoucherCode = cardTipoviPlacanjaOnLine.VoucherCode;
                TipoviPlacanjaOnLine.Add(garraNorTipoviPlacanjaOnLine);
            }
            #endregion



            #region Mapiranje IList<UstedaPoKuponima> UstedaPoKuponima u
            IList<LoyaltyCardHelperUtil.UstedaPoKuponima> UstedaPoKuponima = new List<LoyaltyCardHelperUtil.UstedaPoKuponima>();
            LoyaltyCardHelperUtil.UstedaPoKuponima garraNorUstedaPoKuponima = null;
            foreach (Albeno.Pos.LoyaltyWeb.UstedaPoKuponima cardUstedaPoKuponima in setTransactionOnLine.UstedaPoKuponima)
            {
                garraNorUstedaPoKuponima = new LoyaltyCardHelperUtil.UstedaPoKuponima();
                garraNorUstedaPoKuponima.Amount = cardUstedaPoKuponima.Amount;
                // The discount kind goes through GetGarraNorHelperBarKodPopustiType, and the
                // source CouponCode list is assigned to the differently named CouponCodes.
                garraNorUstedaPoKuponima.BarKodPopusti = GetGarraNorHelperBarKodPopustiType(cardUstedaPoKuponima.BarKodPopusti);
                garraNorUstedaPoKuponima.CouponCodes = cardUstedaPoKuponima.CouponCode;
                garraNorUstedaPoKuponima.CurrencyCode = cardUstedaPoKuponima.CurrencyCode;
                UstedaPoKuponima.Add(garraNorUstedaPoKuponima);
            }
            #endregion



            #region Mapiranje IList<StavkeRacuna> StavkeRacuna u
            IList<LoyaltyCardHelperUtil.StavkeRacuna> StavkeRacuna = new List<LoyaltyCardHelperUtil.StavkeRacuna>();
            LoyaltyCardHelperUtil.StavkeRacuna garraNorStavkeRacuna = null;
            foreach (Albeno.Pos.LoyaltyWeb.StavkeRacuna cardStavkeRacuna in setTransactionOnLine.StavkeRacuna)
            {
                garraNorStavkeRacuna = new LoyaltyCardHelperUtil.StavkeRacuna();
                garraNorStavkeRacuna.Bodovi = cardStavkeRacuna.Bodovi;
                garraNorStavkeRacuna.FlagZaPopustSaKase = cardStavkeRacuna.FlagZaPopustSaKase;
                garraNorStavkeRacuna.IdArtikal = cardStavkeRacuna.IdArtikal;
                garraNorStavkeRacuna.Price = cardStavkeRacuna.Price;
                garraNorStavkeRacuna.Quantity = cardStavkeRacuna.Quantity;
                StavkeRacuna.Add(garraNorStavkeRacuna);
            }
            #endregion

            // Positional arguments: the three converted lists, then points, card, and the receipt
            // header values in the order received.
            LoyaltyCardHelperUtil.SetTransactionOnLine cardInfoResponce = new LoyaltyCardHelperUtil.SetTransactionOnLine(
                TipoviPlacanjaOnLine,
                UstedaPoKuponima,
                StavkeRacuna,
                setTransactionOnLine.Bodovi,
                setTransactionOnLine.Card,
                fkKartica,
                fkOrgJedinica,
                brojKase,
                fkKasir,
                datumRacuna,
                brojRacuna,
                idRacuna);

            // TransakcijaIznos is always 0, and both the after-card and overall totals take
            // amountAfter. For example, amountBefore 1000, amountAfter 900 and
            // totalBezPrimenePopusta 1050 give PreKartice 1000, PosleKartice 900, Ukupan 900 and
            // BezPopusta 1050.
            cardInfoResponce.TransakcijaBrojRacuna = receiptNo;
            cardInfoResponce.TransakcijaIznos = 0;
            cardInfoResponce.TransakcijaIznosBezPopusta = totalBezPrimenePopusta;
            cardInfoResponce.TransakcijaIznosPosleKartice = amountAfter;
            cardInfoResponce.TransakcijaIznosPreKartice = amountBefore;
            cardInfoResponce.TransakcijaIznosUkupan = amountAfter;

            return cardInfoResponce;
        }

        /// <summary>
        /// Konvertuje Albeno.Pos.LoyaltyWeb.BarKodPopusti u
        /// LoyaltyCardHelperUtil.BarKodPopusti
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>LoyaltyCardHelperUtil.BarKodPopusti</returns>
        private static LoyaltyCardHelperUtil.BarKodPopusti GetGarraNorHelperBarKodPopustiType(BarKodPopusti mode)
        {
            // Three barcode kinds map by name; every other value, including undefined ones,
            // becomes DiscountCode.
            if (mode == BarKodPopusti.BarcodeDiscount) return global::LoyaltyCardHelperUtil.BarKodPopusti.BarcodeDiscount;
            if (mode == BarKodPopusti.BarcodeBill) return global::LoyaltyCardHelperUtil.BarKodPopusti.BarcodeBill;
            if (mode == BarKodPopusti.BarcodeTradeItem) return global::LoyaltyCardHelperUtil.BarKodPopusti.BarcodeTradeItem;
            return LoyaltyCardHelperUtil.BarKodPopusti.DiscountCode;
        }

    }//class GarraNorInfoResponseConverter
}//namespace Albeno.Pos.LoyaltyWeb
