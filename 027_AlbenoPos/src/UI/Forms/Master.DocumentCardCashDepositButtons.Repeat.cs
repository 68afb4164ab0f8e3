using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Services;
using System.Windows;
using System.Windows.Forms;
using Albeno.Commons.Threading;
using Albeno.Displays.Ocd.Client;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.StartLife;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Albeno.Pos.UI.Forms.Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        #region Interface: IDocumentOnReceipt
#if DUPLICATE // buttonDocument_Clicked is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// Albeno.Pos.UI.Forms.Master.buttonDocument_Clicked(System.Object,System.EventArgs)
        /// </summary>
        public void buttonDocument_Clicked(object sender, EventArgs e)
        {
            // An already loaded web-shop document cannot be stacked with another. The user must
            // confirm discarding it, and the receipt is reset before a new import starts.
            if ((documentOnReceipt is DocumentOnReceiptWebShop) && (receiptsMaster.Current != -1))
            {
                if (! Permit.Show(this, Albeno.Pos.UI.Strings.List[884], string.Empty))
                    return;

                documentOnReceipt = new DocumentOnReceiptNone();
                ResetControls();
            }
            secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            // Import is only offered while Ptr is 1. The cash close sets Ptr to 3 and sets it back
            // to 1 when unused barcodes are refused.
            if (Ptr == 1)
            {
                Logger.Log.Debug("Checking deposit with the fiscal printer.");
                Albeno.Pos.Devices.Deposit deposit = new Albeno.Pos.Devices.Deposit();
                if (!host.User.Point.StaticItems.GetBoolean(Albeno.Pos.Hosts.StaticItemType.DisableDepositControl))
                {
                    // Closing is blocked when the deposit query reports errors or the printer
                    // holds less than 1.00 in cash deposit, unless DisableDepositControl is set
                    // for the point.
                    if (fiscal.Deposit(deposit, 0) != null || deposit.Status < 1.00m)
                    {
                        Logger.Log.Warn("There is no at least 1 deposit. Aborting bill closing operation.");
                        Message.Show(this, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[448], null);
                        return;
                    }
                }
                if (RightsUser(20, Albeno.Pos.UI.Strings.List[154]) > 0)
                {
                    if (host.User.Point.Sector.UseGenericDocumentsImport)
                    {
                        // True means the generic flow handled the request, including cancel.
                        // False, the special pro forma choice, falls through to the invoice
                        // import.
                        if (ImportGenericDocument())
                        {
                            return;
                        }
                    }
                    ImportOrExportInvoice();
                }
            }
        }
