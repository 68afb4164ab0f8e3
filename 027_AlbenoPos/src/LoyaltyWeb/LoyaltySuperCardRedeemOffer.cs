/*
 * Reserves, confirms and cancels online coupons for a loyalty card through TelmeTec service calls.
 * It chooses between two API variants by a flag read once from the host at construction.
 * OnLoyaltyCardRedeemOfferResponse sends the coupon barcodes, offers the cashier a retry on a
 * timeout, shows other errors, and keeps the converted response in a field. GetBarCodeStatus,
 * DeactivateOnLineBarCodes and PrintUnusedBarCodes read that stored response, so they depend on
 * that call having run first. Deactivate cancels the reservation and clears it, while the off-line
 * methods work from a caller's coupon list instead.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Linq;
    using System.Net;
    using System.Windows.Forms;
    using System.Collections.Generic;

    using Albeno.Pos.Discounts;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;
    using Albeno.Pos.Formats;
    using IxdaTia;
    using Albeno.Pos.SCO;
    using Albeno.Pos.Devices;

    internal class LoyaltySuperCardRedeemOffer : ILoyaltySuperCardRedeemOffer
    {
        #region constants
        private const string ERROR_NO_REPLY = "Error on loyalty Super card ResponseRedeemOffer responce /no reply/:";
        private const string ERROR_NULL_RESPONCE = "Error on loyalty Super card ResponseRedeemOffer responce /null Responce.Status/:";
        private const string ERROR_FAULT_PARAMETERS = "(ili pogrešni ulazni parametri; valuta, šifarnici)";
        private const string ERROR_200 = "NEISPRAVAN BROJ SUPER KARTICE /greška 200/ ";
        private const string ERROR_200_NOCARD = "PROVERA KUPONA NIJE MOGUĆA /greška 200/ ";
        private const string ERROR_401 = "NEISPRAVNA AUTORIZACIJA ZAHTEVA /greška 401/";
        private const string ERROR_500 = "INTERNA GREŠKA SERVERA /greška 500/.\nNIJE MOGUĆE ISKORIŠĆENJE KUPONA.";
        private const string ERROR_408 = "TIMEOUT PREDVIDJEN ZA PROVERU KUPONA JE ISTEKAO /greška 408/.";
        private const string ERROR_503 = "SERVIS ZA PROVERU KUPONA NIJE DOSTUPAN /greška 503/";
        private const string ERROR_NO_SERVICE = "SERVIS ZA PROVERU KUPONA NIJE DOSTUPAN";
        private const string ERROR_COUPON = "KUPON: ";
        private const string ERROR_HEADER_SLIP = "LISTA NEDOZVOLJENIH KUPONA";
        #endregion

        #region fields
        private readonly IWin32Window owner;
        private readonly Host host;
        /// <summary>
        /// Supplies ApiUser and ApiPassword for every service call; the factory constructs this
        /// class only with a non-null configuration.
        /// </summary>
        private ILoyaltyCardConfiguration configuration;
        
        /// <summary>
        /// The last redeem response, or null when none is held. It is set by
        /// OnLoyaltyCardRedeemOfferResponse even when the call reported errors, and cleared by
        /// Deactivate, OnCancelRedeemOffer and an empty coupon list.
        /// </summary>
        private LoyaltyCardRedeemOfferResponse loyaltyCardRedeemOfferResponse;
        /// <summary>
        /// True selects the COUPON_REDEMPTION family of calls and the ConvertV2 converters; false
        /// selects the REDEEM__OFFER family. The flag is read once here, so a later change to the
        /// host setting does not affect this instance.
        /// </summary>
        private bool loyaltyCardActivateNewModel;
        #endregion

        #region construct
        internal LoyaltySuperCardRedeemOffer(IWin32Window owner, Host host, ILoyaltyCardConfiguration configuration)
        {
            this.owner = owner;
            this.host = host;
            this.configuration = configuration;
            this.loyaltyCardRedeemOfferResponse = null;
            this.loyaltyCardActivateNewModel = LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host);
        }
        #endregion

        #region privates
        /// <summary>
        /// Returns the barcode numbers in list order, so two coupons give a two-element array. A
        /// null or empty list gives null, and so does any exception while reading an item, rather
        /// than a partial array.
        /// </summary>
        private string[] GetOfferId(IList<BarCodeDiscountOnLine> list)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }

            try
            {
                string[] offerid = new string[list.Count];
                int index = 0;
                foreach (BarCodeDiscountOnLine offer in list)
                {
                    offerid[index] = offer.BarCode.Number;
                    index++;
                }

                return offerid;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Joins the ids with a newline after each, so {"A", "B"} becomes "A\nB\n". Null or empty
        /// input gives an empty string, which is what the cancel alert shows when cancelAll is
        /// used.
        /// </summary>
        private string GetOfferIdPreview(string[] offers)
        {
            if (offers == null || offers.Length == 0)
            {
                return string.Empty;
            }

            try
            {
                string result = string.Empty;
                foreach (string offerid in offers)
                {
                    result = result + offerid + "\n";
                }

                return result;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// With cancelAll no id list is built, so the old API receives null ids and the alert lists
        /// none; the V2 call never takes ids. A failed cancel only shows an alert. The stored
        /// response is cleared and true is returned either way.
        /// </summary>
        private bool OnCancelRedeemOffer(string redeemRequestCode, bool cancelAll)
        {
            string[] offerId = cancelAll ? null : GetOfferIdCancel();

            LoyaltyCardCancelRedeemOfferResponse loyaltyCardCancelRedeemOfferResponse = null;
            if (this.loyaltyCardActivateNewModel)
            {
                loyaltyCardCancelRedeemOfferResponse = CancelRedeemOfferResponseV2(configuration.ApiUser, configuration.ApiPassword, redeemRequestCode);

            }
            else
            {
                loyaltyCardCancelRedeemOfferResponse = CancelRedeemOfferResponse(configuration.ApiUser, configuration.ApiPassword, redeemRequestCode, offerId);
            }
            
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Method CancelRedeemOffer has been called [redeemRequestCode]: {0}, ResponseResult: {1}", redeemRequestCode, loyaltyCardCancelRedeemOfferResponse.IsOK);
            }

            if (!loyaltyCardCancelRedeemOfferResponse.IsOK)
            {
                MessageAlert.Show(
                    this.owner,                     
                    string.Format("Greška prilikom otkazivanja rezervacije kupona on-line\n{0}\nSkidanje rezervacije kupona obaviće se automatski pomoću servisa naknadno.", GetOfferIdPreview(offerId)), 
                    Color.Black, 
                    SystemColors.Control, 
                    Color.FromArgb(195, 194, 184), 
                    Color.FromArgb(107, 28, 28));
            }

            this.loyaltyCardRedeemOfferResponse = null;
            
            return true;
        }

        /// <summary>
        /// Old-API cancel: sends the request code together with the offer codes to cancel.
        /// </summary>
        private LoyaltyCardCancelRedeemOfferResponse CancelRedeemOfferResponse(
            string apiuser, 
            string apipassword, 
            string redeemRequestCode, 
            string[] offerId)
        {
            TelmeTec.ResponseCancelRedeemOffer responce = TelmeTec.CANCEL_REDEEM_OFFER(
                apiuser,
                apipassword,
                redeemRequestCode,
                offerId);
            
            return LoyaltyCardRedeemOfferResponseConverter.Convert(responce);
        }

        /// <summary>
        /// V2 cancel: identifies the reservation by its request code alone.
        /// </summary>
        private LoyaltyCardCancelRedeemOfferResponse CancelRedeemOfferResponseV2(
            string apiuser,
            string apipassword,
            string redeemRequestCode)
        {
            TelmeTec.ResponseCancelCouponRedemption responce = TelmeTec.CANCEL_COUPON_REDEMPTION(
                apiuser,
                apipassword,
                 redeemRequestCode);

            return LoyaltyCardRedeemOfferResponseConverter.ConvertV2(responce);
        }

        /// <summary>
        /// Sends one redeem request and writes the converted response through responce even when
        /// the call fails, so the caller can keep it. Returns null when the service accepted the
        /// request and no coupon reported a negative status. Otherwise it returns an
        /// ErrorsValidation whose text depends on the HTTP status.
        /// </summary>
        private ErrorsValidation RedeemOffer(
            string[] offerId,
            ref LoyaltyCardRedeemOfferResponse responce,
            string cardNumber,
            string transactionCode,
            TelmeTec.QRData qrData)
        {
            // A new GUID is made per call, so every retry sends a fresh request code. The
            // converter stores it on the response, and Deactivate later cancels by it.
            string redeemRequestCode = Guid.NewGuid().ToString();
            // The point number is always sent empty, while the sector comes from the logged-in
            // user's point.
            string pointno = string.Empty;
            string sectorno = host.User.Point.Sector.Id.ToString();
            string error = string.Empty;

            // Null becomes empty, so the service calls and log messages always get a string. An
            // empty card number is still sent, and it only changes the 200 error text below.
            if (string.IsNullOrEmpty(cardNumber))
            {
                cardNumber = string.Empty;
            }

            if (loyaltyCardActivateNewModel)
            {                
                TelmeTec.ResponseCouponRedemption responceCouponRedemption = TelmeTec.COUPON_REDEMPTION(
                           configuration.ApiUser,
                           configuration.ApiPassword,
                           cardNumber,
                           redeemRequestCode,
                           false,
                           pointno,
                           sectorno,
                           offerId,
                           transactionCode,
                           qrData);

                responce = LoyaltyCardRedeemOfferResponseConverter.ConvertV2(responceCouponRedemption, redeemRequestCode);
            }
            else
            {
                TelmeTec.ResponseRedeemOffer responseRedeemOffer = TelmeTec.REDEEM__OFFER(
                           configuration.ApiUser,
                           configuration.ApiPassword,
                           cardNumber ?? string.Empty,
                           redeemRequestCode,
                           false,
                           pointno,
                           sectorno,
                           offerId,
                           transactionCode);

                responce = LoyaltyCardRedeemOfferResponseConverter.Convert(responseRedeemOffer, redeemRequestCode);
            }
            
            // A null response is reported with the card number and a false flag, and responce
            // stays null for the caller.
            if (responce == null)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Error on loyalty Super card ResponseRedeemOffer responce /no reply/: {0}", cardNumber);
                }

                return new ErrorsValidation(string.Format("Error on loyalty Super card ResponseRedeemOffer responce /no reply/: {0}", cardNumber), false);
            }

            if (!responce.IsOK)
            {
                string descriptionerror = string.Empty;
                // Prepends "\n\n" to the service description, then TrimEnd drops trailing
                // whitespace. A null or empty description therefore collapses to "", while "Bad
                // card " becomes "\n\nBad card", so blank lines appear only when there is text.
                if (responce.status != null)
                {
                    descriptionerror = responce.status.description ?? string.Empty;

                    descriptionerror = "\n\n" + descriptionerror;
                    descriptionerror = descriptionerror.TrimEnd();
                
                    Logger.Log.InfoFormat("Error ResponseRedeemOffer responce number: {0} name: {1}  description: {2}", cardNumber, responce.status.name, responce.status.description);
                }
                else
                {
                    Logger.Log.InfoFormat("Error on loyalty Super card ResponseRedeemOffer responce /null Responce.Status/: {0} ", cardNumber);
                }
                
                if (responce.httpStatusCode == HttpStatusCode.OK)
                {
                    // The conditional binds before the +. With no card number the text is
                    // ERROR_200_NOCARD alone and the service description is dropped; with a card
                    // it is ERROR_200 plus the description.
                    error = (string.IsNullOrEmpty(cardNumber) ? ERROR_200_NOCARD : ERROR_200 + descriptionerror);

                    Logger.Log.InfoFormat("{0}: {1} (ili pogrešni ulazni parametri; valuta, šifarnici)", error, cardNumber);
                    return new ErrorsValidation(string.Format("{0}: {1} (ili pogrešni ulazni parametri; valuta, šifarnici)", error, cardNumber), false);
                }
                else if (responce.httpStatusCode == HttpStatusCode.Unauthorized)
                {
                    error = ERROR_401 + descriptionerror;

                    Logger.Log.InfoFormat("{0}: {1}", error, cardNumber);
                    return new ErrorsValidation(string.Format("{0}: {1} ", error, cardNumber), false);
                }
                else if (responce.httpStatusCode == HttpStatusCode.InternalServerError)
                {
                    error = ERROR_500 + descriptionerror;

                    Logger.Log.InfoFormat("{0}: {1}", error, cardNumber);
                    return new ErrorsValidation(string.Format("{0}: {1} ", error, cardNumber), false);

                }
                else if (responce.httpStatusCode == HttpStatusCode.RequestTimeout)
                {
                    error = ERROR_408 + descriptionerror;

                    Logger.Log.InfoFormat("{0}: {1}", error, cardNumber);
                    // The only branch that passes true as the second argument of ErrorsValidation.
                    return new ErrorsValidation(string.Format("{0}: {1} ", error, cardNumber), true);

                }
                else if (responce.httpStatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    error = ERROR_503 + descriptionerror;
                    
                    Logger.Log.InfoFormat("{0}: {1}", error, cardNumber);
                    return new ErrorsValidation(string.Format("{0}: {1} ", error, cardNumber), false);

                }

                // Any other HTTP status falls back to the generic unavailable-service text,
                // without the card number and without a log entry.
                error = ERROR_NO_SERVICE + descriptionerror;
                return new ErrorsValidation(error, false);
            }

            // error is still empty here, so this simply takes the per-coupon errors. An accepted
            // request still fails when any coupon came back with a negative status, and that error
            // carries false.
            error += OnCouponsStatusErrors(responce);
            if (error.Length != 0)
            {
                return new ErrorsValidation(error, false);
            }

            return null;
        }

        /// <summary>
        /// Lists each coupon whose statusId is below zero; code "123" with status name "X" gives
        /// "KUPON: 123\n   *X" and a blank line. A statusId of 0 is not listed here, though
        /// PrintUnusedBarCodes prints it and GetBarCodeStatus treats anything but 50 as an error.
        /// Expects redeemOffers and each status to be non-null.
        /// </summary>
        private string OnCouponsStatusErrors(LoyaltyCardRedeemOfferResponse responce)
        {
            string result = string.Empty;
            foreach (Redeem_Offer offer in responce.redeemOffers)
            {
                if (offer.status.statusId < 0)
                {
                    result = result + string.Format("KUPON: {0}\n   *{1}", offer.subjectOfferCode, offer.status.name) + "\n\n";                  
                }
            }
            
            return result;
        }
        #endregion

        #region ILoyaltySuperCardRedeemOffer Members
        /// <summary>
        /// A null or empty list clears any stored response without calling the service. Otherwise
        /// the offer ids and QR data are read once and reused on every attempt. The last attempt's
        /// response is stored even when it carried errors, with AllClear true only if that attempt
        /// returned no error. loyaltyCardValidator must be non-null when the list has items.
        /// </summary>
        public void OnLoyaltyCardRedeemOfferResponse(IList<BarCodeDiscountOnLine> list, ILoyaltyCardValidator loyaltyCardValidator, string transactionCode)
        {
            if (list == null || list.Count == 0)
            {
                loyaltyCardRedeemOfferResponse = null;
                return;
            }
            
            bool clear = true;
            bool redeem = true;

            LoyaltyCardRedeemOfferResponse responce = null;
            var qrData = loyaltyCardValidator.RetrieveData().QrDataSuperCardManage();
            string[] offerid = GetOfferId(list);
            
            // Each pass resets both flags, so only the outcome of the last attempt decides
            // AllClear and whether to loop again.
            while (redeem)
            {
                redeem = false;
                clear = true;

                ErrorsValidation error = RedeemOffer(offerid, ref responce, loyaltyCardValidator.CardNumber, transactionCode, qrData);
                
                if (error != null)
                {
                    clear = false;
                    // A retry is offered only when error.IsValid is set; any other error is shown
                    // once and ends the loop.
                    if (error.IsValid)
                    {
                        //za SCO nema pokusaja ponovo
                        if (Albeno.Pos.SCO.Configuration.JE_SCO)
                        {
                            break;
                        }

                        // Any answer other than Ok ends the loop with the error kept.
                        Permit permit = new Permit(error.Message, "DA LI ŽELITE POKUŠATI PONOVO?", true);
                        permit.StartPosition = FormStartPosition.CenterScreen;
                        permit.ShowDialog(owner);

                        ThreeStateResultType response = permit.Result;

                        if (response == ThreeStateResultType.Ok)
                        {
                            redeem = true;
                        }
                    }
                    else
                    {
                        MessageAlert.Show(
                            this.owner,
                            error.Message,
                            Color.Black,
                            SystemColors.Control,
                            Color.FromArgb(195, 194, 184),
                            Color.FromArgb(107, 28, 28));
                    }
                }
            }
            
            // responce is null when the service gave no reply; AllClear is then not set and null
            // is stored.
            if (responce != null)
            {
                responce.AllClear = clear;
            }

            this.loyaltyCardRedeemOfferResponse = responce;
        }

        public LoyaltyCardRedeemOfferResponse LoyaltyCardRedeemOfferResponse
        {
            get
            {
                return this.loyaltyCardRedeemOfferResponse;
            }
        }

        /// <summary>
        /// Cancels only when asked and the stored response has a transactionId above 0; a response
        /// with transactionId 0 is dropped without a service call. The cancel covers the whole
        /// reservation, and the stored response is cleared in every case.
        /// </summary>
        public void Deactivate(bool doCancelRedeem)
        {
            if (doCancelRedeem && this.loyaltyCardRedeemOfferResponse != null && this.loyaltyCardRedeemOfferResponse.transactionId > 0)
            {
                OnCancelRedeemOffer(this.loyaltyCardRedeemOfferResponse.RedeemRequestCode, true);
            }
            
            loyaltyCardRedeemOfferResponse = null;
        }

        /// <summary>
        /// Collects subjectOfferCode for each offer whose subjectOfferId is negative, counting
        /// first to size the array. No stored response or no offers gives null, and so does any
        /// exception while reading.
        /// </summary>
        private string[] GetOfferIdCancel()
        {
            if (this.loyaltyCardRedeemOfferResponse == null || this.loyaltyCardRedeemOfferResponse.redeemOffers == null || this.loyaltyCardRedeemOfferResponse.redeemOffers.Count == 0)
            {
                return null;
            }

            int count = this.loyaltyCardRedeemOfferResponse.redeemOffers.Where(x => x.subjectOfferId < 0).Count();
            try
            {
                string[] offerid = new string[count];
                int index = 0;
                foreach (Redeem_Offer offer in this.loyaltyCardRedeemOfferResponse.redeemOffers)
                {
                    if (offer.subjectOfferId < 0)
                    {
                        offerid[index] = offer.subjectOfferCode;
                        index++;
                    }
                }

                return offerid;
            }
            catch
            {
                return null; 
            }
        }

        /// <summary>
        /// Looks up the first offer with exactly this code in the stored response and reports OK
        /// only for statusId 50; a found status of -3 gives Error. An absent code leaves 50, so it
        /// reports OK with an empty description. A failure while reading, such as a missing stored
        /// response, also leaves 50.
        /// </summary>
        public UnusedBarcodeRedeemOffer GetBarCodeStatus(string barcode)
        {
            int statusid = 50;
            string description = string.Empty; 

            try
            {
                foreach (Redeem_Offer offer in this.loyaltyCardRedeemOfferResponse.redeemOffers)
                {
                    if (offer.subjectOfferCode == barcode)
                    {
                        statusid = offer.status.statusId;
                        description = offer.status.description;

                        break;
                    }
                }
            }
            catch 
            {
                statusid = 50;
            }

            return new UnusedBarcodeRedeemOffer(barcode,description, (statusid == 50 ? RedeemOfferStatusIdType.OK : RedeemOfferStatusIdType.Error));
        }

        /// <summary>
        /// Prints a slip listing each offer with statusId at or below 0, by code and description,
        /// then a footer of sector, POS and receipt numbers such as "Rn: 3-12-456". The slip is
        /// printed only if some offer qualified. Any exception, including a missing stored
        /// response, is swallowed, and the method returns without a slip.
        /// </summary>
        public void PrintUnusedBarCodes(Host host, IFiscal fiscal)
        {
            try
            {
                // 30 is kept when fiscal is not a FiscalBase or PaperWidth fails. The width sets
                // the length of the '=' and '-' rules.
                int lineWidth = 30;

                try
                {
                    lineWidth = ((FiscalBase)fiscal).PaperWidth;
                }
                catch
                {
                }

                StringCollection document = new StringCollection();
                document.Add(string.Empty);
                document.Add(ERROR_HEADER_SLIP);
                document.Add(new string('=', lineWidth));

                bool canPrint = false;

                foreach (Redeem_Offer offer in this.loyaltyCardRedeemOfferResponse.redeemOffers)
                {
                    if (offer.status.statusId <= 0)
                    {
                        canPrint = true;

                        document.Add(offer.subjectOfferCode);                        
                        document.Add(offer.status.description);

                        document.Add(new string('-', lineWidth));
                    }
                }
                
                document.Add(string.Empty);
                document.Add(
                    "Rn: " +
                    string.Format("{0}-{1}-{2}", 
                        host.User.Point.Sector.Id.ToString("N0", Digits.Local), 
                        host.PosNumber.ToString("N0", Digits.Local), 
                        host.User.Point.Receipt.ToString("N0", Digits.Local)));

                if (canPrint)
                {
                    Print(document, this.owner, fiscal);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Retries PrintNonFiscalReceipt until it returns no error, asking the cashier after each
        /// failure. Cancel logs a warning, closes any open document and returns false; any other
        /// answer prints again.
        /// </summary>
        private bool Print(StringCollection document, IWin32Window owner, IFiscal fiscal)
        {
            bool printed = false;
            
            while (!printed)
            {
                Errors error = fiscal.PrintNonFiscalReceipt(null, document);
                
                if (error == null)
                {
                    return true;
                }

                Permit permit = new Permit(
                    "Štampa spornih online kupona - Velsaren",
                    "Proverite status štampača",
                    true);
                    
                permit.StartPosition = FormStartPosition.CenterScreen; 
                
                permit.ShowDialog(owner);
                            
                permit.BringToFront();
                
                ThreeStateResultType result = permit.Result;                

                if (result == ThreeStateResultType.Cancel)
                {                                    
                    Logger.Log.Warn("Error has been detected while creating non-fiscal document.");
                    SkipDocument(fiscal);

                    return false;
                }
            }
                                    
            return true;
        }

        /// <summary>
        /// Queries the transaction state, then closes the non-fiscal receipt only when the device
        /// reports an open document, so a slip whose print failed is not left open.
        /// </summary>
        private void SkipDocument(IFiscal fiscal)
        {
            Logger.Log.Info("Skipping document if necessary.");

            FiscalTransactionState state = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(state);

            if (fiscal.HasDocument)
            {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                fiscal.CloseNonFiscalReceipt();
            }
        }

        /// <summary>
        /// Deactivates in the manager every coupon whose stored status is not OK, removes it from
        /// the caller's list, and returns the removed codes. Removal waits until after the loop so
        /// the indexed scan does not skip items. A code listed twice is deactivated twice and both
        /// copies are removed. With no stored response nothing is removed.
        /// </summary>
        public IList<string> DeactivateOnLineBarCodes(ReceiptModifiersManager manager, IList<string> coupons)
        {
            UnusedBarcodeRedeemOffer unUsedResult;
            IList<string> removeCoupons = new List<string>(); 
            for (int i = 0; i < coupons.Count; i++)
            {
                unUsedResult = GetBarCodeStatus(coupons[i]); 
                
                if (unUsedResult.RedeemOfferStatusIdType != RedeemOfferStatusIdType.OK)
                {
                    removeCoupons.Add(coupons[i]);
                    manager.Deactivate(coupons[i]);
                }
            }

            for (int i = 0; i < removeCoupons.Count; i++)
            {
                coupons.Remove(removeCoupons[i]);
            }
            return removeCoupons;
        }

        /// <summary>
        /// A null response confirms nothing and returns true. Otherwise the reservation's
        /// transactionId and the given subject offer ids are sent. The converted result is not
        /// used, and true is returned whatever the service answers.
        /// </summary>
        public bool OnConfirmRedeemOffer(LoyaltyCardRedeemOfferResponse loyaltyCardRedeemOfferResponse, long[] subjectOfferIds)
        {
            if (loyaltyCardRedeemOfferResponse == null)
            {
                return true;
            }

            if (this.loyaltyCardActivateNewModel)
            {
                TelmeTec.ResponseConfirmCouponRedemption response = TelmeTec.CONFIRM_COUPON_REDEMPTION(
               configuration.ApiUser,
               configuration.ApiPassword,
               loyaltyCardRedeemOfferResponse.transactionId,
               subjectOfferIds);

                LoyaltyCardRedeemOfferResponseConverter.ConvertV2(response);

           }
            else
            {
                TelmeTec.ResponseConfirmRedeemOffer response = TelmeTec.CONFIRM_REDEEM_OFFER(
               configuration.ApiUser,
               configuration.ApiPassword,
               loyaltyCardRedeemOfferResponse.transactionId,
               subjectOfferIds);

                LoyaltyCardRedeemOfferResponseConverter.Convert(response);
            }

            return true;
        }

        
        /// <summary>
        /// Prints every given coupon's barcode under the header and an extra service line, with the
        /// same footer as PrintUnusedBarCodes; the stored response is not used. A null or empty
        /// list prints nothing. The print result and any exception are ignored.
        /// </summary>
        public void PrintUnusedBarCodesOffLine(Host host, IFiscal fiscal, IList<BarCodeDiscountOnLine> coupons)
        {
            try
            {
                if (coupons == null || coupons.Count == 0)
                {
                    return;
                }
                int lineWidth = 30;

                try
                {
                    lineWidth = ((FiscalBase)fiscal).PaperWidth;
                }
                catch
                {
                }

                StringCollection document = new StringCollection();
                document.Add(string.Empty);                
                document.Add(ERROR_HEADER_SLIP);
                document.Add("SERVIS PROVERE KUPONA NIJE DOSTUPAN");
                document.Add(new string('=', lineWidth));

                foreach (BarCodeDiscountOnLine code in coupons)
                {                   
                    document.Add(code.BarCode.Number);
                    document.Add(new string('-', lineWidth));
                }
                
                document.Add(string.Empty);
                document.Add(
                    "Rn: " +
                    string.Format("{0}-{1}-{2}", 
                        host.User.Point.Sector.Id.ToString("N0", Digits.Local), 
                        host.PosNumber.ToString("N0", Digits.Local), 
                        host.User.Point.Receipt.ToString("N0", Digits.Local)));

                Print(document, this.owner, fiscal);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deactivates and removes from coupons each code that IsOnLineCheck matches against any
        /// online coupon, with removal waiting until after the loop. A code that matches two online
        /// entries is added and deactivated twice. The second Remove then takes out another copy of
        /// that code if the list has one.
        /// </summary>
        public void DeactivateOnLineBarCodesOffLine(ReceiptModifiersManager manager, IList<string> coupons, IList<BarCodeDiscountOnLine> couponsOnLine)
        {
            IList<string> removeCoupons = new List<string>();
            for (int i = 0; i < coupons.Count; i++)
            {
                foreach (BarCodeDiscountOnLine barCodeDiscountOnLine in couponsOnLine)
                {
                    if (BarCodeDiscountOnLineSeries.IsOnLineCheck(barCodeDiscountOnLine, coupons[i]))
                    {
                        removeCoupons.Add(coupons[i]);
                        manager.Deactivate(coupons[i]);
                    }
                }
            }

            for (int i = 0; i < removeCoupons.Count; i++)
            {
                coupons.Remove(removeCoupons[i]);
            }
        }
        #endregion

    }
}
