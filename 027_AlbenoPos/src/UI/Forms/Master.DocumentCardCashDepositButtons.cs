/*
 * Handles the document, card, cash, delete and deposit buttons of the main sales form. The
 * document button checks the fiscal-printer deposit and user rights, then does one of three
 * things: imports a generic document by code and number, runs the repeated web-shop basket loop,
 * or falls through to invoice import or export. Imported lines pass through Record, and the
 * receipt source is set before a preview draft is built. The cash button adds automatic packaging
 * lines and runs the cover, gratis, card, coupon and cash-limit checks, online redeem-offer
 * validation and receipt modification. It then either hands off to PerformPayments or moves the
 * form into cash entry by setting Ptr to 3 and giving the digit pad to the cash control. Deleting
 * a line deactivates its coupon and reverses the receipt modifiers. State shared across these
 * handlers includes buffer, Ptr, documentOnReceipt and the unused-barcode flags.
 */
using Albeno.HypercomAsseco;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.StartLife;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Deposit = Albeno.Pos.Devices.Deposit;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Leaving a web-shop document that is attached to an open receipt needs a confirmation and
        /// resets the controls. The deposit check and the import choice then run only while Ptr is
        /// 1.
        /// </summary>
        public void buttonDocument_Clicked(object sender, EventArgs e)
        {
            // Current is -1 when no receipt line is selected, so the web-shop document is dropped
            // only while the receipt has a selected line.
            if (documentOnReceipt is DocumentOnReceiptWebShop && receiptsMaster.Current != -1)
            {
                if (!Permit.Show(this, Strings.List[884], string.Empty))
                {
                    return;
                }
                // Replacing the web-shop document with the none variant is what makes the check
                // above false on the next click.
                documentOnReceipt = new DocumentOnReceiptNone();
                ResetControls();
            }
            // All seven fields of the secondary display are blanked before any dialog opens.
            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

            if (this.Ptr == 1)
            {
                Logger.Log.Debug("Checking deposit with the fiscal printer.");
                Deposit deposit = new Deposit();

                // Unless the DisableDepositControl static item is set, the printer is asked for
                // its deposit with an amount of zero. A non-null error, or a status below 1.00
                // (decimal 100 with scale 2), stops the import before any rights prompt.
                if (!host.User.Point.StaticItems.GetBoolean(StaticItemType.DisableDepositControl))
                {
                    if (this.fiscal.Deposit(deposit, new decimal(0, 0, 0, false, 0)) != null || deposit.Status < new decimal(100, 0, 0, false, 2))
                    {
                        Logger.Log.Warn("There is no at least 1 deposit. Aborting bill closing operation.");
                        Message.Show(this, Strings.List[2], Strings.List[448], string.Empty);

                        return;
                    }
                }
                
                // RightsUser returns a positive user number when right 20 is granted. Generic
                // import is tried first when the sector enables it, and ImportGenericDocument
                // returns false only for the special pro-forma entry, so only that choice (or a
                // sector without generic import) reaches ImportOrExportInvoice.
                if (this.RightsUser(20, Strings.List[154]) > 0)
                {
                    if (host.User.Point.Sector.UseGenericDocumentsImport && ImportGenericDocument())
                    {
                        return;
                    }
                    ImportOrExportInvoice();
                }
            }
        }

        /// <summary>
        /// Loops asking for web-shop codes for one document code, fetching and recording each
        /// matching basket until the user declines another round. dicCoder holds the codes already
        /// loaded and is used to reject duplicates. blCoder holds the invoice Ptrs and
        /// webShopResult holds one Result per loaded invoice. Afterwards all three feed the
        /// DocumentOnReceiptWebShop and the receipt source.
        /// </summary>
        private void WebShop(string documentCode)
        {
            IList<long> blCoder = new List<long>();
            IList<long> dicCoder = new List<long>();
            ResultCollection webShopResult = new ResultCollection();

            // A wait form exists from the start so every iteration can hide and close it at the
            // top without a null check.
            Wait w = new Wait(string.Empty);

            // Every path through the loop body ends by setting retF7 from a Permit prompt, so the
            // loop ends only when the user declines to continue.
            bool retF7 = true;
            while (retF7)
            {
                w.Hide();
                w.Close();
                TextDialog textDialog = new TextDialog(Strings.List[878], Strings.List[457] + " [" + documentCode + "]");
                // The maximum input length is the digit count of Int64.MaxValue, which is 19
                // characters.
                textDialog.SetInputLengthRange(1, Int64.MaxValue.ToString(CultureInfo.InvariantCulture).Length);
                textDialog.Password = false;
                long webShopCode = 0;
                // Cancelling the code entry does not leave directly; the user is asked whether to
                // go on, and only a refusal ends the loop.
                if (textDialog.ShowDialog() == DialogResult.Cancel)
                {
                    retF7 = Permit.Show(this, Strings.List[886], "[" + documentCode + "]");
                    continue;
                }
                // Non-numeric or overflowing text throws, and the exception is turned into 0, so
                // bad input and a literal 0 are handled alike by the check below.
                try
                {
                    webShopCode = Convert.ToInt64((textDialog.DialogText));
                }
                catch
                {
                    webShopCode = 0;
                }
                if (webShopCode == 0)
                {
                    retF7 = Permit.Show(this, Strings.List[693], Strings.List[886] + System.Environment.NewLine + "[" + documentCode + "]");
                    continue;
                }
                // A code already loaded in this session is refused, so the same basket cannot be
                // recorded twice. Only codes that loaded fully are in dicCoder.
                if (dicCoder.IndexOf(webShopCode) != -1)
                {
                    retF7 = Permit.Show(this, Strings.List[887] + Environment.NewLine + String.Format("[{0}] - {1}", documentCode, webShopCode), Strings.List[886] + System.Environment.NewLine + "[" + documentCode + "]");
                    continue;
                }
                ResultCollection results = new ResultCollection();
                // This overload fills results with the invoices matching the code. A non-null
                // Errors means the lookup failed, and nothing is recorded for that code.
                Errors errors = host.Basket(results, webShopCode, documentCode);

                if (errors != null)
                {
                    retF7 = Permit.Show(this, Strings.List[879], Strings.List[886] + System.Environment.NewLine + "[" + documentCode + "]");
                    continue;
                }
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("{0} invoices have been found.", results.Count);
                }
                // When several invoices match, none is loaded. The user sees the code and is asked
                // whether to enter another.
                Result invoice = results[0];
                if (results.Count > 1)
                {
                    Logger.Log.Debug("More than one invoice have been found. Showing the user invoice choice form.");
                    w.Hide();
                    w.Close();
                    Message.Show(this, Strings.List[0],
                                            String.Format("[{0}] - {1}",documentCode,  webShopCode),
                                            Strings.List[880]);
                    retF7 = Permit.Show(this, Strings.List[886], "[" + documentCode + "]");
                    continue;
                }
                string invoiceSignature = string.Empty;
                // The first tag is an optional signature line. Any failure reading it leaves the
                // signature empty so the confirmation can still be shown.
                try
                {
                    invoiceSignature = invoice.Tags[0] + Environment.NewLine;
                }
                catch
                {
                    invoiceSignature = string.Empty;
                }
                // The user confirms the invoice from its document code, Id, Name and Tag.
                // Declining skips it without recording anything.
                if (!Permit.Show(this, String.Format("[{0}-{1}]{2}{3}", documentCode, invoice.Id, Environment.NewLine, invoice.Name),
                                             String.Format("{0}{1}  {2}", invoiceSignature, Strings.List[795], invoice.Tag)))
                {
                    w.Hide();
                    w.Close();
                    Logger.Log.DebugFormat("Invoice {0} has been canceled.", invoice.Name);
                    retF7 = Permit.Show(this, Strings.List[886], "[" + documentCode + "]");
                    continue;
                }
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Invoice {0} has been choosen.", invoice.Name);
                    Logger.Log.DebugFormat("Retrieving invoice {0}.", invoice.Ptr);
                }
                // w is reassigned here, so the Close calls later in this iteration and at the top
                // of the next one act on this retrieval wait form.
                w = Wait.Show(Strings.List[881] + "....");
                Albeno.Pos.Basket basket = new Albeno.Pos.Basket();
                // The second Basket overload loads the full basket by the chosen invoice's Ptr.
                errors = host.Basket(basket, invoice.Ptr);

                if (errors != null)
                {
                    Logger.Log.Warn("An error occured while attempting to retrieve invoice.");
                    w.Hide();
                    w.Close();
                    Message.Show(this, Strings.List[0], Strings.List[147], errors.Message);
                    retF7 = Permit.Show(this, Strings.List[886], "[" + documentCode + "]");
                    continue;
                }
                foreach (Albeno.Pos.Basket.Item item in basket.Items)
                {
                    // Each basket line is recorded with its own Ptr and Count, and the basket item
                    // itself is passed as the source object.
                    Record(1, item.Ptr, null, item.Count, item);
                }
                // The invoice Ptr and the current time are stored in the result. The code and Ptr
                // are appended only after all lines were recorded, so an iteration that failed
                // earlier leaves the three lists unchanged.
                webShopResult.Add(new Result(1, 1, documentCode, "", new object[] { invoice.Ptr, DateTime.Now }));
                dicCoder.Add(webShopCode);
                blCoder.Add(invoice.Ptr);
                retF7 = Permit.Show(this, Strings.List[886], "[" + documentCode + "]");
                continue;
            }
            // The receipt link is built from the sector id, POS number, receipt number and user
            // Ptr, using the format "{1}-{2}". It also gets a receipt-id generator made from the
            // company's PUBusinessUnitCode and the point's PUTcrCode.
            IWposDocument2ReceiptLink webShopFiscalisationIdGetter = 
                new WposDocument2ReceiptLink(host.User.Point.Sector.Id.ToString(), 
                                                host.PosNumber.ToString(), 
                                                host.User.Point.Receipt.ToString(), 
                                                host.User.Ptr, 
                                                "{1}-{2}", 
                                                new Albeno.Pos.Devices.ThermalPrinter.GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode,
                                                                                            host.User.Point.PUTcrCode));
            // The loaded codes are joined with commas for the confirmation text; codes 12 and 34
            // give "12,34".
            string dicCodes = string.Join(",", dicCoder);

            IPermitDialog permitDialog = new PermitDialog(this, 
                                                          Strings.List[882] + System.Environment.NewLine + dicCodes,
                                                          Strings.List[883] + System.Environment.NewLine + string.Format("[{0}]", documentCode));

            // Setting documentOnReceipt here is what buttonDocument_Clicked later tests when the
            // user leaves the web-shop document.
            documentOnReceipt = new DocumentOnReceiptWebShop(blCoder, 
                                                             webShopFiscalisationIdGetter, 
                                                             host,
                                                             permitDialog);
            // The second argument is true only when the EnableDocReferenceWebShopProformaInvoice
            // static item equals 1.
            receiptsMaster.Context.SetSource(webShopResult, (this.host.User.Point.StaticItems.GetInteger(StaticItemType.EnableDocReferenceWebShopProformaInvoice) == 1));
            w.Hide();
            w.Close();
            ReceiptDraftBuilder(BillClosingType.NormalPreview);
        }

        /// <summary>
        /// Returns false only when the user picks the special pro-forma entry, so the caller goes
        /// on to invoice import or export. It returns true on cancel, on every error and on
        /// success, which makes the caller stop. Web-shop codes go to the WebShop loop; any other
        /// code fetches one numbered document from the server.
        /// </summary>
        private bool ImportGenericDocument()
        {
            GenericDocumentChoice genericDocumentChoice = new GenericDocumentChoice(456, host.User.Point.Sector.ImportDocumentAlphaCodes);
            // The special entry's label is the same string used in the right-20 prompt of
            // buttonDocument_Clicked, upper-cased.
            genericDocumentChoice.AddSpecial(
                "PROFAKTURA",
                Strings.List[154].ToUpper()
            );
            genericDocumentChoice.ShowDialog();

            switch (genericDocumentChoice.Result)
            {
                case ThreeStateResultType.Cancel:
                    return true;

                case ThreeStateResultType.Special:
                    return false;
            }

            // Codes listed in ImportDocumentAlphaCodesWebShop are handled by the multi-basket
            // WebShop loop instead of a single-number fetch.
            foreach (string server in host.User.Point.Sector.ImportDocumentAlphaCodesWebShop)
            {
                if (server == genericDocumentChoice.SelectedCode)
                {
                    WebShop(genericDocumentChoice.SelectedCode);
                    return true;
                }
            }


            TextDialog textDialog = new TextDialog(
                String.Format("{0} {1}", Strings.List[455], genericDocumentChoice.SelectedCode),
                Strings.List[457]
            );
            // As in WebShop, the input is limited to the 19 digits of Int64.MaxValue.
            textDialog.SetInputLengthRange(1, Int64.MaxValue.ToString(CultureInfo.InvariantCulture).Length);
            textDialog.Password = false;

            if (textDialog.ShowDialog() == DialogResult.Cancel)
            {
                return true;
            }
            // The server is checked only after the number was entered, so with no server the user
            // types a number and then sees the error.
            if (this.host.Server == null)
            {
                Message.Show(
                    this,
                    Strings.List[0],
                    Strings.List[456],
                    Strings.List[458]
                );
                return true;
            }

            long documentNumber;
            // TryParse refuses non-numeric and out-of-range text without throwing, and the error
            // message shown is the same one WebShop uses for invalid codes.
            if (!long.TryParse(textDialog.DialogText, out documentNumber))
            {
                Message.Show(
                    this,
                    Strings.List[0],
                    Strings.List[456],
                    Strings.List[693]
                );
                return true;
            }

            Wait w = Wait.Show(Strings.List[456]);

            IDictionary<int, decimal> dictionary = new Dictionary<int, decimal>();
            ResultCollection results = new ResultCollection();

            // GetDocument fills results with the document header rows and dictionary with int keys
            // and decimal values. It receives the sector unit Ptr cast to int, the selected code
            // and the number.
            Errors errors = this.host.Server.GetDocument(
                results,
                dictionary,
                (int)this.host.User.Point.Sector.Unit.Ptr,
                genericDocumentChoice.SelectedCode,
                documentNumber
            );

            if (errors != null)
            {
                w.Close();
                Message.Show(
                    this,
                    Strings.List[0],
                    Strings.List[456],
                    errors.Message
                );
                return true;
            }

            // Each entry is recorded with its key where WebShop passes an item Ptr and its value
            // where WebShop passes a count. An empty BasketToItemsBlank serves as the source
            // object.
            foreach (KeyValuePair<int, decimal> keyValuePair in dictionary)
            {
                this.Record(1, keyValuePair.Key, null, keyValuePair.Value, new BasketToItemsBlank());
            }
            w.Close();
            // This single-argument SetSource differs from the WebShop path, which also passes the
            // pro-forma flag.
            this.receiptsMaster.Context.SetSource(results);
            this.ReceiptDraftBuilder(BillClosingType.NormalPreview);
            return true;
        }

        /// <summary>
        /// Blocked while cardInfoStartLife.Buffer is set. With no selected line it inserts a card
        /// through the card reader when a Carder exists, the sector has user cards and the user's
        /// rights contain 16. Otherwise it adds packaging lines and, for a positive total that
        /// passes the cover and gratis checks, opens a card dialog.
        /// </summary>
        public void buttonCard_Clicked(object sender, EventArgs e)
        {
            if (this.cardInfoStartLife.Buffer != null)
            {
                MessageAlert.Show(this, "START LIFE kartica lojalnosti AKTIVNA, opcija nije dostupna.");
                return;
            }
            if (receiptsMaster.Current == -1)
            {
                // Only the presence of right 16 in the collection is checked, not its stored
                // value.
                if (host.Carder != null && host.User.Point.Sector.UserCards != null && host.User.Rights.Contains(16))
                {
                    ICardInsert cardInsert = new CardInsertFactory().Create(this.host, this);
                    cardInsert.Insert(this.fiscal);
                }
            }
            else
            {
                // Packaging lines are added before the total is read, so automatic deposit items
                // count toward the positive-total check.
                this.AddPackages();
                // Cover() runs only when the sector has Cover set, and Gratis() only when Gratis
                // is not null. A true result from Gratis() blocks the card dialog.
                if (receiptsMaster.Receipt.Total > decimal.Zero && (!host.User.Point.Sector.Cover || Cover()) && (host.User.Point.Sector.Gratis == null || !Gratis()))
                {
                    // buffer is cleared for the duration of the card dialogs and set back to this
                    // form when the guarded block completes or returns at the loyalty
                    // confirmation.
                    this.buffer = null;

                    // Active receipt modifiers need confirmation. On confirmation loyalty is
                    // deactivated, the loyalty cards already applied to the receipt are reversed,
                    // and the loyalty button is reset to the modifier's button Ptr before a
                    // different card is taken.
                    if (receiptModifiersManager.IsActive)
                    {
                        if (!Permit.Show(this, Strings.List[421], Strings.List[425]))
                        {
                            buffer = this;
                            return;
                        }
                        this.DeactivateLoyalty();
                        this.ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                        this.buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    }

                    // A Carder with Alter uses the CardsAlter dialog, which supplies a card buffer
                    // and a manual flag; otherwise the Cards dialog supplies a Guid card. Abort
                    // shows an error, and any result other than Abort or OK does nothing.
                    if (host.Carder != null && host.Carder.Alter)
                    {
                        CardsAlter cardsAlter = CardsAlter.Show(this, host, Base.Touch);
                        Refresh();
                        switch (cardsAlter.DialogResult)
                        {
                            case DialogResult.Abort:
                                Message.Show(this, Strings.List[0], Strings.List[161], Strings.List[162]);
                                break;

                            case DialogResult.OK:
                                // The alternate path passes Guid.Empty with the read buffer, while
                                // the plain path below passes the chosen Guid with a null buffer
                                // and manual false.
                                this.Card(Guid.Empty, cardsAlter.Buffer, cardsAlter.Manual);
                                break;
                        }
                    }
                    else
                    {
                        Cards cards = Cards.Show(this);
                        this.Refresh();
                        switch (cards.DialogResult)
                        {
                            case DialogResult.Abort:
                                Message.Show(
                                    this,
                                    Strings.List[0],
                                    Strings.List[161],
                                    Strings.List[162]
                                );
                                break;

                            case DialogResult.OK:
                                Card(cards.Card, null, false);
                                break;
                        }
                    }

                    // Restored on both dialog paths so the form receives input again after the
                    // card handling.
                    buffer = this;
                }
            }
        }

        /// <summary>
        /// Returns true at once when the draft has no unused barcodes. Otherwise the policy is
        /// asked once, and the answer is cached in unusedBarcodeChoice with unusedBarcodesChecked
        /// set. Later calls return the cached answer, and a cached refusal also deactivates the
        /// redeem offer. buttonCash_Clicked clears unusedBarcodesChecked after a refusal, so the
        /// question comes up again on the next payment.
        /// </summary>
        private bool CheckUnusedBarcodes(Draft draft)
        {
            if (draft.UnusedBarcodes.Count == 0)
            {
                return true;
            }
            if (this.unusedBarcodesChecked)
            {
                if (!this.unusedBarcodeChoice)
                {
                    ILoyaltySuperCardRedeemOffer.Deactivate(true);
                }
                return this.unusedBarcodeChoice;
            }
            // The factory's first argument is the inverse of HideUnusedBarcodeInfo, so it is true
            // only when the info is not hidden.
            IUnusedBarcodesPolicy unusedBarcodesPolicy = UnusedBarcodesPolicyFactory.Create(UnusedBarcodesPolicyManager.HideUnusedBarcodeInfo(this.host) ? false : true, this);
            // The flag is set before the policy dialog runs, so the answer is cached whatever
            // choice is returned.
            this.unusedBarcodesChecked = true;
            this.unusedBarcodeChoice = unusedBarcodesPolicy.UnusedBarcodeChoice(draft.UnusedBarcodes);
            return this.unusedBarcodeChoice;
        }
        /// <summary>
        /// Validates the receipt's online barcode coupons with the loyalty service for at most two
        /// rounds (i runs 1 and 2). A null response or an all-clear response ends the check. A
        /// not-OK response prints the unused barcodes and deactivates the online ones in offline
        /// mode. An OK response with rejections deactivates the rejected coupons, rebuilds the
        /// preview and goes to the next round with the remaining coupons.
        /// </summary>
        private void RedeemOfferCheck()
        {
            int count = 3;
            for (int i = 1; i < count; i++)
            {
                IList<BarCodeDiscountOnLine> barCodesDiscountOnLine = receiptModifiersManager.BarCodesDiscountOnLine(receiptsMaster.Receipt.BarcodeCoupons);
                // The transaction code is computed only when there are online barcode discounts,
                // using the date of the first receipt item; otherwise an empty code is sent.
                string receiptCardTransactionCode = barCodesDiscountOnLine.Count > 0 ?
                                                    WebLoyaltySuperCardConfiguratorHelper.GetTransactionCodeSuperCard(this.loyaltyCardValidator,
                                                                                                          host.User.Point.Sector.Id,
                                                                                                          host.PosNumber,
                                                                                                          host.User.Point.Receipt,
                                                                                                          receiptsMaster.Receipt.Items[0].Date)
                                                    : string.Empty;

                ILoyaltySuperCardRedeemOffer.OnLoyaltyCardRedeemOfferResponse(barCodesDiscountOnLine, this.loyaltyCardValidator, receiptCardTransactionCode);
                if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse == null)
                {
                    return;
                }
                if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse != null && !ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.IsOK)
                {
                    ILoyaltySuperCardRedeemOffer.PrintUnusedBarCodesOffLine(this.host, this.fiscal, barCodesDiscountOnLine);
                    ILoyaltySuperCardRedeemOffer.DeactivateOnLineBarCodesOffLine(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, barCodesDiscountOnLine);
                    return;
                }
                else if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse != null && ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.IsOK && ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.AllClear)
                {
                    return;
                }
                else if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse != null && !ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.AllClear)
                {
                    var response = ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse;
                    if (response.redeemOffers != null)
                    {
                        foreach (Albeno.Pos.LoyaltyWeb.Redeem_Offer offer in response.redeemOffers)
                        {
                            // Offers with a status id of zero or less are logged as rejected. The
                            // coupons removed below come from DeactivateOnLineBarCodes, not from
                            // this log loop.
                            if (offer.status != null && offer.status.statusId <= 0)
                            {
                                Logger.Log.InfoFormat("Online coupon rejected: {0}, statusId={1}, name={2}, description={3}",
                                    offer.subjectOfferCode,
                                    offer.status.statusId,
                                    offer.status.name,
                                    offer.status.description);
                            }
                        }
                    }
                    // The unused-barcode printout is skipped when JE_SCO is set. In that mode the
                    // rejected codes are collected in rejectedOnlineCoupons instead.
                    if (!Albeno.Pos.SCO.Configuration.JE_SCO)
                    {
                        ILoyaltySuperCardRedeemOffer.PrintUnusedBarCodes(host, this.fiscal);
                    }
                    var deactivatedCodes = ILoyaltySuperCardRedeemOffer.DeactivateOnLineBarCodes(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons);
                    foreach (string barcodeCode in deactivatedCodes)
                    {
                        // Each deactivated code goes through OnDeactivateCoupon, which also
                        // removes it from BarcodeCoupons, so the next round's
                        // BarCodesDiscountOnLine no longer sees it.
                        OnDeactivateCoupon(barcodeCode, ReceiptItemStatusType.Coupon);
                        if (Albeno.Pos.SCO.Configuration.JE_SCO)
                        {
                            this.rejectedOnlineCoupons.Add(barcodeCode);
                        }
                    }

                    ILoyaltySuperCardRedeemOffer.Deactivate(true);
                    // The preview is rebuilt so the totals no longer include the discounts of the
                    // removed coupons before the second round or the payment.
                    ReceiptDraftBuilder(BillClosingType.NormalPreview);
                }
            }
        }

        /// <summary>
        /// Adds the packaging lines that the packaging logic derives from the current receipt
        /// items. Called at the start of the card and cash buttons so totals include them.
        /// </summary>
        private void AddPackages()
        {
            IList<CoverItems> covers = packaging.GetCovers(receiptsMaster.Receipt.Items);
            if (covers != null && covers.Count > 0)
            {
                // Receipt recovery logging is switched off while the automatic lines are recorded
                // and back on afterwards. This runs only when there is at least one cover.
                receiptsMaster.SetAllowReceiptRecoverLog(false);
                foreach (CoverItems item in covers)
                {
                    // CountNotAccepted is zeroed on the source line before its packaging line is
                    // recorded through OnRecord with the final flag true.
                    item.ReceiptItem.CountNotAccepted = decimal.Zero;
                    logOnPos.ActionLog("[INFO] [AUTO_KAUCIJA]: " + item.Record.Fiscal.Name + item.Count.ToString(), 27, ILogOnPosType.MLP_ITEM_AUTO_COVER_INPUT);
                    OnRecord(item.Record, item.ReceiptItem, item.Count, true);
                }
                receiptsMaster.SetAllowReceiptRecoverLog(true);
            }
        }

        /// <summary>
        /// Runs only when packaging is a PackagingDialog. It removes every receipt line whose
        /// packaging status is not None and logs each removal.
        /// </summary>
        private void RemovePackages()
        {
            if (!(packaging is PackagingDialog))
            {
                return;
            }
            // The lines to remove are first copied into a separate collection so that RemoveItem
            // does not change the collection being enumerated.
            ReceiptItemCollection receiptItemCollection = new ReceiptItemCollection();
            foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
            {
                if (item.ReceiptItemPackagingStatusType != ReceiptItemPackagingStatusType.None)
                {
                    receiptItemCollection.Add(item);
                }
            }
            if (receiptItemCollection.Count == 0)
            {
                return;
            }
            foreach (ReceiptItem removeItem in receiptItemCollection)
            {
                receiptsMaster.RemoveItem(removeItem);
                logOnPos.ActionLog("[INFO] [AUTO_KAUCIJA_BRISANJE]: " + removeItem.Fiscal.Name + removeItem.Count.ToString(),
                    28, ILogOnPosType.MLP_ITEM_AUTO_COVER_DELETE);
            }
        }

        /// <summary>
        /// Closes the bill by cash. A positive total runs the checks and either hands over to
        /// PerformPayments or switches the form to cash entry. A zero or negative total with items
        /// closes a voided bill, and an empty receipt does nothing.
        /// </summary>
        private void buttonCash_Clicked(object sender, EventArgs e)
        {
            // In TrainingLite mode with active receipt modifiers, the restriction handler is
            // called with its message and the bill is not closed.
            if (trainingMode == TrainingModeFiscalType.TrainingLite && receiptModifiersManager.IsActive)
            {
                buttonTrainingRestriction_Clicked(sender, new EventArgsOnTraining("Loyalty kartica ne može biti prijavljena u režimu obuke."));
                return;
            }
            this.AddPackages();
            this.logOnPos.ActionLog(
                "[INFO] [GOTOVINA-TASTER]",
                30,
                ILogOnPosType.MLP_CASH_IN
            );

            if (receiptsMaster.Receipt.Total > decimal.Zero)
            {
                // A self-scan receipt of type Mscan whose EnableMScan button has Ptr 897 cannot be
                // paid here. The alert shows the menu steps the user must follow instead.
                if (receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan
                    && buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 897)
                {
                    MessageAlert.Show(this,
                                      "Ukoliko želite da odustanete od provere morate deaktivirati korpu na sledeći način" + System.Environment.NewLine + System.Environment.NewLine +
                                      "- Pritisnite taster [Ostalo\\ Kasa\\ Sken za tren – Završetak računa]" + System.Environment.NewLine +
                                      "- Zatim pritisnite [Sken za tren – Odustani]"
                        );
                    return;
                }
                if ((!host.User.Point.Sector.Cover || Cover()) && (host.User.Point.Sector.Gratis == null || !Gratis()))
                {
                    // When a partner result or a ProfitApp request is pending, payment goes
                    // through buttonPaids_Clicked called with null arguments, and the cash flow
                    // stops.
                    if (partnerProxy.PartnersResultProxy.Result != null || profitAppHelper != ProfitAppRequestType.None)
                    {
                        buttonPaids_Clicked(null, null);
                        return;
                    }
                    this.AddLoyaltyCardValidatorCoupons();
                    // A true result from Card() stops the cash flow after the validator coupons
                    // have been added.
                    if (this.Card())
                    {
                        return;
                    }
                    // The flag passed to the factory is true only when the
                    // EnableDiscountCouponActivation static item equals 2.
                    BarcodeBillDiscountSelectfactory.Create(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, 
                                                            this.host.User.Point.StaticItems.GetInteger(StaticItemType.EnableDiscountCouponActivation) == 2)
                                                          .Select(this);
                    // The cash payment method's Start and Stop bound the total, both inclusive. A
                    // Stop of zero is replaced by decimal.MaxValue, meaning no upper limit. For
                    // example, start 10 and stop 0 reject a total of 5 and accept 1000.
                    if (host.User.Point.LimitCashControl)
                    {
                        PaymentMethod paymentMethod = host.User.Point.Sector.PaymentMethods[host.User.Point.Sector.Cashs.Id];
                        decimal start = paymentMethod.Start;
                        decimal stop = paymentMethod.Stop;
                        if (stop == decimal.Zero)
                        {
                            stop = new decimal(-1, -1, -1, false, 0);
                        }
                        bool totalInRange = receiptsMaster.Receipt.Total >= start && receiptsMaster.Receipt.Total <= stop;
                        if (!totalInRange)
                        {
                            MessageAlert.Show(
                                this,
                                Strings.List[94] + Environment.NewLine + "[" + start.ToString("N2", Formats.Digits.LocalFull) + " - " + stop.ToString("N2", Formats.Digits.LocalFull) + "]");
                            return;
                        }
                    }
                    // Online coupons are checked, then the receipt is modified for a Normal
                    // closing and the end-of-bill promo message is started. This happens before
                    // PerformPayments, so both payment paths see the modified receipt.
                    RedeemOfferCheck();
                    this.receiptModifiersManager.ModifyReceipt(BillClosingType.Normal, this.receiptsMaster.Receipt);
                    OnInitializeBillPromoMessage(PromoMessageOnScreenType.EndOfBill);
                    if (PerformPayments(Keys.None))
                    {
                        return;
                    }
                    // Ptr 3 marks the cash-entry stage. It is set only after PerformPayments has not taken
                    // over, and is reset to 1 if the draft modification fails or the unused-barcode
                    // check is refused.
                    Ptr = 3;
                    // The draft is taken after the modifications above, so its Items.Total is what
                    // the displays and cash header show.
                    Draft draft = receiptsMaster.Draft();

                    Errors bodyModifyError = this.ModifyDraft(draft, BillClosingType.Normal);
                    if (bodyModifyError != null)
                    {
                        // A failed draft modification resets Ptr to 1 and reverses the receipt
                        // modification, leaving the receipt as it was before cash entry.
                        Message.Show(this, Strings.List[0], Strings.List[894], bodyModifyError.Message);
                        Ptr = 1;
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                    }
                    if (!this.CheckUnusedBarcodes(draft))
                    {
                        // Because payment is canceled, we need to ask it again later...
                        this.unusedBarcodesChecked = false;
                        Ptr = 1;
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                    }
                    // The fiscal display shows a label, the live item count (items minus deleted)
                    // left-aligned in 10 characters, and the draft total right-aligned in 10. For
                    // example, 12 items with 2 deleted shows 10.
                    fiscal.Display(
                        String.Format(
                            "{0}{1,-10}{2,10}",
                            Strings.List[118],
                            (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Formats.Digits.Local),
                            draft.Items.Total.ToString("N2", Formats.Digits.LocalFull)
                        )
                    );
                    secondaryDisplay.Display(
                        Strings.List[822].ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Formats.Digits.Local),
                        string.Empty, string.Empty, string.Empty, string.Empty,
                        draft.Items.Total.ToString("N2", Formats.Digits.LocalFull),
                        string.Empty
                    );
                    // The draft total becomes the cash header, and the reset digit pad is handed
                    // to cashMaster so typed digits become the tendered amount. Discount, groups,
                    // shortcuts and both holders are disabled while cash is entered.
                    cashMaster.Header = draft.Items.Total;
                    digitsMaster.OnReset();
                    digitsMaster.Owner = cashMaster;
                    buttonDiscount.Enabled = (groupsMaster.Enabled = (shortcutsMaster.Enabled = (holderFirst.Enabled = (holderSecond.Enabled = false))));
                    return;
                }
            }
            else if (receiptsMaster.Receipt.Items.Count > 0)
            {
                this.logOnPos.ActionLog(
                    "[INFO] [GOTOVINA-TASTER] [STORNO]",
                    30,
                    ILogOnPosType.MLP_CASH_IN_VOIDED
                );

                // When the printer's zero-print flag is off or the sector ZeroPrint is 0, the
                // draft goes straight to host.Draft instead of CloseBill. Users holding right 18
                // confirm with a prompt; others must get right 18 granted through RightsUser.
                if (!this.fiscal.FlagZeroPrint || host.User.Point.Sector.ZeroPrint == 0)
                {
                    if ((bool)host.User.Rights[18])
                    {
                        if (!Permit.Show(this, Strings.List[88], Strings.List[89]))
                        {
                            return;
                        }
                    }
                    else if (RightsUser(18, Strings.List[194]) <= 0)
                    {
                        return;
                    }

                    Draft draftZeroTotal = receiptsMaster.Draft();
                    // The third argument is true only in TrainingLite mode, and a success hands
                    // the draft to OnDraft before the controls are reset.
                    Errors errorsZeroTotal = host.Draft(draftZeroTotal, false, trainingMode == TrainingModeFiscalType.TrainingLite, null);

                    if (errorsZeroTotal == null)
                    {
                        OnDraft(draftZeroTotal);
                        ResetControls();
                    }
                    else
                    {
                        Message.Show(this, Strings.List[0], Strings.List[87], Strings.List[errorsZeroTotal.Ptr]);
                    }
                    return;
                }
                // In zero-print mode, users holding right 18 are asked to confirm only when
                // ZeroPrint equals 1.
                if ((bool)host.User.Rights[18])
                {
                    if (host.User.Point.Sector.ZeroPrint == 1 && !Permit.Show(this, Strings.List[88], Strings.List[89]))
                    {
                        return;
                    }
                }
                else if (RightsUser(18, Strings.List[194]) <= 0)
                {
                    return;
                }
                // The draft gets an empty payment collection, since nothing is paid, and the
                // free-gift selection is attached before closing.
                Draft draft = receiptsMaster.Draft();
                draft.Payments = new PaymentCollection();
                Errors errors = null;
                bool blocked = false;
                draft.GiftFree = FreeGift();

                // CloseBill returns 0 on success; any other value is used as a string index, with
                // negatives negated, so -5 shows Strings.List[5]. Negative results also log the
                // draft and end by closing the form unless blocked is set. A result of 349 offers
                // a reset.
                int bill = CloseBill(draft, false, false, ref blocked, ref errors);
                if (bill == 0)
                {
                    OnDraft(draft);
                    ResetControls();
                    return;
                }
                Message.Show(
                    this,
                    Strings.List[0],
                    Strings.List[87], Strings.List[bill < 0 ? -bill : bill] + (errors != null ? "\n" + errors.Message : string.Empty)
                );
                if (bill < 0)
                {
                    Logs(draft, "ptr-05");
                }
                if (bill == 349 && Permit.Show(this, Strings.List[340], Strings.List[341]))
                {
                    ResetControls();
                }
                // A blocked close resets the draft and returns before the negative-result Close,
                // so the form stays open.
                if (blocked)
                {
                    OnDraftReset();
                    return;
                }
                if (bill < 0)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Does nothing unless the status is Coupon, so callers may pass any line. It deactivates
        /// the barcode in the modifiers, removes it from BarcodeCoupons, voids the non-item lines
        /// carrying it, writes a recovery record and repaints the receipt.
        /// </summary>
        private void OnDeactivateCoupon(string barcode, ReceiptItemStatusType ItemStatusType)
        {
            if (ItemStatusType == ReceiptItemStatusType.Coupon)
            {
                this.receiptModifiersManager.Deactivate(barcode);
                this.receiptsMaster.Receipt.BarcodeCoupons.Remove(barcode);
                this.receiptsMaster.VoidNonItems(barcode, ReceiptItemStatusType.Coupon);
                Host.ReceiptRecover(0L,
                                    String.Empty,
                                    String.Empty,
                                    String.Empty,
                                    0,
                                    22,
                                    host.ConnectionString, -1);
                receiptsMaster.Invalidate();
            }
        }

        /// <summary>
        /// Writes a recovery record with the barcode for every coupon line whose User is 0. It runs
        /// after a delete so the recovery log reflects the remaining coupons.
        /// </summary>
        private void RefreshLogCoupon()
        {
            foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
            {
                if (item.ItemStatusType == ReceiptItemStatusType.Coupon
                    && item.User == 0)
                {
                    Host.ReceiptRecover(0L,
                                        String.Empty,
                                        item.Fiscal.BarKod,
                                        String.Empty,
                                        0,
                                        13,
                                        host.ConnectionString, -1);
                }
            }
        }
        
        /// <summary>
        /// Deletes the selected line. Gift-card lines are refused, coupon lines are deactivated
        /// first, and Kpos lines release the Kpos2 stick instead of deleting one line. The preview
        /// is rebuilt at the end in every case except no selection and gift cards.
        /// </summary>
        private void buttonDelete_Clicked(object sender, EventArgs e)
        {
            if (receiptsMaster.Current == -1)
            {
                return;
            }

            ReceiptItem receiptItem = this.receiptsMaster.Receipt.Items[this.receiptsMaster.Current];
            if (receiptItem.AdditionalDataOnReceiptItem != null &&
                receiptItem.AdditionalDataOnReceiptItem.AdditionalDataOnReceiptItemType ==
                AdditionalDataOnReceiptItemType.GiftCard)
            {
                MessageAlert.Show(this, Strings.List[747]);
                return;
            }
            // The coupon is deactivated before the rights checks below, so it stays deactivated
            // even if the delete itself is then refused.
            OnDeactivateCoupon(receiptItem.Fiscal.BarKod, receiptItem.ItemStatusType);
            this.RefreshLogCoupon();
            if (receiptItem.Kpos)
            {
                // The release needs confirmation and right 4, either held by the current user or
                // granted through a prompt. Any exception from the release is shown as a message
                // and the controls are not reset.
                if (Permit.Show(this, Strings.List[367], Strings.List[236]) && (host.User.Rights.Contains(4) && (bool)host.User.Rights[4] || this.RightsUser(4, Strings.List[40]) > 0))
                {
                    try
                    {
                        this.host.Kpos2.Release(this.host.User.Point.Sector.Unit.Ptr, this.host.User.Ptr, this.host.User.Point.Sector.Unit.Lang, this.receiptsMaster.Receipt.Kpos2.Stick.Target.Ptr, this.host.PosNumber);
                        this.ResetControls();
                    }
                    catch (Exception exception)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[329], exception.Message);
                    }
                }
            }
            else
            {
                // A line with a Pair index inside the item list needs two free lines, since its
                // pair is affected as well; otherwise it needs one. For example, Pair -1 gives 1,
                // Pair 3 with 5 items gives 2, and Pair 5 with 5 items gives 1.
                int linesNeeded = (receiptItem.Pair <= -1 || receiptItem.Pair >= this.receiptsMaster.Receipt.Items.Count ? 1 : 2);
                // When AddsFree cannot take the void lines, the only way out is to void the whole
                // receipt. That requires confirmation and right 18.
                if (receiptsMaster.AddsFree < linesNeeded)
                {
                    if (Permit.Show(this, Strings.List[82], Strings.List[236]) && RightsUser(18, Strings.List[194]) > 0)
                    {
                        logOnPos.ActionLog(
                            "[INFO] [STORNO SVI...MAX BROJ STAVKI]",
                            23,
                            ILogOnPosType.MLP_ITEM_VOID_ALL
                        );
                        ResetControls();
                    }
                }
                else
                {
                    int user = host.User.Ptr;
                    // Deleting the last entered, unpaired line is allowed to a user holding right
                    // 4, or to a user granted right 1. Any other line always needs a right-4
                    // prompt, even when the current user holds that right.
                    if (receiptsMaster.Current == receiptsMaster.LastCurrent && linesNeeded == 1)
                    {
                        if (host.User.Rights.Contains(4) && (bool)host.User.Rights[4])
                        {
                            receiptsMaster.Delete(user, logOnPos);
                        }
                        else
                        {
                            user = RightsUser(1, Strings.List[201]);
                            if (user > 0)
                            {
                                receiptsMaster.Delete(user, logOnPos);
                            }
                        }
                    }
                    else
                    {
                        user = RightsUser(4, Strings.List[40]);
                        if (user > 0)
                        {
                            receiptsMaster.Delete(user, logOnPos);
                        }
                    }
                }
                // Modifiers are reversed after any delete attempt on a non-Kpos line, whether or
                // not the delete went ahead.
                this.receiptModifiersManager.Reverse();
            }
            ReceiptDraftBuilder(BillClosingType.NormalPreview, true, false);
        }

        /// <summary>
        /// Validates the online deposit update first. An error with a message shows it, and an
        /// error with an empty message aborts silently. After right 13 is granted, the deposit
        /// dialog is started and shown; an error from Start is shown instead of the dialog.
        /// </summary>
        public void buttonDeposit_Clicked(object sender, EventArgs e)
        {
            IOnLineDepositUpdate onLineDepositUpdate = OnLineDepositUpdateFactory.Create(this.host, this.fiscal, this);

            Errors fsErrors = onLineDepositUpdate.Validate();
            if (fsErrors != null)
            {
                if (!string.IsNullOrEmpty(fsErrors.Message))
                {
                    MessageAlert.Show(this, fsErrors.Message);
                }
                return;
            }

            int user = 0;
            // user receives whoever granted right 13, and the deposit is recorded under that
            // user.
            if ((user = this.RightsUser(13, Strings.List[111])) > 0)
            {
                Deposits deposit = new Deposits(this.host, this.fiscal, user);
                Errors errors = deposit.Start();
                if (errors == null)
                {
                    deposit.ShowDialog(this);
                    return;
                }
                Message.Show(this, Strings.List[2], Strings.List[0], errors.Message);
            }
        }
    }
}