#endif
#if DUPLICATE // WebShop is built from Master.DocumentCardCashDepositButtons.cs
        private void WebShop(string documentCode)
        {
            IList<long> billOnLines = new List<long>();
            IList<long> billsOnLine = new List<long>();
            Albeno.Pos.Search.ResultCollection resultsBillsToShow = new Albeno.Pos.Search.ResultCollection();
            Albeno.Pos.UI.Forms.Wait idToShow = new Albeno.Pos.UI.Forms.Wait(string.Empty);
            bool ok = true;
            // The loop lets the cashier add several web-shop orders to one receipt. Each pass ends
            // with a Permit asking whether to continue, and a refusal ends the loop.
            while (ok)
            {
                idToShow.Hide();
                idToShow.Close();
                Albeno.Pos.UI.Forms.TextDialog dialog = new Albeno.Pos.UI.Forms.TextDialog(Albeno.Pos.UI.Strings.List[878], Albeno.Pos.UI.Strings.List[457] + " [" + documentCode + "]");
                // Input length is capped at the digit count of long.MaxValue (19), so a typed id
                // can never exceed the width of a long.
                dialog.SetInputLengthRange(1, long.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
                dialog.Password = false;
                long idBill = 0;
                if (dialog.ShowDialog() == DialogResult.Cancel)
                {
                    ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[886], "[" + documentCode + "]");
                }
                else
                {
                    // Non-numeric or overflowing input becomes 0, which is then treated as an
                    // invalid id rather than an exception.
                    try { idBill = Convert.ToInt64(dialog.DialogText); }
                    catch { idBill = 0; }
                    if (idBill == 0)
                        ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[693], Albeno.Pos.UI.Strings.List[886] + Environment.NewLine + "[" + documentCode + "]");
                    else if (billsOnLine.IndexOf(idBill) != -1)
                        ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[887] + Environment.NewLine + string.Format("[{0}] - {1}", documentCode, idBill), Albeno.Pos.UI.Strings.List[886] + Environment.NewLine + "[" + documentCode + "]");
                    else
                    {
                        Albeno.Pos.Search.ResultCollection results = new Albeno.Pos.Search.ResultCollection();
                        Errors errors = host.Basket(results, idBill, documentCode);
                        if (errors != null)
                            ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[879], Albeno.Pos.UI.Strings.List[886] + Environment.NewLine + "[" + documentCode + "]");
                        else
                        {
                            if (Logger.Log.IsDebugEnabled)
                                Logger.Log.DebugFormat("{0} invoices have been found.", results.Count);
                            // This reads the first result before the count is checked. The Errors
                            // check above has to mean at least one result was found.
                            Albeno.Pos.Search.Result result = results[0];
                            // Several matches for one id are not resolved here. The cashier is
                            // told and asked whether to try another id.
                            if (results.Count > 1)
                            {
                                Logger.Log.Debug("More than one invoice have been found. Showing the user invoice choice form.");
                                idToShow.Hide();
                                idToShow.Close();
                                Message.Show(this, Albeno.Pos.UI.Strings.List[0], string.Format("[{0}] - {1}", documentCode, idBill), Albeno.Pos.UI.Strings.List[880]);
                                ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[886], "[" + documentCode + "]");
                            }
                            else
                            {
                                string fiscalCode = string.Empty;
                                // The fiscal code tag is optional, so a missing or empty Tags list
                                // simply shows no code line.
                                try { fiscalCode = result.Tags[0] + Environment.NewLine; }
                                catch { fiscalCode = string.Empty; }
                                if (!Permit.Show(this, string.Format("[{0}-{1}]{2}{3}", documentCode, result.Id, Environment.NewLine, result.Name), string.Format("{0}{1}  {2}", fiscalCode, Albeno.Pos.UI.Strings.List[795], result.Tag)))
                                {
                                    idToShow.Hide();
                                    idToShow.Close();
                                    Logger.Log.DebugFormat("Invoice {0} has been canceled.", result.Name);
                                    ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[886], "[" + documentCode + "]");
                                }
                                else
                                {
                                    if (Logger.Log.IsDebugEnabled)
                                    {
                                        Logger.Log.DebugFormat("Invoice {0} has been choosen.", result.Name);
                                        Logger.Log.DebugFormat("Retrieving invoice {0}.", result.Ptr);
                                    }
                                    idToShow = Albeno.Pos.UI.Forms.Wait.Show(Albeno.Pos.UI.Strings.List[881] + "....");
                                    Albeno.Pos.Basket basketInQuestion = new Albeno.Pos.Basket();
                                    errors = host.Basket(basketInQuestion, result.Ptr);
                                    if (errors != null)
                                    {
                                        Logger.Log.Warn("An error occured while attempting to retrieve invoice.");
                                        idToShow.Hide();
                                        idToShow.Close();
                                        Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[147], errors.Message);
                                        ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[886], "[" + documentCode + "]");
                                    }
                                    else
                                    {
                                        foreach (Albeno.Pos.Basket.Item workableInBasket in basketInQuestion.Items)
                                            Record(1, workableInBasket.Ptr, null, workableInBasket.Count, workableInBasket);
                                        resultsBillsToShow.Add(new Albeno.Pos.Search.Result(1, 1, documentCode, "", result.Ptr, DateTime.Now));
                                        // The typed id goes to the duplicate check list and the
                                        // internal document pointer goes to the link, so both
                                        // lists grow together, one entry per loaded order.
                                        billsOnLine.Add(idBill);
                                        billOnLines.Add(result.Ptr);
                                        ok = Permit.Show(this, Albeno.Pos.UI.Strings.List[886], "[" + documentCode + "]");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The link is built even when no order was loaded. In that case both lists are empty
            // and the join shows nothing.
            IWposDocument2ReceiptLink wPos2PcPosLink = new WposDocument2ReceiptLink(
                                host.User.Point.Sector.Id.ToString(),
                                host.PosNumber.ToString(),
                                host.User.Point.Receipt.ToString(),
                                host.User.Ptr,
                                "{1}-{2}",
                                new GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode));
            string billsOnLineDisplay = string.Join(",", billsOnLine);
            PermitDialog permitInLoading = new PermitDialog(this, Albeno.Pos.UI.Strings.List[882] + Environment.NewLine + billsOnLineDisplay, Albeno.Pos.UI.Strings.List[883] + Environment.NewLine + string.Format("[{0}]", documentCode));
            documentOnReceipt = new DocumentOnReceiptWebShop(billOnLines, wPos2PcPosLink, host, permitInLoading);
            receiptsMaster.Context.SetSource(resultsBillsToShow, host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableDocReferenceWebShopProformaInvoice) == 1);
            idToShow.Hide();
            idToShow.Close();
            ReceiptDraftBuilder(Albeno.Pos.Discounts.BillClosingType.NormalPreview);
        }
