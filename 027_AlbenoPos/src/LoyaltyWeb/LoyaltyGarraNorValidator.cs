/*
 * Checks a loyalty card for the current sale and reports the finished receipt to the loyalty
 * service through LoyaltyCardHelper. Identify and IdentifyReceiptRecover load the card data into
 * cardInfoResponce. SetTransaction reads that data to build the transaction, using the card key
 * and turnover totals, and then replaces it with the transaction reply. Both lookups show a
 * progress window while waiting and may open the coupon dialog. They leave any text meant for the
 * user in messageGUI, which DisplayInfoMessage shows. SetTransaction needs a non-null
 * cardInfoResponce from an earlier lookup; without one the build step throws and the call returns
 * false.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using LoyaltyCardHelperUtil;
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Net;
using System.Windows.Forms;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.LoyaltyWeb {
    internal class LoyaltyGarraNorValidator : ILoyaltyCardValidator {
        /// <summary>
        /// Cleared at the start of each lookup or transaction; shown only by DisplayInfoMessage.
        /// </summary>
        private string messageGUI = string.Empty;
        private readonly Albeno.Pos.UI.Forms.Master owner;
        private readonly Albeno.Pos.Hosts.Host host;
        private string cardNumber;
        private ILoyaltyCardConfiguration configuration;
        /// <summary>
        /// Holds the card-info reply after a lookup and the transaction reply after SetTransaction;
        /// ItemsSetTransaction depends on the former.
        /// </summary>
        private ILoyaltyCardInfoResponse cardInfoResponce;
        private LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
        private Point infoLabelLocation;
        private Size infoLabelSize;
        private IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty;

        public LoyaltyGarraNorValidator(Albeno.Pos.UI.Forms.Master owner, Host host, ILoyaltyCardConfiguration configuration, IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty) {
            this.owner = owner;
            this.host = host;
            this.configuration = configuration;
            this.shortsCutsDisplayLoyalty = shortsCutsDisplayLoyalty;

            // Runs from the constructor, so LoyaltyCardHelper is set up before any lookup this
            // instance makes.
            this.Initialize();
        }

        private void Initialize() {
            LoyaltyCardHelperUtil.LoyaltyCardHelper.Initialize(this.host.ConnectionString, configuration.TimeOutMillisec, (int) host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, configuration.LoyaltyServicePath);
        }

        public bool Identify() {
            // Clears everything from the previous card first, so a cancelled dialog leaves no
            // stale card or message behind.
            cardInfoResponce = null;
            cardSetTransactionResponce = null;
            cardNumber = null;
            messageGUI = string.Empty;

            CardManualAlter alter = new CardManualAlter(Strings.List[816], Strings.List[765]);
            // Cancelling the manual entry dialog returns false without any lookup.
            if (DialogResult.OK != alter.ShowDialog(owner)) {
                return false;
            }
            this.cardNumber = alter.Buffer;
           
            // The label is hidden during the lookup and shown again only on success.
            OnDisplayLabel(false);

            if (Logger.Log.IsInfoEnabled) {
                Logger.Log.InfoFormat("Identifying loyalty Lantario card: {0}", cardNumber);
            }
            
            if (GetCardInfo(cardNumber)) {
                if (Logger.Log.IsDebugEnabled) {
                    Logger.Log.DebugFormat("Loyalty Lantario card: {0} has been identified successfully.", cardNumber);
                }
                OnDisplayLabel(true);
                return true;
            }
            Logger.Log.Debug(string.Format("Loyalty Lantario card:  {0} identification has failed.", cardNumber));
            return false;
        }

        private void OnDisplayLabel(bool visible) {
            if (shortsCutsDisplayLoyalty != null) {
                System.String sufiks = "";
                
                try {
                    // If there is no card reply or no customer yet, the exception is swallowed and
                    // the label shows no name.
                    sufiks = String.Format("\n{0} {1}", Strings.List[801], cardInfoResponce.Customer.Name);
                }
                catch {}
                // The label is blanked when there is no card number or visible is false. Otherwise
                // it shows the card number masked by GetMaskedNumber, followed by the customer
                // suffix.
                shortsCutsDisplayLoyalty.DisplayTag(DisplayTagType.Cards, string.IsNullOrEmpty(cardNumber) || !visible ? string.Empty : String.Format(Strings.List[766] + ":  {0}", StringExtension.GetMaskedNumber(this.cardNumber, 4, '*', Converter.GetMaskedNumerType.VisibeFromRight) + sufiks));
            }
        }

        public bool ReverseTransaction(string transactionCode) {
            return true;
        }

        public bool SetTransaction(Draft draft, LoyaltyCardRedeemOfferResponse LoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts) {
            // Delegates with no transaction code, no external card and zero extra points.
            return SetTransaction(draft, String.Empty, String.Empty, 0, LoyaltySuperCardRedeemOffer, total, totalBeforeDiscounts);
        }

        public bool SetTransaction(Draft draft, string _transactioncode, string cardNumberExternal, int pointsLoyalty, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts) {
            messageGUI = string.Empty;
            String l_cardNumber = this.cardNumber;

            // Only an exact empty string keeps the stored card number; any other value replaces
            // it.
            if (cardNumberExternal != String.Empty) { l_cardNumber = cardNumberExternal; }

            // With no card there is nothing to report, and the sale counts as a success.
            if (string.IsNullOrEmpty(l_cardNumber)) {
                return true;
            }
            //GUI
            System.Drawing.Rectangle r = System.Windows.Forms.Screen.FromControl(owner).Bounds;
            // Centres the 480 by 240 progress window on the owner's screen. Example: on a 1920 by
            // 1080 screen it sits at (720, 420).
            System.Drawing.Point p = new System.Drawing.Point(r.Width / 2 - 240, r.Height / 2 - 120);

            // The timeout is passed in whole seconds; for example 30000 ms becomes 30.
            WaitProgress wp = WaitProgress.Show(Strings.List[817], p, configuration.TimeOutMillisec / 1000, 0, 100, new Point(365, 5), new Point(132, 5), Fonts.Bold8, Fonts.Regular8);
            wp.StartUp();
            try {
            //GUI
            PaymentCollection payments = draft.Payments;
            decimal plativUkupno = 0;
            // Items total minus payments total is negative when change is due. Example: items 95
            // and payments 100 give -5.
            decimal back = draft.Items.Total - draft.Payments.Total;

            #region Get Points
            try {
                // Points from the loyalty trade items are summed. Any failure here, such as
                // missing loyalty data, is swallowed and leaves the sum at its current value.
                foreach (var traiti in draft.Loyalty.TradeItems) {
                    plativUkupno = plativUkupno + traiti.Points;
                }
            } catch { }
            plativUkupno = plativUkupno + pointsLoyalty;
            #endregion Get Points

            #region Get Discounts
            decimal TotalDiscount = GetValues.GetDiscountAmount(draft);
            #endregion Get Discounts

            // This runs before cardInfoResponce is overwritten below, because the build step reads
            // the card key and turnover totals from the earlier card-info reply.
            LoyaltyCardHelperUtil.SetTransactionOnLine SetTransactionOnLine = ItemsSetTransaction(payments, plativUkupno, TotalDiscount, back, draft, totalBeforeDiscounts);
            SetTransactionOnLine.Card = l_cardNumber;
            SetTransactionOnLine.ID_Racuna = draft.GuidHeaderReceipt;
            cardInfoResponce = LoyaltyCardSetTransaction(SetTransactionOnLine);
            }
            catch (Exception ex) {
                // Any exception, including a missing card-info reply, gives false. The finally
                // block still closes the progress window.
                Logger.Log.InfoFormat("Error on loyalty Lantario card LoyaltyCardSetTransaction call: {0} {1}", l_cardNumber, ex.Message);
                return false;
            }
            finally {
            //GUI
            wp.SpeedUp();
            wp.Hide();
            wp.Close();
            }

            // No reply gives false and leaves messageGUI empty.
            if (cardInfoResponce == null) {
                if (Logger.Log.IsInfoEnabled) {
                    Logger.Log.InfoFormat("Error on loyalty Lantario card LoyaltyCardSetTransaction responce /no reply/: {0}", l_cardNumber);
                }
                return false; //za potecnijalni offlineVeza
            }

            if (!cardInfoResponce.IsOK) {
                string errorMessage = string.Empty;
                if (cardInfoResponce.Status != null) {
                    // Prefixes the service description with two line breaks, then trims trailing
                    // white space, since an empty array trims white-space characters.
                    errorMessage = ("\n\n" + (cardInfoResponce.Status.description == null ? string.Empty : cardInfoResponce.Status.description)).TrimEnd(new char[0]);
                    Logger.Log.InfoFormat("Error card LoyaltyCardSetTransaction responce number: {0} description: {1}", l_cardNumber, errorMessage);
                }
                else {
                    Logger.Log.InfoFormat("Error on loyalty Super card LoyaltyCardSetTransaction responce /null Responce.Status/: {0}", l_cardNumber);
                }
                // HTTP 200 with a failed status is a rejection by the service, and the service's
                // error text is added to the message.
                if (cardInfoResponce.HttpStatusCode == HttpStatusCode.OK) {
                    messageGUI = Strings.List[819] + errorMessage + (!string.IsNullOrEmpty(cardInfoResponce.ErrorMessage) ? "\n\n" + cardInfoResponce.ErrorMessage : string.Empty);
                    Logger.Log.InfoFormat(messageGUI + " {0}", l_cardNumber);
                    return false;
                }
                if (cardInfoResponce.HttpStatusCode == HttpStatusCode.Unauthorized) {
                    messageGUI = Strings.List[769] + errorMessage;
                    Logger.Log.InfoFormat(messageGUI + ": {0}", l_cardNumber);
                    return false;
                }
                else {
                    // HTTP 500 and 408 set a warning but return true, so the caller sees success.
                    if (cardInfoResponce.HttpStatusCode == HttpStatusCode.InternalServerError) {
                        messageGUI = Strings.List[770] + errorMessage;
                        Logger.Log.InfoFormat(messageGUI + ": {0}", l_cardNumber);
                        return true;
                    }
                    if (cardInfoResponce.HttpStatusCode == HttpStatusCode.RequestTimeout) {
                        messageGUI = Strings.List[771] + errorMessage;
                        Logger.Log.InfoFormat(messageGUI + ": {0}", l_cardNumber);
                        return true;
                    }
                    // HTTP 503 returns false with its own message. Any other status also returns
                    // false, without logging.
                    if (cardInfoResponce.HttpStatusCode == HttpStatusCode.ServiceUnavailable) {
                        messageGUI = Strings.List[773] + "/error 503/ \n\n" + Albeno.Pos.UI.Strings.List[831].ToUpper() + errorMessage;
                        Logger.Log.InfoFormat(messageGUI + ": {0}", l_cardNumber);
                        return false; //za potecnijalni offlineVeza
                    }

                    messageGUI = Strings.List[773] + errorMessage;
                    return false;
                }
            }
            else { //ako je OK 
                try {
                    // Coupons are offered after the sale only in After or BeforeAndAfter mode and
                    // when at least one is available. This dialog gets the receipt GUID, unlike
                    // the one shown before the sale. Any failure here is ignored and the result
                    // stays true.
                    if (cardInfoResponce.Configuration.CouponAcquisitionMode == CouponAcquisitionModeType.After || cardInfoResponce.Configuration.CouponAcquisitionMode == CouponAcquisitionModeType.BeforeAndAfter) {
                        if (cardInfoResponce.VoucherStat.AvailableForIssue > 0) {
                            using (var vkupon = new ValidateCoupons(cardInfoResponce.VoucherStat.AvailableForIssue, cardInfoResponce, host, draft.GuidHeaderReceipt)) {
                                vkupon.ShowDialog(owner);
                            }
                        }
                    }
                }
                catch { }

                return true;
            }
        }

        /// <summary>
        /// Builds the request from three lists: one entry per payment, coupon savings by discount
        /// type, and eligible receipt lines. GarraNorInfoResponseConverter then wraps the request
        /// with card, sector, POS, user, receipt and total data.
        /// </summary>
        private LoyaltyCardHelperUtil.SetTransactionOnLine ItemsSetTransaction(PaymentCollection paymentcollection, decimal points, decimal totalDiscount, decimal backs, Draft draft, decimal totalBeforeDiscounts) {
            int i = 0;
            decimal amount;
            IList<TipoviPlacanjaOnLine> TipoviPlacanja = new List<TipoviPlacanjaOnLine>();

            foreach (Payment payment in paymentcollection) {
                i++;
                amount = payment.Total;
                // Change due is subtracted from the first payment whose Id is 1, and only that
                // one, because backs is then reset. Example: a 100 payment with backs -5 is
                // reported as 95.
                if (backs < 0 && payment.Id == 1) {
                    amount = amount + backs;
                    backs = 0;
                }
                #region VoucherSuper
                string talbVoucher = string.Empty;

                // Only payments with Id 301 carry a loyalty voucher number; all others send an
                // empty code.
                if (payment.Id == 301) {
                    talbVoucher = payment.LoyaltyVoucher != null && !string.IsNullOrEmpty(payment.LoyaltyVoucher.Number) ? payment.LoyaltyVoucher.Number : string.Empty;
                }
                #endregion VoucherSuper

                TipoviPlacanja.Add(new TipoviPlacanjaOnLine() { Amount = amount, PaymentId = payment.Id, VoucherCode = talbVoucher, CurrencyCode = configuration.CurrencyCode });
            }
            IList<UstedaPoKuponima> UstedaPoKuponima = new List<UstedaPoKuponima>();

            #region TotalDiscounts
            decimal kupon_popust = 0;

            try {
                // The bill barcode discount is read inside a try. If it fails, kupon_popust stays
                // 0 and is left out of the remainder sum below.
                kupon_popust = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeBill, DraftTotalDiscountAppliedAnalyticsType.All);
                if (kupon_popust > 0) {
                    i++;
                    UstedaPoKuponima.Add(new UstedaPoKuponima() { BarKodPopusti = BarKodPopusti.BarcodeBill, Amount = kupon_popust, CurrencyCode = configuration.CurrencyCode, CouponCode = new string[] { draft.UsedBarcode != null && !string.IsNullOrEmpty(draft.UsedBarcode.Number) ? draft.UsedBarcode.Number : string.Empty } });
                }
            }
            catch { }

            decimal kupon_popust_ubod = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeTradeItemChoice, DraftTotalDiscountAppliedAnalyticsType.All);
            if (kupon_popust_ubod > 0) {
                UstedaPoKuponima.Add(new UstedaPoKuponima() { BarKodPopusti = BarKodPopusti.BarcodeTradeItemChoice, Amount = kupon_popust_ubod, CurrencyCode = configuration.CurrencyCode, CouponCode = draft.UsedBarcodes });
            }
            decimal kupon_popus_proizvad = draft.TotalAppliedDiscount.GetTotalByDiscountType(DiscountType.BarcodeTradeItem, DraftTotalDiscountAppliedAnalyticsType.All);
            if (kupon_popus_proizvad > 0) {
                IList<string> b_Prozivoda = new List<string>();

                foreach (DraftItem item in draft.Items) {
                    // Only AdditionalData values of exactly 13 characters are sent as coupon
                    // codes.
                    if (!string.IsNullOrEmpty(item.AdditionalData) && item.AdditionalData.Length == 13) {
                        b_Prozivoda.Add(item.AdditionalData);
                    }
                }
                UstedaPoKuponima.Add(new UstedaPoKuponima() { BarKodPopusti = BarKodPopusti.BarcodeTradeItem, Amount = kupon_popus_proizvad, CurrencyCode = configuration.CurrencyCode, CouponCode = b_Prozivoda });
            }
            decimal kupon_popus_ubod_proizvad_kupon_Bill = kupon_popust_ubod + kupon_popust + kupon_popus_proizvad;

            // Whatever the three barcode discounts do not cover goes in as SaveByRest, and only
            // when positive. Example: total 20, bill 5, choice 3, item 2 gives a rest entry of 10.
            if ((totalDiscount - kupon_popus_ubod_proizvad_kupon_Bill) > 0) {
                UstedaPoKuponima.Add(new UstedaPoKuponima() { BarKodPopusti = BarKodPopusti.SaveByRest, Amount = totalDiscount - kupon_popus_ubod_proizvad_kupon_Bill, CurrencyCode = configuration.CurrencyCode, CouponCode = new List<string>() });
            }
            #endregion TotalDiscounts

            #region TotalBeforeAfter
            // A zero total in the card reply, and likewise a zero totalBeforeDiscounts, falls back
            // to draft.Items.Total.
            decimal TotalBefore = (cardInfoResponce.LoyaltyCardTurnoverDiscounts.TotalBefore == 0 ? draft.Items.Total : cardInfoResponce.LoyaltyCardTurnoverDiscounts.TotalBefore);
            decimal TotalAfter = (cardInfoResponce.LoyaltyCardTurnoverDiscounts.TotalAfter == 0 ? draft.Items.Total : cardInfoResponce.LoyaltyCardTurnoverDiscounts.TotalAfter);
            decimal l_totalBeforeDiscounts = (totalBeforeDiscounts == 0 ? draft.Items.Total : totalBeforeDiscounts);
            #endregion TotalBeforeAfter

            #region ososno za proizvod
            IList<StavkeRacuna> StavkeRacuna = new List<StavkeRacuna>();

            foreach (DraftItem item in draft.Items) {
                // A line is sent only when DateUser.Year is at most 2000, no forced discount
                // applies, its origin is not OnlinePrice and its price is not protected. So
                // FlagZaPopustSaKase is always false for the lines sent, and Bodovi is always 0.
                if (item.DateUser.Year <= 2000 && !item.ForcedDiscountApplied && item.OriginOff != (int)FiscalRecordModifierType.OnlinePrice && !item.ProtectedPrice) {
                    StavkeRacuna.Add(new StavkeRacuna() { Price = item.Fiscal.Price, Bodovi = 0, FlagZaPopustSaKase = item.ForcedDiscountApplied, IdArtikal = item.Ptr, Quantity = item.Count });
                }
            }
            #endregion

            // Uses the receipt counter minus one as the receipt number, for example POS 3 with
            // counter 128 gives "[3-127]". It also reads the date of the first item, so the draft
            // must have at least one item.
            return GarraNorInfoResponseConverter.Convert(new SetTransactionOnLine(TipoviPlacanja, UstedaPoKuponima, StavkeRacuna, points), cardInfoResponce.Fk_Kartica, (int) host.User.Point.Sector.Ptr, host.PosNumber, host.User.Ptr, draft.Items[0].Date, string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - 1), draft.GuidHeaderReceipt, host.User.Point.Receipt - 1, TotalBefore, TotalAfter, l_totalBeforeDiscounts);
        }

        private GarraNorInfoResponce LoyaltyCardSetTransaction(LoyaltyCardHelperUtil.SetTransactionOnLine setTransactionOnLine) {
            // Sends the transaction and converts the reply to the same response type as a card
            // lookup.
            LoyaltyCardInfo responce = LoyaltyCardHelper.SetTransaction(setTransactionOnLine);

            return GarraNorInfoResponseConverter.Convert(responce);
        }

        public LoyaltySuperCardPayment Payment(decimal amountredemption, string cardno, decimal amountbonusredemption) {
            return null;
        }

        public bool CancelPayment(string paymentRequestCode) {
            return true;
        }

        #region private Area

        /// <summary>
        /// Fetches card data with a progress window and sets messageGUI. It returns true when the
        /// card may be used, which includes the special cases below as well as a normal OK reply.
        /// </summary>
        private bool GetCardInfo(string cardNo) {
            messageGUI = string.Empty;

            //GUI
            System.Drawing.Rectangle r = System.Windows.Forms.Screen.FromControl(owner).Bounds;
            System.Drawing.Point p = new System.Drawing.Point(r.Width / 2 - 240, r.Height / 2 - 120);

            WaitProgress wp = WaitProgress.Show(String.Format(Strings.List[756], Strings.List[815]), p, configuration.TimeOutMillisec / 1000, 0, 100, new Point(365, 5), new Point(132, 5), Fonts.Bold8, Fonts.Regular8);
            wp.StartUp();
            //GUI

            cardInfoResponce = LoyaltyCardInfo(this.configuration.ApiUser, this.configuration.ApiPassword, cardNo, string.Empty);

            //GUI
            wp.SpeedUp();
            wp.Hide();
            wp.Close();

            if (cardInfoResponce == null) {
                if (Logger.Log.IsInfoEnabled) {
                    Logger.Log.InfoFormat("Error on loyalty Lantario card info responce /no reply/: {0}", cardNo);
                }
                return false; //za potecnijalni offlineVeza
            }
            if (!cardInfoResponce.IsOK) {
                string errorMessage = string.Empty;
                if (cardInfoResponce.ErrorMessage != null) {
                    errorMessage = cardInfoResponce.ErrorMessage;
                    Logger.Log.InfoFormat("Error card info responce number: {0} name: {1}", cardNo, errorMessage);
                }
                else {
                    Logger.Log.InfoFormat("Error on loyalty Lantario card info responce /null Responce.Status/: {0}", cardNo);
                }
                // On HTTP 200 the service's error text, upper-cased, becomes the message; if there
                // is none, string 769 plus the card number is used. Only statusId -20999 still
                // counts as accepted.
                if (cardInfoResponce.HttpStatusCode == HttpStatusCode.OK) {
                    messageGUI = errorMessage.Length > 0 ? errorMessage.ToUpper() : string.Format("{0} {1}", Strings.List[769], cardNo);
                    Logger.Log.InfoFormat(messageGUI + ": {0}", cardNo);

                    if (cardInfoResponce.Status != null && cardInfoResponce.Status.statusId == -20999) {
                        return true;
                    }
                    return false;
                }
                // HTTP 503 accepts the card anyway and shows the card number in place of the
                // customer name when a Customer object exists.
                if (cardInfoResponce.HttpStatusCode == HttpStatusCode.ServiceUnavailable) {
                    messageGUI = Strings.List[772] + "\n\n\n" + errorMessage;
                    try {
                        cardInfoResponce.Customer.Name = cardNo;
                    }
                    catch { }
                    Logger.Log.InfoFormat(messageGUI + ": {0}", cardNo);
                    return true; //za potecnijalni offlineVeza
                }

                messageGUI = Strings.List[773] + "\n\n\n" + errorMessage;
                return false;
            }
            try {
                // Coupons are offered before the sale only in Before or BeforeAndAfter mode;
                // dialog failures are ignored.
                if (cardInfoResponce.Configuration.CouponAcquisitionMode == CouponAcquisitionModeType.Before || cardInfoResponce.Configuration.CouponAcquisitionMode == CouponAcquisitionModeType.BeforeAndAfter) {
                    if (cardInfoResponce.VoucherStat.AvailableForIssue > 0) {
                        using (var vkupon = new ValidateCoupons(cardInfoResponce.VoucherStat.AvailableForIssue, cardInfoResponce, host)) {
                            vkupon.ShowDialog(owner);
                        }
                    }
                }
            }
            catch { }

            return true;
        }

        public GarraNorInfoResponce LoyaltyCardInfo(string tbApiUser, string tbApiPassword, string tbCard, string tbTransactionCode) {
            try {
                // Looks the card up by number and sector Ptr. Any exception shows an error message
                // box and returns null.
                LoyaltyCardInfo responce = LoyaltyCardHelper.GetCardInfo(tbCard, (int)host.User.Point.Sector.Ptr);

                return GarraNorInfoResponseConverter.Convert(responce);
            }
            catch (Exception) {
                Albeno.Pos.UI.Forms.Message.Show(owner, Strings.List[0], Strings.List[519], Strings.List[546]);
            }
            return null;
        }

        public string IdentifyReceiptRecover(IScanInputOnPromptSpecial parser) {
            // Takes the card number from the parser buffer instead of asking for it, then runs the
            // same lookup as Identify.
            cardNumber = parser.Buffer;

            messageGUI = string.Empty;

            if (Logger.Log.IsInfoEnabled) {
                Logger.Log.InfoFormat("Identifying loyalty Lantario card recovery: {0}", cardNumber);
            }

            if (GetCardInfo(cardNumber)) {
                OnDisplayLabel(true);
                if (Logger.Log.IsDebugEnabled) {
                    Logger.Log.DebugFormat("Loyalty Lantario card recovery: {0} has been identified successfully.", cardNumber);
                }
                // Returns an empty string on success and the failure message otherwise, so callers
                // test the result for emptiness.
                this.messageGUI = string.Empty;
                return messageGUI;
            }
            Logger.Log.Debug(string.Format("Loyalty Lantario card recovery:  {0} identification has failed.", cardNumber));
            return messageGUI;
        }
       #endregion private Area

        #region ILoyaltyCardValidator
        public bool ActivateCard() {
            return true;
        }

        public string CardNumber {
            get {
                return cardNumber;
            }
        }

        public LoyaltyDiscounts LoyaltyDiscounts {
            get {
                // Each read returns a new empty instance.
                return new LoyaltyDiscounts();
            }
        }

        /// <summary>
        /// Clears the card, both replies and the label, so a later SetTransaction for the stored
        /// card returns true without sending anything.
        /// </summary>
        public void DeactivateLoyaltyCardResponse() {
            cardInfoResponce = null;
            cardSetTransactionResponce = null;
            this.cardNumber = String.Empty;
            OnDisplayLabel(false);
        }

        public ILoyaltyCardInfoResponse LoyaltyCardInfoResponse {
            get {
                return cardInfoResponce;
            }
        }

        public LoyaltyCardSetTransactionResponse LoyaltySetTransactionResponse {
            get {
                return cardSetTransactionResponce;
            }
        }

        public string MessageGUI {
            get {
                return this.messageGUI;
            }
        }

        public ILoyaltyCardConfiguration Configuration {
            get {
                return configuration;
            }
        }

        public ILoyaltyCardDataRetrieve RetrieveData() {
            return new NullDataRetrieve();
        }

        public void DisplayInfoMessage(IWin32Window owner) {
            // Nothing is shown when no message is pending.
            if (string.IsNullOrEmpty(messageGUI)) {
                return;
            }
            
           
            MessageAlert.Show(owner, messageGUI, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(255, 255, 100));
        }

        public bool VirtualReceipt(Draft draft, Host host, IVReceiptConfiguration vReceiptConfiguration, VReceiptHelper vReceiptHelper) {
            return true;
        }
        #endregion ILoyaltyCardValidator
    }

    
}
