/*
 * Runs several button handlers of the main POS form: selling a gift card through the EFT terminal,
 * two basket-check flows that cannot run at the same time (MScan, driven by a scanned QR code and
 * a fraud-management proxy, and Self-Scan, driven by a stored transaction header), and a
 * best-before discount on scale items. The MScan and Self-Scan handlers are click-driven state
 * machines. On each click they read receiptsMaster.IsSelfScan and the Ptr of their
 * AdditionalButtonType button to choose a stage, then set those values for the next click.
 * SelfScanDropped is the shared exit: it clears the receipt, resets both mode flags and both
 * button Ptrs, and restores the loyalty button. Basket items reach the receipt through AddItemSCO,
 * then InsertItemSCO or VoidItemRecover, using class fields as out targets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos.Configuration.Labels;
using Albeno.Pos.Controls.ActionResults;
using Albeno.Pos.Controls.Bills;
using Albeno.Pos.Controls.Buttons;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Discounts.ActionResults;
using Albeno.Pos.Discounts.Configuration;
using Albeno.Pos.Discounts.Filters;
using Albeno.Pos.Discounts.Interfaces;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Pogsys;
using Albeno.Pos.Search;
using Albeno.Pos.SCO;
using Albeno.Pos.Suspending;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI.Senior;
using Albeno.Pos.UI.Threading;
using Albeno.Pos.UI.Utils;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Pos.Devices.Printers;
using Albeno.Pos.ExtendetUiEvents;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        #region Controller for AdditionalButtonsController
        /// <summary>
        /// Sells a gift card as a receipt item. It needs a configured EFT terminal and a configured
        /// gift card item (Id greater than zero). The GiftCard dialog handles the terminal side,
        /// and its result decides whether an accept or a reject slip is printed.
        /// </summary>
        public void buttonGiftCard_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;
			
            if (posTerminal == null)
            {
                MessageAlert.Show(this,
                    string.Format("EFT terminal nije konfigurisan, opcija nije dostupna"));
                return;
            }
			
            // An Id of zero or less means no gift card item is set up, so the else branch only
            // alerts.
            if (giftCardExceptionalItemsOnReceipt.Id > 0)
            {
                // The receipt can refuse the gift card item against what is already on it; in that
                // case nothing is recorded.
                if (receiptsMaster.Receipt.ExceptionOnExceptionalItemsOnReceipt(giftCardExceptionalItemsOnReceipt, giftCardExceptionalItemsOnReceipt.Id))
                {
                    MessageAlert.Show(this, Strings.List[746], Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    return;
                }

                using (GiftCard gc = new GiftCard(host, posTerminal, this,giftCardExceptionalItemsOnReceipt.HasBarCodeMask, fiscal, receiptModifiersManager.IsActive))
                {
                    gc.ShowDialog();
                    // The reject print manager is read while gc is still undisposed, so the reject
                    // slip further down can still use it after the dialog has closed.
                    INonFiscalPrintManager iNonFiscalPrint = gc.NonFiscalPrintManagerReject;

                    // Only an OK dialog with a non-null Result counts as a sale; OK with a null
                    // Result prints neither slip.
                    if (gc.DialogResult == DialogResult.OK && gc.Result != null)
                    {
                        // The accept slip is printed before host.Record runs, so it is already out
                        // even if recording the item then fails.
                        EftPaymentPrintSlip.Print(iNonFiscalPrint, fiscal, EftEventType.Accept);
                        ReceiptRecord rec = ReceiptObjectsFactory.Instance.CreateRecord();
                        ReceiptItem item = ReceiptObjectsFactory.Instance.CreateItem();
                        Errors exs = host.Record(rec, item, 5, giftCardExceptionalItemsOnReceipt.Id, null, 0);

                        if (exs == null)
                        {
                            // The item's Count carries the total returned by the card transaction
                            // and is set before the item is added to the receipt.
                            item.Count = gc.Result.Total;
                            receiptsMaster.Add(rec, item, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), null);

                            // The barcode and the EFT transaction data are attached after Add, on
                            // the same item object that is now on the receipt.
                            item.AdditionalDataOnReceiptItem = AdditionalDataOnReceiptItemTypeFactory.Create( 
                                AdditionalDataOnReceiptItemType.GiftCard
                                , gc.BarKod
                                , gc.Result.EftTransactionDataReceived);

                            // Once a gift card line is on the receipt, the Reset button and
                            // pushReceiptList are disabled.
                            buttonsController.GetButton(AdditionalButtonType.Reset).Enabled = false;
                            pushReceiptList.Enabled = false;
                        }
                        else
                        {
                            MessageAlert.Show(this, exs.Message);
                        }
                    }

                    // Any non-OK result with a reject print manager present produces a reject
                    // slip.
                    if (gc.DialogResult != DialogResult.OK && iNonFiscalPrint != null)
                    {
                        EftPaymentPrintSlip.Print(iNonFiscalPrint, fiscal, EftEventType.Reject);
                    }
                }
            }
            else
            {
                MessageAlert.Show(this, Strings.List[679], Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                Ptr = 1;
            }
        }

        public void Replenish_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;
            
            MessageAlert.Show(this, "Opcija u fazi izrade...",Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
        }

        /// <summary>
        /// Sken za tren button clicked, Sken za tren functionality
        /// </summary>
        public void MScan_Clicked(object sender, EventArgs e)
        {
            // MScan has two stages chosen by IsSelfScan. When not in Mscan, a click starts the
            // session: QR scan, fraud check, loyalty login. When in Mscan, a click continues it:
            // cancel, send items for checking, or load the basket. The mode is refused while a
            // Self-Scan basket is open.
            if (DesignMode) return;
            //Sken za tren i Self-scan nemoguce paralelno koristiti.
            if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan)
            {
                MessageAlert.Show(this,
                    "U procesu obrade Self-Scan korpe, opcija nije dostupna");
                return;
            }

            // returnVal first holds the loyalty login result and is later reused for each item
            // insert; MessageOutput collects every failed barcode for one summary alert.
            string returnVal = string.Empty;
            string MessageOutput = string.Empty;

            //Starting actions, MScan option button click
            if (receiptsMaster.IsSelfScan != ReceiptHandlerType.Mscan)
            {
                // A session can only start on an empty receipt; any positive Total blocks it.
                if (receiptsMaster.Receipt.Total > 0)
                {
                    MessageAlert.Show(this,
                        "Ne možete da započnete Sken za tren ukoliko postoje stavke na računu.");
                    return;
                }

                // Any proxy from an earlier session is dropped, so the continue branch never sees
                // stale basket data.
                fraudManagementProxy = null;

                //preparing web service configuration
                if (fraudMConfiguration == null)
                {
                    // The fraud-management configuration is built only while the field is null and
                    // is then kept on the form for later sessions.
                    fraudMConfiguration = FraudConfigurator.OnInitFraudManagement(host);

                    Errors exFraudConfigurator = FraudConfigurator.CheckFraudMConfiguration(fraudMConfiguration);
                    if (exFraudConfigurator != null)
                    {
                        MessageAlert.Show(this, exFraudConfigurator.Message);
                        return;
                    }
                }

                // When the button is still in its begin state (896), the bill is reinitialised
                // before scanning the QR code.
                if (buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 0x380) //896 - Započni Sken za tren - Begin Mscan
                {
                    InitializeBill();
                }

                IScanQRCode qrData;

                // A loyalty customer already on the receipt is deactivated and the click ends
                // there, so the cashier has to press MScan again.
                if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                {
                    LoyaltyDeactivator(string.Empty);
                    return;
                }

                using (TextBoxInputReader scanner = new TextBoxInputReader(InputReaderLayoutType.MScan, host))
                {
                    // A null result from the parser after the reader dialog is treated as the
                    // cashier abandoning MScan.
                    scanner.ShowDialog(this);
                    qrData = ScanQrRCodeParser.Create(scanner.InputReaderItems);
                }

                if (qrData == null)
                {
                    MessageAlert.Show(this,
                        "Odustali ste od Sken za tren opcije!!!");
                    return;
                }

                fraudManagementProxy = new FraudManagementProxy(fraudMConfiguration, qrData, logOnPos);

                // CloseShopping must succeed before FraudManagement is asked for the rescan
                // decision; a failure ends the click with its message.
                Errors exCloseShopping = fraudManagementProxy.CloseShopping();
                if (exCloseShopping != null)
                {
                    MessageAlert.Show(this, exCloseShopping.Message);
                    return;
                }

                // FraudManagement returns the kind of check required; None is handled as a cancel,
                // and any other value continues to the loyalty login.
                FraudRescanType returnRescanType = fraudManagementProxy.FraudManagement(this);

                if (returnRescanType == FraudRescanType.None) //Mscan option canceled
                {
                    MessageAlert.Show(this,
                        "ODUSTALI STE OD Sken za tren-a.");
                    return;
                }

                if (fraudManagementProxy != null)
                {
                    logOnPos.ActionLog("[INFO] [MSKEN_MLP_LOYALTY_INPUT - ULAZ]", 3021, ILogOnPosType.MLP_LOYALTY_INPUT);

                    // Internal, SuperCard and GarraNor sectors log the card from the QR code
                    // through loyaltyCardValidator; any other loyalty type goes through
                    // loyaltySCO. In both paths an empty result or one starting with "*" is
                    // success.
                    if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
                    {
                        returnVal = loyaltyCardValidator.IdentifyReceiptRecover(new LoyaltyRegisterPromptBasic(qrData.CardCRD));

                        if (returnVal.Length == 0 || returnVal.StartsWith("*"))
                        {
                            // SuperCard and GarraNor register under 730, other internal cards
                            // under 427.
                            RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor ? 730 : 427);
                        }
                        else
                        {
                            // A validator error deactivates loyalty here, and the check below then
                            // stops the session with an alert.
                            DeactivateOnLoyalty();
                        }
                    }
                    else
                    {
                        returnVal = loyaltySCO(new LoyaltyRegisterPromptBasic(qrData.CardCRD));
                    }
                    logOnPos.ActionLog("[INFO] [MSKEN_MLP_LOYALTY_INPUT - IZLAZ]", 3022, ILogOnPosType.MLP_LOYALTY_INPUT);

                    if (!string.IsNullOrEmpty(returnVal) && !returnVal.StartsWith("*"))
                    {
                        MessageAlert.Show(this, "Greška prilikom prijave kartice, opcija Sken za tren nije dostupna.",
                            Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                        return;
                    }

                    // From here on the form is in Mscan mode and the button holds 897, which
                    // routes the next click into the continue branch.
                    receiptsMaster.IsSelfScan = ReceiptHandlerType.Mscan;
                    buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 897;

                    // With a full or partial rescan, the cashier is told to scan the items to
                    // check and press the button again. Otherwise the handler calls itself. That
                    // inner call finds IsSelfScan == Mscan and Ptr 897, skips both rescan dialogs
                    // because selectMessageType stays Ok, and loads the basket at once.
                    if (returnRescanType == FraudRescanType.FullRescan || returnRescanType == FraudRescanType.PartialRescan)
                    {
                        string Rescan_Message = returnRescanType == FraudRescanType.FullRescan ? "ZAHTEVA SE KOMPLETNO SKENIRANJE POTROŠAČKE KORPE RADI PROVERE." : $"Status korpe zahteva parcijalnu proveru!{System.Environment.NewLine}Broj artikala za proveru: {fraudManagementProxy.RescanCount}";

                        MessageAlert.Show(this, Rescan_Message + System.Environment.NewLine + System.Environment.NewLine + "Kada završite skeniranje artikala za proveru pritisnite taster" + System.Environment.NewLine + "[Ostalo\\ Kasa\\ Sken za tren – Završetak računa]");
                    }
                    else
                    {
                        //Auto Start - rescan not required
                        MScan_Clicked(null, null);
                    }
                }
            }
            else
            {
                // Mscan mode without a proxy has nothing to load, so the mode and the button go
                // back to their start state.
                if (fraudManagementProxy == null)
                {
                    receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
                    MessageAlert.Show(this, "Nema podataka za proveru potrošačke korpe.",
                        Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    return;
                }

                // Ptr 898 means the basket has already been sent and loaded, so the only remaining
                // action is a confirmed cancel, which clears the receipt through SelfScanDropped.
                if (buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 0x382) //898 - Mscan scaning
                {
                    if (Permit.Show(this, "Da li želite da odustanete od Sken za tren računa", receiptsMaster.Receipt.Total > 0 ? "Stavke će biti uklonjene!" : string.Empty))
                    {
                        fraudManagementProxy = null;
                        MessageAlert.Show(this, "Odustali ste od Sken za tren kupovine.");
                        SelfScanDropped(true);
                    }

                    return;
                }

                // For a required rescan, an empty receipt means no check items have been scanned
                // yet. The cashier may continue scanning. Declining deactivates loyalty, puts the
                // button back to 896 and drops the proxy.
                if (fraudManagementProxy.GetRescanType == FraudRescanType.PartialRescan ||
                   fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan)
                {
                    if (receiptsMaster.Receipt.Total == 0)
                    {
                        string Message = fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan ? "ZAHTEVA SE KOMPLETNO SKENIRANJE POTROŠAČKE KORPE RADI PROVERE." : $"Status korpe zahteva parcijalnu proveru!{System.Environment.NewLine}Broj artikala za proveru: {fraudManagementProxy.RescanCount}";
                        if (!Permit.Show(this,
                            Message, "Nastaviti?"))
                        {
                            LoyaltyDeactivator("Odustali ste od Sken za tren kupovine." + System.Environment.NewLine);
                            buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
                            fraudManagementProxy = null;
                        }

                        return;
                    }
                }

                // Ok is the default, so when no rescan is required, no dialog is shown and the
                // basket goes straight to the send step.
                ThreeStateResultType selectMessageType = ThreeStateResultType.Ok;
                if (fraudManagementProxy.GetRescanType == FraudRescanType.PartialRescan ||
                   fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan)
                {
                    // A three-way prompt. Ok sends the scanned items for checking, the special
                    // button (0x382) abandons MScan, and any other result falls through both
                    // checks below and leaves everything as it was for the next click.
                    Permit SendProcess = new Permit("Da li želite da pošaljete artikle iz liste stavki na proveru?", "Izaberite opciju", true);
                    SendProcess.StartPosition = FormStartPosition.CenterScreen;
                    SendProcess.EnableSpecial(0x382); //Botun za otkazivanje Mscan scan rezima
                    SendProcess.CustomButtonText(7, 6);
                    SendProcess.ShowDialog(this);
                    selectMessageType = SendProcess.Result;
                }

                if (selectMessageType == ThreeStateResultType.Special)
                {
                    fraudManagementProxy = null;
                    MessageAlert.Show(this, "Odustali ste od Sken za tren kupovine.");
                    SelfScanDropped(true);
                    return; //Turn off MScan
                }

                if (selectMessageType == ThreeStateResultType.Ok)
                {
                    // The current receipt items, which are the cashier's rescanned check items,
                    // are sent to the fraud-management service for comparison.
                    ErrorsFraudManagementScanResponse returnResponse =
                     fraudManagementProxy.FraudManagementScan(receiptsMaster.Receipt.Items, false);

                    // A service error ends MScan entirely and clears the receipt.
                    if (returnResponse.Error != null)
                    {
                        fraudManagementProxy = null;
                        MessageAlert.Show(this, "Greška prilikom provere potrošačke korpe, Sken za tren obustavljen.");
                        SelfScanDropped(true);
                        return;
                    }

                    //Additional FraudMessage
                    if (returnResponse.RescanFault ||
                        fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan)
                    {
                        // The factory picks the display from the rescan type and the response; it
                        // is shown when the check reported a fault or when a full rescan was
                        // required.
                        IRescanFreudInfoDisplay showRescanFreudInfo =
                            new RescanFreudDisplayFactory().Create(fraudManagementProxy.GetRescanType, returnResponse);

                        showRescanFreudInfo.Show(this);
                    }

                    if (!returnResponse.RescanFault &&
                        fraudManagementProxy.GetRescanType == FraudRescanType.PartialRescan)
                    {
                        // A passed partial check has done its job, so the check items are removed
                        // and the list is refilled from the basket below.
                        receiptsMaster.Clear();
                        receiptsMaster.Refresh();
                        MessageAlert.Show(this, "Stavke za proveru su uklonjenje." + System.Environment.NewLine + "Lista će biti popunjena stavkama iz potrošačke korpe");
                    }

                    // The basket barcode list is loaded only when the check passed and the rescan
                    // was not full. After a passed full rescan the cashier's own scans stay as the
                    // receipt; after a fault nothing is loaded.
                    if (!returnResponse.RescanFault && fraudManagementProxy.GetRescanType != FraudRescanType.FullRescan)
                    {
                        foreach (string T in fraudManagementProxy.GetBarCodeList)
                        {
                            string barKodIN = T;

                            // AddItemSCO looks the barcode up with a count of 1 and fills the
                            // shared out fields; an empty return string means the item was found
                            // and can be inserted.
                            returnValue = AddItemSCO(barKodIN,
                                1,
                                out ItemDetails,
                                out getItemsDetailsResponceData,
                                out recordgetItemDetails,
                                out receiptItemgetItemDetails);

                            //slanje artikla na fiskalnu
                            if (returnValue.Length == 0)
                            {
                                // The item goes on the receipt with the count from the lookup; any
                                // non-empty result is an error text.
                                returnVal = InsertItemSCO(receiptItemgetItemDetails.Count, recordgetItemDetails,
                                    receiptItemgetItemDetails, -1);
                            }
                            else
                            {
                                returnVal = returnValue;
                            }

                            // Each failure is recorded with its barcode, for example "error
                            // text\nBarcode: 123\n\n", and one alert lists them all after the
                            // loop.
                            MessageOutput += string.IsNullOrEmpty(returnVal) ?
                                string.Empty : returnVal + "\nBarcode: " + barKodIN + "\n\n";
                        }

                        if (!string.IsNullOrEmpty(MessageOutput))
                            MessageAlert.Show(this,
                                "Artikli sa greškom prilikom učitavanja: " + Environment.NewLine + Environment.NewLine + MessageOutput);
                    }

                    // Ptr 898 is set after every send that returned no error, including one with a
                    // rescan fault, so the next click only offers cancelling.
                    buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 0x382;
                }
            }
        }

        /// <summary>
        /// Self-Scan button clicked, Self-Scan functionality
        /// </summary>
        public void SelfScan_Clicked(object sender, EventArgs e)
        {
            // Self-Scan is refused during MScan. Outside Self-Scan mode a click starts it: a
            // loyalty card and a transaction header are required. Inside Self-Scan mode the click
            // works by button Ptr: 687 is the full check stage, any other value offers to abandon
            // the session.
            if (DesignMode) return;
			if (receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan)
            {
                MessageAlert.Show(this, "U procesu obrade Sken za tren korpe, opcija nije dostupna");
                return;
            }
			if (receiptsMaster.IsSelfScan != ReceiptHandlerType.SelfScan)
            {
                // The bill is reinitialised only when a new Self-Scan session is being started.
                InitializeBill();
            }

            if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan)
            {
                //SelfScan - stop procesiranje
                if (ssHeader == null)
                {
                    // Without a header there is nothing to check. A registered loyalty card is
                    // deactivated and the mode reset. With no card registered, only the alert is
                    // shown.
                    MessageAlert.Show(this,
                        "Ne postoje podaci o zaglavlju transakcije u SELF SCAN modu." + (receiptsMaster.LoyaltyCustomerIdentifier != null ? "\nLoyalty kartica koja je ranije prijavljena biće deaktivirana." : string.Empty), Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                    {
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    }
                    return;
                }

                // Ptr 687 is set when a full rescan was chosen and the cashier has been scanning
                // every item.
                if (buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr == 0x2AF) //687 - full check
                {
                    Permit SelfscanFullRescanMode = new Permit("Izbor opcija kada se nalazite u punoj proveri...", string.Empty, true);
                    SelfscanFullRescanMode.EnableSpecial(0x2A8); //680
                    SelfscanFullRescanMode.CustomButtonText(0x277, 0x2B0);
                    SelfscanFullRescanMode.StartPosition = FormStartPosition.CenterScreen;
                    SelfscanFullRescanMode.ShowDialog(this);

                    // None keeps the full check going, Special quits Self-Scan, and Ok turns the
                    // scanned receipt into the compared item collection.
                    ThreeStateResultType SelfscanFullRescanResult = SelfscanFullRescanMode.Result;

                    if (SelfscanFullRescanResult == ThreeStateResultType.None)
                    {
                        return;
                    }
                    //Quit full rescan mode
                    if (SelfscanFullRescanResult == ThreeStateResultType.Special)
                    {
                        // The stored header has to be cancelled first; if that fails, the form
                        // stays in Self-Scan mode unchanged.
                        bool VoidRescanHeader = Albeno.Pos.SCO.SelfScan.CancelSelfScanTransactionHeader(this, host.PosNumber, host.User.Point.Receipt, ssHeader);

                        if (!VoidRescanHeader)
                            return;

                        SelfScanDropped(true);
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                        buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2A9;
                        //Loyalty selection option
                        buttonLoyalty.Enabled = true;
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                        return;
                    }

                    // The collection is rebuilt from the receipt with sequential keys starting at
                    // 1.
                    selfScanItemCollection = new Albeno.Pos.SCO.SelfScanItemsCollection(); //clear all values befor starting
                    int myBarcodeId = 0;
                    bool skipPairedItem = false;

                    foreach (ReceiptItem receiptItem in receiptsMaster.Receipt.Items)
                    {
                        // Only receipt items whose User is zero or less are counted.
                        if (receiptItem.User <= 0)
                        {
                            // Accumulated items become one entry per unit. A Count of 3 adds three
                            // entries, for example keys 5, 6 and 7. The int cast truncates, so a
                            // Count of 2.5 adds two.
                            if (receiptItem.Accumulate)
                            {
                                for (int n = 1; n <= (int)receiptItem.Count; n++)
                                {
                                    myBarcodeId++;
                                    selfScanItemCollection.AddItem(myBarcodeId, receiptItem.BarcodeOriginal != null ? receiptItem.BarcodeOriginal : receiptItem.Record.Barcode, -1, false);
                                }
                                skipPairedItem = false;
                            }
                            else if (skipPairedItem)
                            {
                                // A non-accumulated item with a Pair adds one entry and sets
                                // skipPairedItem. The next non-accumulated item is then skipped
                                // and the flag cleared. For A (paired), B, C, this gives A as key
                                // 1 and C as key 2. An accumulated item also clears the flag.
                                skipPairedItem = false;
                            }
                            else
                            {
                                myBarcodeId++;
                                selfScanItemCollection.AddItem(myBarcodeId, receiptItem.BarcodeOriginal != null ? receiptItem.BarcodeOriginal : receiptItem.Record.Barcode, -1, false);
                                if (receiptItem.Pair > -1)
                                {
                                    skipPairedItem = true;
                                }
                            }
                        }
                    }

                    // Ptr 680 marks the collection as built from the full check.
                    buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2A8;
                }
                else
                {
                    // Any Ptr other than 687 in Self-Scan mode offers to abandon the session; the
                    // teardown matches quitting the full check.
                    if (Permit.Show(this, "Nalazite se u SELF-SCAN mode-u. Odustati?",
                        "Prijavljena loyalty kartica biće odjavljena."))
                    {
                        bool VoidRescanHeader = Albeno.Pos.SCO.SelfScan.CancelSelfScanTransactionHeader(this, host.PosNumber, host.User.Point.Receipt, ssHeader);

                        if (!VoidRescanHeader)
                            return;

                        SelfScanDropped(true);
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                        buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2A9;
                        buttonLoyalty.Enabled = true;
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    }

                    return;
                }
            }
            else
            {
                // A card already on the receipt is deactivated first and the click ends, so a new
                // session always starts from a fresh card login.
                if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                {
                    //Otkazanje procesa Loyalty ako postoji druga kartica
                    MessageAlert.Show(this,
                        "Loyalty kartica koja je ranije prijavljena biće deaktivirana.",
                        Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);

                    DeactivateLoyalty();
                    buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    return;
                }

                // Self-Scan starts only when loyaltyCardValidator.Identify returns true; the card
                // is registered under 427.
                if (loyaltyCardValidator.Identify())
                {
                    RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, 427);

                    // Both values are reset because BeginSelfScan fills them by ref for the
                    // identified card.
                    ssHeader = null;
                    selfScanItemCollection = new Albeno.Pos.SCO.SelfScanItemsCollection(); //clear all values befor starting

                    //resolve Self-Scan mode
                    bool OK_SelfScan_Begin = Albeno.Pos.SCO.SelfScan.BeginSelfScan(this, ref ssHeader, ref selfScanItemCollection, loyaltyCardValidator.CardNumber);

                    // Begin has to succeed and also produce a header; otherwise the card is
                    // deactivated and the mode reset.
                    if (OK_SelfScan_Begin && ssHeader != null)
                    {
                        if (ssHeader.Rescan)
                        {
                            // When the header asks for a rescan, the cashier chooses the kind of
                            // check. Ok (632) is partial, Special (683) is full, and None abandons
                            // the session.
                            Permit RescanMode = new Permit("Izaberite vrstu provere potrošačke korpe...", string.Empty, true);
                            RescanMode.EnableSpecial(0x2AC); //684
                            RescanMode.CustomButtonText(0x278, 0x2AB); //632 Partial rescan = Ok result, 683= FR special result
                            RescanMode.StartPosition = FormStartPosition.CenterScreen;
                            RescanMode.ShowDialog(this);

                            ThreeStateResultType RescanModeResult = RescanMode.Result;

                            if (RescanModeResult == ThreeStateResultType.None)
                            {
                                SelfScanDropped(true);
                                return;
                            }

                            if (RescanModeResult == ThreeStateResultType.Special)
                            {
                                // For a full rescan nothing is loaded. The cashier scans the whole
                                // basket and the next click reaches the 687 branch.
                                ssHeader.SetHeaderIsFullRescan(true);
                                receiptsMaster.IsSelfScan = ReceiptHandlerType.SelfScan;
                                buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2AF;
                                buttonLoyalty.Enabled = false;
                                return;
                            }

                            // RescanSelfScan decides the partial check, and the collection is then
                            // refreshed for the header's Pk_id before that result is tested.
                            PartialRescanOptions doPartialRescan = Albeno.Pos.SCO.SelfScan.RescanSelfScan(this, ref ssHeader);

                            Albeno.Pos.SCO.SelfScan.RefreshItemsNewPkId(this, ssHeader.Pk_id, ref selfScanItemCollection);

                            if (doPartialRescan == PartialRescanOptions.Error)
                            {
                                SelfScanDropped(true);
                                return;
                            }
                            // When a partial rescan is needed, the cashier scans the chosen items
                            // first and the basket is not loaded now. Ptr becomes 680 and the
                            // loyalty button is locked.
                            if (doPartialRescan == PartialRescanOptions.RescanTrue)
                            {
                                ssHeader.Rescan = true;
                                receiptsMaster.IsSelfScan = ReceiptHandlerType.SelfScan;
                                buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2A8;
                                buttonLoyalty.Enabled = false;
                                return;
                            }
                            // No rescan is needed after all, so the flag is cleared and the basket
                            // is loaded below.
                            ssHeader.Rescan = false;
                        }

                        // The basket is now loaded onto the receipt, and the counters below feed
                        // one summary alert at the end.
                        decimal pComponentsCount = 1;
                        string pMessageDetail = string.Empty;
                        string MessageOutput = string.Empty;
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.SelfScan;

                        // StaticstartValues counts items loaded, StaticpackedStateError items that
                        // failed, StaticagingRule items marked 18+, StaticduplicateValues items
                        // with an anti-theft tag, and StaticpackedValues items with a Cover whose
                        // Ptr is positive.
                        int StaticstartValues = 0;
                        int StaticduplicateValues = 0;
                        int StaticagingRule = 0;
                        int StaticpackedValues = 0;
                        int StaticpackedStateError = 0;
                        Albeno.Pos.SCO.SelfScanItemsCollection ratedFinalCollection = new Albeno.Pos.SCO.SelfScanItemsCollection();

                        foreach (KeyValuePair<long, Albeno.Pos.SCO.ValuesBarcodePair> countingValueBarcode in selfScanItemCollection)
                        {
                            string barKodIN = countingValueBarcode.Value.Barcode;
                            // Every entry is looked up with a count of 1; the count actually used
                            // comes from the lookup result.
                            pComponentsCount = 1;

                            returnValue = AddItemSCO(barKodIN,
                                pComponentsCount,
                                out ItemDetails,
                                out getItemsDetailsResponceData,
                                out recordgetItemDetails,
                                out receiptItemgetItemDetails);

                            if (returnValue.Length == 0)
                            {
                                // A negative count from the lookup is treated as a return and goes
                                // through VoidItemRecover. Otherwise the absolute count is
                                // inserted.
                                pComponentsCount = receiptItemgetItemDetails.Count;
                                if (pComponentsCount < 0)
                                {
                                    pMessageDetail = VoidItemRecover(barKodIN, pComponentsCount.ToString(), recordgetItemDetails, receiptItemgetItemDetails);
                                }
                                else
                                {
                                    pMessageDetail = InsertItemSCO(Math.Abs(pComponentsCount), recordgetItemDetails, receiptItemgetItemDetails, -1);
                                }
                            }
                            else
                            {
                                pMessageDetail = returnValue;
                            }

                            // A non-empty detail is an error. The entry is kept in
                            // ratedFinalCollection with its error flag set.
                            if (pMessageDetail.Length > 0)
                            {
                                MessageOutput += pMessageDetail + "\nBarcode: " + barKodIN + "\n\n";

                                ratedFinalCollection.AddItem(countingValueBarcode.Key, barKodIN, -1, true);
                                StaticpackedStateError += 1;
                            }
                            else
                            {
                                // Successful entries are kept only when they are part of a pair,
                                // together with the pair index from the receipt item.
                                if (receiptItemgetItemDetails.Pair > -1)
                                {
                                    ratedFinalCollection.AddItem(countingValueBarcode.Key, barKodIN, receiptItemgetItemDetails.Pair, false);
                                }
                                StaticstartValues += 1;
                            }

                            if (recordgetItemDetails.Item18Plus) StaticagingRule += 1;
                            if (recordgetItemDetails.ItemAntiTheftTagSCO) StaticduplicateValues += 1;
                            if (recordgetItemDetails.Cover != null && recordgetItemDetails.Cover.Ptr > 0) StaticpackedValues += 1;
                        }

                        if (StaticstartValues > 0)
                        {
                            foreach (KeyValuePair<long, Albeno.Pos.SCO.ValuesBarcodePair> countingValueBarcode in ratedFinalCollection)
                            {
                                // Entries from ratedFinalCollection replace the same keys in
                                // selfScanItemCollection, which carries the error and pair
                                // information forward.
                                selfScanItemCollection[countingValueBarcode.Key] = countingValueBarcode.Value;
                            }

                            // The session moves to 680 and the loyalty button is locked only when
                            // at least one item was loaded.
                            buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2A8;
                            buttonLoyalty.Enabled = false;
                        }
                        else
                        {
                            MessageAlert.Show(this, "Ne postoje validne stavke na zaglavlju SELF SCAN transakcije.", Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                        }

                        string messageFinalDisplay = string.Empty;
                        // The unknown count adds local failures to the header's
                        // Broj_stavki_nepoznato: 2 failed lookups plus 1 on the header shows 3,
                        // followed by the collected error list.
                        if ((StaticpackedStateError + ssHeader.Broj_stavki_nepoznato) > 0)
                        {
                            messageFinalDisplay = "BROJ NEPOZNATIH ARTIKALA: " + (StaticpackedStateError + ssHeader.Broj_stavki_nepoznato).ToString() +
                                "\n__________________________________\n\n" + MessageOutput;
                        }

                        if (StaticagingRule > 0)
                        {
                            // Each further section is separated from the text before it by a blank
                            // line, and the alert is shown only when some section was added.
                            if (messageFinalDisplay.Length > 0) { messageFinalDisplay += "\n\n"; }
                            messageFinalDisplay = messageFinalDisplay + ("Broj artikala sa oznakom 18+ : ") + StaticagingRule;
                        }
                        if (StaticduplicateValues > 0)
                        {
                            if (messageFinalDisplay.Length > 0) { messageFinalDisplay += "\n\n"; }
                            messageFinalDisplay = messageFinalDisplay + ("Broj artikala sa oznakom protiv krađe : ") + StaticduplicateValues;
                        }
                        if (StaticpackedValues > 0)
                        {
                            if (messageFinalDisplay.Length > 0) { messageFinalDisplay += "\n\n"; }
                            messageFinalDisplay = messageFinalDisplay + ("Broj artikala sa ambalažom : ") + StaticpackedValues;
                        }

                        if (messageFinalDisplay.Length > 0)
                        {
                            MessageAlert.Show(this, messageFinalDisplay, Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                        }
                    }
                    else
                    {
                        //nije uspelo povezivanje u Self-Scan modu
                        DeactivateLoyalty();
                        // Self-Scan could not be opened for this card, so the loyalty login is
                        // undone and the loyalty button Ptr restored.
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the form back to the no-basket state shared by MScan and Self-Scan. When
        /// doVoidItems is true it also clears the receipt and deactivates loyalty. A failure while
        /// clearing is shown but does not stop the reset. Any other exception makes it return false
        /// instead of true.
        /// </summary>
        private bool SelfScanDropped(bool doVoidItems)
        {
            try
            {
                if (doVoidItems)
                {
                    try
                    {
                        receiptsMaster.Clear();
                        receiptsMaster.Refresh();
                    }
                    catch (Exception ex1)
                    {
                        MessageBox.Show(ex1.Message);
                    }
                }
                receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 0x2A9;
                buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 0x380;// Enable for Mscan
                buttonLoyalty.Enabled = true;
                if (doVoidItems)
                {
                    DeactivateLoyalty();
                }
                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Applies the best-before discount to one weighed item chosen in a dialog, and to its
        /// paired item too, after the cashier confirms the quantity.
        /// </summary>
        public void EnableDiscountBestBeforeScales_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;

            IDiscountManualModifier currentMethodType = new DiscountBestBeforeScalesItemModifier(host);
            // Accept checks the receipt items first; an error stops the whole action.
            Errors exs = currentMethodType.Accept(receiptsMaster.Receipt.Items);
            if (exs != null)
            {
                MessageAlert.Show(this, exs.Message);
                return;
            }

            List<DiscountBestBeforeScalesItem> listOfitems;
            try
            {
                // Any exception while reading the item list is treated the same as having no list,
                // and the method returns.
                listOfitems = (currentMethodType as DiscountBestBeforeScalesItemModifier).DiscountBestBeforeScalesItems;
            }
            catch
            {
                listOfitems = null;
            }

            if (listOfitems == null)
            {
                return;
            }

            logOnPos.ActionLog("[INFO] [RINFUZ PRED ISTEK ROKA - ULAZ]", 63, ILogOnPosType.MLP_BESTBEFORESCALES_START);
            int returnCurrentId = -1;
            Search.Result resultIds;
            using (BestBeforeScalesDiscount discountBestBeforeScales =
                         new BestBeforeScalesDiscount(listOfitems, receiptsMaster.Receipt.Items,
                            Strings.List[622], host.User.Point.Sector.Unit.UseDiscountBlockType,
                            receiptsMaster.Current, Strings.List[currentMethodType.StringsID].ToUpper(),
                            host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt),
                            (BestBeforeScalesDiscountType)host.User.Point.StaticItems.GetInteger(StaticItemType.EnableButtonSnizenoRinfuz)))
            {
                discountBestBeforeScales.ShowDialog(this);

                // CurrentId is the index of the chosen receipt item, and -1 means nothing was
                // chosen.
                returnCurrentId = discountBestBeforeScales.CurrentId;
                resultIds = discountBestBeforeScales.GetResultInfo();
            }

            if (returnCurrentId > -1)
            {
                ReceiptItem item = receiptsMaster.Receipt.Items[returnCurrentId];
                // The confirmed quantity includes the paired item: 1.250 plus 0.500 is shown as
                // 1.750 with three decimals.
                decimal itemCount = item.Count;
                if (item.Pair > -1)
                {
                    itemCount += receiptsMaster.Receipt.Items[item.Pair].Count;
                }

                string message = resultIds.Name;
                string message2 = Strings.List[853] + System.Environment.NewLine + itemCount.ToString("N3", Digits.LocalFull);

                bool permitSuspend = Permit.Show(this, message, message2);
                if (!permitSuspend)
                {
                    logOnPos.ActionLog("[INFO] [RINFUZ PRED ISTEK ROKA - ODUSTAO]", 64, ILogOnPosType.MLP_BESTBEFORESCALES_STOP);
                    return;
                }

                // The discount is applied to the item and its fiscal PLU updated, then the same is
                // done for the paired item.
                currentMethodType.Apply(item, listOfitems, Discounts.DiscountType.DiscountBestBeforeScalesItem);
                host.SetFiscalTradeItemPlu(item.Fiscal, item.Record.Ptr);

                if (item.Pair > -1)
                {
                    currentMethodType.Apply(receiptsMaster.Receipt.Items[item.Pair], listOfitems, Discounts.DiscountType.DiscountBestBeforeScalesItem);
                    host.SetFiscalTradeItemPlu(receiptsMaster.Receipt.Items[item.Pair].Fiscal, item.Record.Ptr);
                }

                // A draft preview is built and the list refreshed so the discounted prices show.
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
                receiptsMaster.Refresh();
            }    
            // The exit entry is logged both after a discount and when nothing was chosen; a
            // declined confirmation returns earlier with its own entry.
            logOnPos.ActionLog("[INFO] [RINFUZ PRED ISTEK ROKA- IZLAZ]",64, ILogOnPosType.MLP_BESTBEFORESCALES_STOP);
        }
    }
}