#endif
#if DUPLICATE // ImportGenericDocument is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// Imports a generic document.
        /// </summary>
        private bool ImportGenericDocument()
        {
            Albeno.Pos.UI.Forms.GenericDocumentChoice dialogToShow = new Albeno.Pos.UI.Forms.GenericDocumentChoice(456, host.User.Point.Sector.ImportDocumentAlphaCodes);
            dialogToShow.AddSpecial("PROFAKTURA", Albeno.Pos.UI.Strings.List[154].ToUpper());
            dialogToShow.ShowDialog();
            switch (dialogToShow.Result)
            {
                case ThreeStateResultType.Cancel:
                    {
                        return true;
                    }
                case ThreeStateResultType.Special:
                    {
                        return false;
                    }
                default:
                    {
                        // Codes listed for the web shop take the interactive multi-order flow. All
                        // other codes load a single document from the server.
                        foreach(string codesUsed in host.User.Point.Sector.ImportDocumentAlphaCodesWebShop)
                            if (codesUsed == dialogToShow.SelectedCode)
                            {
                                WebShop(dialogToShow.SelectedCode);
                                return true;
                            }

                        Albeno.Pos.UI.Forms.TextDialog idDialogToShow = new Albeno.Pos.UI.Forms.TextDialog(string.Format("{0} {1}", Albeno.Pos.UI.Strings.List[455], dialogToShow.SelectedCode), Albeno.Pos.UI.Strings.List[457]);
                        idDialogToShow.SetInputLengthRange(1, long.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
                        idDialogToShow.Password = false;
                        if (idDialogToShow.ShowDialog() == DialogResult.Cancel)
                        {
                            return true;
                        }
                        if (host.Server == null)
                        {
                            Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[456], Albeno.Pos.UI.Strings.List[458]);
                            return true;
                        }
                        // DialogText is converted before the wait window opens. The dialog only
                        // bounds the length, so non-digit or overflowing input is refused here.
                        long idDocument;
                        if (!long.TryParse(idDialogToShow.DialogText, out idDocument))
                        {
                            Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[456], Albeno.Pos.UI.Strings.List[693]);
                            return true;
                        }
                        Albeno.Pos.UI.Forms.Wait pleaseWait = Albeno.Pos.UI.Forms.Wait.Show(Albeno.Pos.UI.Strings.List[456]);
                        IDictionary<int, decimal> quantities = new Dictionary<int, decimal>();
                        Albeno.Pos.Search.ResultCollection searchResult = new Albeno.Pos.Search.ResultCollection();
                        Errors errorsResults = host.Server.GetDocument(searchResult, quantities, (int)host.User.Point.Sector.Unit.Ptr, dialogToShow.SelectedCode, idDocument);
                        if (errorsResults != null)
                        {
                            pleaseWait.Close();
                            Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[456], errorsResults.Message);
                            return true;
                        }
                        // Quantities are keyed by item pointer, so each item arrives as one summed
                        // line.
                        foreach (KeyValuePair<int, decimal> quantity in quantities)
                            Record(1, quantity.Key, null, quantity.Value, new BasketToItemsBlank());
                        pleaseWait.Close();
                        receiptsMaster.Context.SetSource(searchResult);
                        ReceiptDraftBuilder(Albeno.Pos.Discounts.BillClosingType.NormalPreview);
                        return true;
                    }
            }
        }
#endif
        #endregion
        #region Interface: IPartnersPerformer IDiscountItemExtension
#if DUPLICATE // buttonCard_Clicked is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// Albeno.Pos.UI.Forms.Master.buttonCard_Clicked(System.Object,System.EventArgs)
        /// </summary>
        public void buttonCard_Clicked(object sender, EventArgs e)
        {
            // Loyalty cards cannot be registered while a START LIFE card is active on the receipt.
            if(cardInfoStartLife.Buffer != null)
            {
                MessageAlert.Show(this, "START LIFE kartica lojalnosti AKTIVNA, opcija nije dostupna.");
                return;
            }
            // With no receipt open the button inserts a user card instead, which needs a card
            // reader, configured user cards and right 16.
            if (receiptsMaster.Current == -1)
            {
                if (host.Carder != null && host.User.Point.Sector.UserCards != null && host.User.Rights.Contains(16))
                {
                    ICardInsert cardInserter = new CardInsertFactory().Create(host, this);
                    cardInserter.Insert(fiscal);
                }
            }
            else
            {
                // Deposit packaging is added before the total is checked, so bottle deposits count
                // toward the amount being closed.
                AddPackages();
                if (receiptsMaster.Receipt.Total > 0)
                {
                    if (!host.User.Point.Sector.Cover || Cover())
                    {
                        if (host.User.Point.Sector.Gratis == null || !Gratis())
                        {
                            // The buffer is cleared while the card dialogs run and restored to
                            // this form afterwards, so input is routed away from the form during
                            // the dialog.
                            buffer = null;
                            // An active loyalty modifier must be withdrawn and its card effects
                            // reversed before another card is registered, because the two cannot
                            // apply at once.
                            if (receiptModifiersManager.IsActive)
                            {
                                if (false == Permit.Show(this, Albeno.Pos.UI.Strings.List[421], Albeno.Pos.UI.Strings.List[425])) {
                                  buffer = this;
                                  return;
                                }
                                DeactivateLoyalty();
                                ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                            }
                            if (host.Carder != null && host.Carder.Alter)
                            {
                                Albeno.Pos.UI.Forms.CardsAlter cards = Albeno.Pos.UI.Forms.CardsAlter.Show(this, host, Albeno.Pos.UI.Forms.Base.Touch);
                                Refresh();
                                switch (cards.DialogResult)
                                {
                                    case DialogResult.Abort:
                                        {
                                            Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[161], Albeno.Pos.UI.Strings.List[162]);
                                            break;
                                        }
                                    case DialogResult.OK:
                                        {
                                            Card(System.Guid.Empty, cards.Buffer, cards.Manual);
                                            break;
                                        }
                                }
                            } else {
                                Albeno.Pos.UI.Forms.Cards cards = Albeno.Pos.UI.Forms.Cards.Show(this);
                                Refresh();
                                switch (cards.DialogResult)
                                {
                                    case DialogResult.Abort:
                                        {
                                            Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[161], Albeno.Pos.UI.Strings.List[162]);
                                            break;
                                        }
                                    case DialogResult.OK:
                                        {
                                            Card(cards.Card, null, false);
                                            break;
                                        }
                                }
                            }
                            buffer = this;
                        }
                    }
                }
            }
        }
#endif
        #endregion
        #region Checking Unused Barcodes
#if DUPLICATE // CheckUnusedBarcodes is built from Master.DocumentCardCashDepositButtons.cs
        private bool CheckUnusedBarcodes(Draft draft)
        {
            if (draft.UnusedBarcodes.Count == 0)
                return true;
            // The choice is asked once per close. Later calls reuse it, and a refusal also
            // deactivates the super card redeem offer each time.
            if (unusedBarcodesChecked)
            {
                if (!unusedBarcodeChoice) 
                    ILoyaltySuperCardRedeemOffer.Deactivate(true);
                return unusedBarcodeChoice;
            }
            Albeno.Pos.UI.Forms.BarcodesNotUsed unusedBarcodesToShow = new Albeno.Pos.UI.Forms.BarcodesNotUsed(draft.UnusedBarcodes);
            unusedBarcodesToShow.ShowDialog(this);
            unusedBarcodesChecked = true;
            unusedBarcodeChoice = unusedBarcodesToShow.DialogResult == DialogResult.OK;
            return unusedBarcodeChoice;
        }
#endif

#if DUPLICATE // RedeemOfferCheck is built from Master.DocumentCardCashDepositButtons.cs
        private void RedeemOfferCheck()
        {
            // The redeem check runs at most twice. It stops early on no response, on a failed
            // response after offline handling, or when every code clears.
            for (int i = 1; i < 3; i++)
            {
                IList<BarCodeDiscountOnLine> barCodeDiscountOnLine = receiptModifiersManager.BarCodesDiscountOnLine(receiptsMaster.Receipt.BarcodeCoupons);
                string transactionCode = barCodeDiscountOnLine.Count > 0 ?
                    WebLoyaltySuperCardConfiguratorHelper.GetTransactionCodeSuperCard(loyaltyCardValidator, host.User.Point.Sector.Id, host.PosNumber,
                    host.User.Point.Receipt, receiptsMaster.Receipt.Items[0].Date) : string.Empty;
                ILoyaltySuperCardRedeemOffer.OnLoyaltyCardRedeemOfferResponse(barCodeDiscountOnLine, loyaltyCardValidator, transactionCode);
                if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse == null)
                    return;
                if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse != null && !ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.IsOK)
                {
                    ILoyaltySuperCardRedeemOffer.PrintUnusedBarCodesOffLine(host, fiscal, barCodeDiscountOnLine);
                    ILoyaltySuperCardRedeemOffer.DeactivateOnLineBarCodesOffLine(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, barCodeDiscountOnLine);
                    return;
                }
                if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse != null &&
                    ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.IsOK && ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.AllClear)
                    return;
                // When some codes are rejected online, they are printed and deactivated and the
                // offer is dropped. The second pass then re-queries with the reduced coupon set.
                if (ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse != null && !ILoyaltySuperCardRedeemOffer.LoyaltyCardRedeemOfferResponse.AllClear)
                {
                    ILoyaltySuperCardRedeemOffer.PrintUnusedBarCodes(host, fiscal);
                    ILoyaltySuperCardRedeemOffer.DeactivateOnLineBarCodes(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons);
                    ILoyaltySuperCardRedeemOffer.Deactivate(true);
                }
            }
        }
#endif
    
        #endregion

#if DUPLICATE // AddPackages is built from Master.DocumentCardCashDepositButtons.cs
        private void AddPackages()
        {
            IList<Albeno.Pos.UI.Forms.CoverItems> covers = packaging.GetCovers(receiptsMaster.Receipt.Items);
            if(covers != null && covers.Count > 0)
            {
                // Recovery logging is switched off while deposit lines are added automatically and
                // switched back on after, so automatic lines are not logged as manual entries.
                receiptsMaster.SetAllowReceiptRecoverLog(false);
                foreach (Albeno.Pos.UI.Forms.CoverItems cover in covers)
                {
                    // CountNotAccepted is cleared before recording so the full cover count is
                    // accepted.
                    cover.ReceiptItem.CountNotAccepted = 0;
                    logOnPos.ActionLog("[INFO] [AUTO_KAUCIJA]: " + cover.Record.Fiscal.Name + cover.Count.ToString(), 27, ILogOnPosType.MLP_ITEM_AUTO_COVER_INPUT);
                    OnRecord(cover.Record, cover.ReceiptItem, cover.Count, true);
                }
                receiptsMaster.SetAllowReceiptRecoverLog(true);
            }
        }
#endif

#if DUPLICATE // RemovePackages is built from Master.DocumentCardCashDepositButtons.cs
        private void RemovePackages()
        {
            // Automatic deposit removal applies only when packaging is the dialog kind. Otherwise
            // nothing is removed.
            if (!(packaging is PackagingDialog))
                return;
            // Lines are gathered first and removed afterwards, because removing while enumerating
            // Items would break the enumeration.
            Albeno.Pos.UI.Forms.ReceiptItemCollection receiptItemCollection = new Albeno.Pos.UI.Forms.ReceiptItemCollection();
            foreach (ReceiptItem receiptItem in receiptsMaster.Receipt.Items)
            {
                if (receiptItem.ReceiptItemPackagingStatusType != Albeno.Pos.UI.Forms.ReceiptItemPackagingStatusType.Item)
                    receiptItemCollection.Add(receiptItem);
            }
            if (receiptItemCollection.Count == 0)
                return;
            foreach (ReceiptItem receiptItem in receiptItemCollection)
            {
                receiptsMaster.RemoveItem(receiptItem);
                logOnPos.ActionLog("[INFO] [AUTO_KAUCIJA_BRISANJE]: " + receiptItem.Fiscal.Name + receiptItem.Count.ToString(), 28, ILogOnPosType.MLP_ITEM_AUTO_COVER_DELETE);
            }
        }
#endif
#region Interface: ICashInsert
#if DUPLICATE // buttonCash_Clicked is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// Albeno.Pos.UI.Forms.Master.buttonCash_Clicked(System.Object,System.EventArgs)
        /// </summary>
        private void buttonCash_Clicked(object sender, EventArgs e)
        {
            // Training mode refuses closing while a loyalty card is active, so loyalty data is not
            // produced by training receipts.
            if (trainingMode == TrainingModeFiscalType.TrainingLite && receiptModifiersManager.IsActive)
            {
                buttonTrainingRestriction_Clicked(sender, new EventArgsOnTraining("Loyalty kartica ne može biti prijavljena u režimu obuke."));
                return;
            }
            AddPackages();
            logOnPos.ActionLog("[INFO] [GOTOVINA-TASTER]", 30, ILogOnPosType.MLP_CASH_IN);
            if (receiptsMaster.Receipt.Total > 0)
            {
                // A receipt in an mScan basket cannot be closed in cash while the scan check
                // button is active. The basket must be deactivated first.
                if (receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan
                    && buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 897)
                {
                    MessageAlert.Show(this, "Ukoliko želite da odustanete od provere morate deaktivirati korpu na sledeći način" + Environment.NewLine + Environment.NewLine +
                      "- Pritisnite taster [Ostalo\\ Kasa\\ Sken za tren – Završetak računa]" + Environment.NewLine +
                      "- Zatim pritisnite [Sken za tren – Odustani]");
                    return;
                }
                if (!host.User.Point.Sector.Cover || Cover())
                {
                    if (host.User.Point.Sector.Gratis == null || !Gratis())
                    {
                        // A pending partner result or ProfitApp request sends the receipt to the
                        // paid-items flow instead of the cash close.
                        if (partnerProxy.PartnersResultProxy.Result == null && profitAppHelper == ProfitAppRequestType.none)
                        {
                            AddLoyaltyCardValidatorCoupons();
                            // True from Card means the card step took over the flow, so closing
                            // stops here.
                            if (Card())
                                return;
                            Albeno.Pos.Discounts.BarcodeBillDiscountSelectfactory.Create(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableDiscountCouponActivation) == 2).Select(this);
                            
                            if (host.User.Point.LimitCashControl)
                            {
                                Albeno.Pos.Hosts.PaymentMethod paymentmethod = host.User.Point.Sector.PaymentMethods[host.User.Point.Sector.Cashs.Id];
                                decimal start = paymentmethod.Start;
                                decimal stop = paymentmethod.Stop;
                                if (stop == 0.0m)
                                {
                                    // A zero Stop means no upper cash limit: this constructs
                                    // decimal.MaxValue (79228162514264337593543950335), so any
                                    // total at or above Start passes. Example: Start 0, Stop 0,
                                    // total 1,250.00 is accepted.
                                    stop = new decimal(-1, -1, -1, false, 0);
                                }
                                // Both bounds are inclusive. With Start 10.00 and Stop 500.00, a
                                // total of exactly 500.00 may close in cash and 500.01 is refused
                                // with the range shown.
                                bool check = (receiptsMaster.Receipt.Total >= start) && (receiptsMaster.Receipt.Total <= stop);
                                if (!check)
                                {
                                    MessageAlert.Show(this, new StringBuilder()
                                        .Append(Albeno.Pos.UI.Strings.List[94]).AppendLine()
                                        .Append('[')
                                        .Append(start.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull))
                                        .Append(" - ")
                                        .Append(stop.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull))
                                        .Append(']')
                                        .ToString());
                                    return;
                                }
                            }
                            RedeemOfferCheck();
                            receiptModifiersManager.ModifyReceipt(Albeno.Pos.Discounts.BillClosingType.Normal, receiptsMaster.Receipt);
                                OnInitializeBillPromoMessage(PromoMessageOnScreenType.EndOfBill);
                            // PerformPayments returns true when it finished the close itself. Otherwise the
                            // cash entry screen is prepared.
                            if (true != PerformPayments(Keys.None))
                            {
                                Draft draft = null;
                                Ptr = 3;
                                draft = receiptsMaster.Draft();
                                Errors errorsResults = ModifyDraft(draft, Albeno.Pos.Discounts.BillClosingType.Normal);
                                if (errorsResults != null)
                                {
                                    Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[894], errorsResults.Message);
                                    Ptr = 1;
                                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                    return;
                                }
                                if (!CheckUnusedBarcodes(draft))
                                {
                                    unusedBarcodesChecked = false;
                                    Ptr = 1;
                                    // Refusing unused barcodes reverses the receipt discounts and
                                    // resets the once-per-close flag, so the next attempt asks
                                    // again.
                                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                                    return;
                                }
                                fiscal.Display(string.Format("{0}{1,-10}{2,10}", Albeno.Pos.UI.Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), draft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                                secondaryDisplay.Display(Albeno.Pos.UI.Strings.List[822].ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), string.Empty, string.Empty, string.Empty, string.Empty, draft.Items.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), string.Empty);
                                // Total input is disabled and the digit pad is tied to cash entry
                                // until payment ends.
                                cashMaster.Header = draft.Items.Total;
                                digitsMaster.OnReset();
                                digitsMaster.Owner = cashMaster;
                                buttonDiscount.Enabled = groupsMaster.Enabled = shortcutsMaster.Enabled = holderFirst.Enabled = holderSecond.Enabled = false;
                            }
                            return;
                        }
                        buttonPaids_Clicked(null, null);
                    }
                }
            }
            else if (receiptsMaster.Receipt.Items.Count > 0)
            {
                logOnPos.ActionLog("[INFO] [GOTOVINA-TASTER] [STORNO]", 30, ILogOnPosType.MLP_CASH_IN_VOIDED);
                // When zero-total receipts are not printed, the receipt is voided as a draft.
                // Otherwise it is printed fiscally as a zero bill.
                if ((!fiscal.FlagZeroPrint) || (host.User.Point.Sector.ZeroPrint == 0))
                {
                    if (((bool)host.User.Rights[18]))
                    {
                        
                        if (!Permit.Show(this, Albeno.Pos.UI.Strings.List[88], Albeno.Pos.UI.Strings.List[89]))
                            return;
                    }
                    else if (RightsUser(18, Albeno.Pos.UI.Strings.List[194]) == 0)
                        return;
                    Draft draft = receiptsMaster.Draft();
                    Errors errors = host.Draft(draft, false, trainingMode == TrainingModeFiscalType.TrainingLite, null);
                    if (errors == null)
                    {
                        OnDraft(draft);
                        ResetControls();
                    }
                    else
                        Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[87], Albeno.Pos.UI.Strings.List[errors.Ptr]);
                }
                else
                {
                    if (((bool) host.User.Rights[18]))
                    {
                        // ZeroPrint 1 asks for confirmation even for users who hold right 18.
                        if (host.User.Point.Sector.ZeroPrint == 1 && !Permit.Show(this, Albeno.Pos.UI.Strings.List[88], Albeno.Pos.UI.Strings.List[89]))
                            return;
                    }
                    else if (RightsUser(18, Albeno.Pos.UI.Strings.List[194]) == 0)
                        return;
                    Draft draft = receiptsMaster.Draft();
                    draft.Payments = new PaymentCollection();
                    Errors errors = null;
                    bool tiny = false;
                    draft.GiftFree = FreeGift();
                    int taxNotFake = CloseBill(draft, false, false, ref tiny, ref errors);
                    if (taxNotFake == 0)
                    {
                        OnDraft(draft);
                        ResetControls();
                    }
                    else
                    {
                        // A negative code signals a printer-level failure. Its absolute value
                        // indexes the message, the draft is logged and the form closes unless the
                        // receipt was only partly printed.
                        Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[87], Albeno.Pos.UI.Strings.List[taxNotFake < 0 ? -(taxNotFake) : taxNotFake] + (errors != null ? "\n" + errors.Message : string.Empty));
                        if (taxNotFake < 0)
                            Logs(draft, "ptr-05");
                        // Code 349 lets the cashier reset the receipt after confirmation.
                        if ((taxNotFake == 349) && Permit.Show(this, Albeno.Pos.UI.Strings.List[340], Albeno.Pos.UI.Strings.List[341]))
                            ResetControls();
                        if (tiny)
                            OnDraftReset();
                        else if (taxNotFake < 0)
                            Close();
                    }
                }
            }
        }
#endif
        #endregion
#if DUPLICATE // OnDeactivateCoupon is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// OnDeactivateCoupon
        /// </summary>
        private void OnDeactivateCoupon(string barcode, Albeno.Pos.UI.Forms.ReceiptItemStatusType ItemStatusType)
        {
            if (ItemStatusType == ReceiptItemStatusType.Coupon)
            {
                receiptModifiersManager.Deactivate(barcode);
                receiptsMaster.Receipt.BarcodeCoupons.Remove(barcode);
                receiptsMaster.VoidNonItems(barcode, ReceiptItemStatusType.Coupon);
                // Recovery record 22 marks the coupon deactivation, so a recovered receipt does
                // not restore the coupon.
                Albeno.Pos.Hosts.Host.ReceiptRecover(0L, string.Empty, string.Empty, string.Empty, 0.00m, 22, host.ConnectionString, -1);
                receiptsMaster.Invalidate();
            }
        }
#endif
#if DUPLICATE // RefreshLogCoupon is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// Albeno.Pos.UI.Forms.Master.RefreshLogCoupon
        /// </summary>
        private void RefreshLogCoupon()
        {
            foreach (ReceiptItem receiptItem in receiptsMaster.Receipt.Items)
            {
                // Only coupons not entered by a user (User 0) are re-logged, with record 13
                // carrying the barcode.
                if (receiptItem.ItemStatusType == ReceiptItemStatusType.Coupon && receiptItem.User == 0)
                    Albeno.Pos.Hosts.Host.ReceiptRecover(0L, string.Empty, receiptItem.Fiscal.BarKod, string.Empty, 0.0m, 13, host.ConnectionString, -1);
            }
        }
#endif
#if DUPLICATE // buttonDelete_Clicked is built from Master.DocumentCardCashDepositButtons.cs
        /// <summary>
        /// Albeno.Pos.UI.Forms.Master.buttonDelete_Clicked(System.Object,System.EventArgs)
        /// </summary>
        private void buttonDelete_Clicked(object sender, EventArgs e)
        {
            if (receiptsMaster.Current == -1)
                return;
            ReceiptItem receiptItem = receiptsMaster.Receipt.Items[receiptsMaster.Current];
            // Loyalty lines are removed through the loyalty flow, not by voiding.
            if (receiptItem.AdditionalDataOnReceiptItem != null && receiptItem.AdditionalDataOnReceiptItem.AdditionalDataOnReceiptItemType == Albeno.Pos.UI.Forms.AdditionalDataOnReceiptItemType.Loyalty)
            {
                MessageAlert.Show(this, Albeno.Pos.UI.Strings.List[747]);
                return;
            }
            OnDeactivateCoupon(receiptItem.Fiscal.BarKod, receiptItem.ItemStatusType);
            RefreshLogCoupon();
            if (receiptItem.Kpos)
            {
                // A Kpos line releases the whole stick target on the server, so it needs
                // confirmation plus right 4.
                if (Permit.Show(this, Albeno.Pos.UI.Strings.List[367], Albeno.Pos.UI.Strings.List[236]) && ((host.User.Rights.Contains(4) && (bool)host.User.Rights[4]) || RightsUser(4, Albeno.Pos.UI.Strings.List[40]) > 0))
                {
                    try
                    {
                        host.Kpos2.Release(host.User.Point.Sector.Unit.Ptr, host.User.Ptr, host.User.Point.Sector.Unit.Lang, receiptsMaster.Receipt.Kpos2.Stick.Target.Ptr, host.PosNumber);
                        ResetControls();
                    }
                    catch (Exception exception1)
                    {
                        Message.Show(this, Albeno.Pos.UI.Strings.List[0], Albeno.Pos.UI.Strings.List[329], exception1.Message);
                    }
                }
            }
            else
            {
                // A paired item counts twice because voiding it also voids its pair, so two free
                // log slots are needed. A Pair of -1, or an index past the end of the list, means
                // the item stands alone and needs one slot.
                int logsArtiqlesRequiredTotal = receiptItem.Pair > -1 && receiptItem.Pair < receiptsMaster.Receipt.Items.Count ? 2 : 1;
                // When the receipt has fewer free slots than this void needs, single voids stop
                // and the only way on is voiding the whole receipt, which needs right 18.
                if (receiptsMaster.AddsFree < logsArtiqlesRequiredTotal)
                {
                    if (Permit.Show(this, Albeno.Pos.UI.Strings.List[82], Albeno.Pos.UI.Strings.List[236]) && RightsUser(18, Albeno.Pos.UI.Strings.List[194]) > 0)
                    {
                        logOnPos.ActionLog("[INFO] [STORNO SVI...MAX BROJ STAVKI]", 23, ILogOnPosType.MLP_ITEM_VOID_ALL);
                        ResetControls();
                    }
                }
                else
                {
                    // This starts as the logged-in user and is replaced by the user who approves
                    // through RightsUser. That approving user is the one passed to Delete.
                    int logsArtiqlesRequired = host.User.Ptr;
                    // Only the last entered, unpaired item may be voided with the weaker right 1.
                    // Any other line, or a paired one, needs right 4, asked here through
                    // RightsUser.
                    if (receiptsMaster.Current == receiptsMaster.LastCurrent && logsArtiqlesRequiredTotal == 1)
                    {
                        if (host.User.Rights.Contains(4) && (bool)host.User.Rights[4])
                            receiptsMaster.Delete(logsArtiqlesRequired, logOnPos);
                        else
                            if ((logsArtiqlesRequired = RightsUser(1, Albeno.Pos.UI.Strings.List[201])) > 0)
                            receiptsMaster.Delete(logsArtiqlesRequired, logOnPos);
                    }
                    else
                    {
                        if ((logsArtiqlesRequired = RightsUser(4, Albeno.Pos.UI.Strings.List[40])) > 0)
                            receiptsMaster.Delete(logsArtiqlesRequired, logOnPos);
                    }
                }
                // Discounts are reversed after every non-Kpos delete attempt, so the preview built
                // below is recomputed from the undiscounted items.
                receiptModifiersManager.Reverse();
            }
            ReceiptDraftBuilder(Albeno.Pos.Discounts.BillClosingType.NormalPreview);
        }
#endif


#if DUPLICATE // buttonDeposit_Clicked is built from Master.DocumentCardCashDepositButtons.cs
        public void buttonDeposit_Clicked(object sender, EventArgs e)
        {
            Albeno.Pos.Devices.IOnLineDepositUpdate onLine = Albeno.Pos.Devices.OnLineDepositUpdateFactory.Create(host, fiscal, this);
            // A validation error with an empty message aborts silently.
            Errors errorValidation = onLine.Validate();
            if (errorValidation != null)
            {
                if (!string.IsNullOrEmpty(errorValidation.Message))
                {
                    MessageAlert.Show(this, errorValidation.Message);
                }
                return;
            }
            int user = 0;
            // RightsUser returns the approving user (0 or less means refused), and that user is
            // passed to the deposit dialog.
            if ((user = RightsUser(13, Albeno.Pos.UI.Strings.List[111])) > 0)
            {
                Albeno.Pos.UI.Forms.Deposits dialogToShow = new Albeno.Pos.UI.Forms.Deposits(host, fiscal, user);
                Errors errorsResults = dialogToShow.Start();
                if (errorsResults == null)
                {
                    dialogToShow.ShowDialog(this);
                }
                else
                    Message.Show(this, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[0], errorsResults.Message);
            }
        }
#endif
    }
}
