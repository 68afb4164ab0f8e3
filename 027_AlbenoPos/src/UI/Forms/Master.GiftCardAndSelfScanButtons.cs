/*
 * Button handlers on the main receipt form for gift card sales, two basket-scanning modes and a
 * best-before discount on scale items. The gift card handler runs a dialog against the EFT
 * terminal. On success it records the card as a receipt item. The MScan and SelfScan handlers each
 * work across several clicks. The receipt's IsSelfScan value and the Ptr of the EnableMScan or
 * EnableSelfScan button record which step comes next, and each click reads them to choose its
 * branch. The two modes refuse to start while the other is active, share the fields that
 * AddItemSCO fills, and are both reset by SelfScanDropped, which can also clear the receipt and
 * the loyalty card.
 */
#pragma warning disable
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.Configuration;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using System.Collections.Generic;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Forms;
using System.IO;
using Albeno.Pos.Discounts;
using Digits = Albeno.Pos.Formats.Digits;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Forms
{
    partial class Master
    {
        /// <summary>
        /// Read-only access to the fiscal device field that the gift card dialog and the slip
        /// printing below also receive.
        /// </summary>
        public Albeno.Pos.Devices.IFiscal Fiscal { get { return fiscal; } }

        #region Gift Card

        /// <summary>
        /// Sells a gift card only when an EFT terminal exists and a gift card item is configured
        /// with an Id above zero; otherwise a message is shown and nothing is recorded.
        /// </summary>
        public void buttonGiftCard_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;

            if (posTerminal == null)
            {
                MessageAlert.Show(this, string.Format("EFT terminal nije konfigurisan, opcija nije dostupna"));
                return;
            }

            // An Id of zero or less means no gift card item is set up; the else branch then shows
            // a message and sets Ptr to 1.
            if (giftCardExceptionalItemsOnReceipt.Id > 0)
            {
                // Refuses the sale when the receipt's own exceptional-item rule rejects adding
                // this item.
                if (receiptsMaster.Receipt.ExceptionOnExceptionalItemsOnReceipt(giftCardExceptionalItemsOnReceipt, giftCardExceptionalItemsOnReceipt.Id))
                {
                    MessageAlert.Show(this, Strings.List[746], Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    return;
                }

                // The barcode-mask flag, the fiscal device and the loyalty state are passed in. The
                // print manager read after the dialog may be null.
                using (GiftCard giftCard = new GiftCard(host, posTerminal, this, giftCardExceptionalItemsOnReceipt.HasBarCodeMask, fiscal, receiptModifiersManager.IsActive))
                {
                    // The dialog is modal, so DialogResult, Result and the print manager are all
                    // read after the cashier closes it.
                    giftCard.ShowDialog();
                    var printerGiftCard = giftCard.NonFiscalPrintManagerReject;
                    // A slip with argument 2 is printed only for an OK result that carries data. A
                    // non-OK close that has a print manager prints with argument 1 at the end of
                    // the block. An OK close with a null Result prints nothing.
                    if (giftCard.DialogResult == DialogResult.OK && giftCard.Result != null)
                    {
                        EftPaymentPrintSlip.Print(printerGiftCard, fiscal, 2);
                        
                        var itemRecord = ReceiptObjectsFactory.Instance.CreateRecord();
                        var itemReceipt = ReceiptObjectsFactory.Instance.CreateItem();

                        // host.Record fills the newly created record and item for the gift card
                        // item Id; a null return means success, and any Errors object is shown
                        // while the slip already printed stays printed.
                        Errors errors = host.Record(itemRecord, itemReceipt, 5, giftCardExceptionalItemsOnReceipt.Id, null, 0);
                        if (errors == null)
                        {
                            
                            // The quantity is set to the card total before the item is added, so
                            // the receipt line carries the charged amount as its count.
                            itemReceipt.Count = giftCard.Result.Total;
                            receiptsMaster.Add(itemRecord, 
                                               itemReceipt, 
                                               host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), 
                                               null);
                            // The gift card data, barcode and received EFT transaction, is
                            // attached only after the item is on the receipt.
                            itemReceipt.AdditionalDataOnReceiptItem = AdditionalDataOnReceiptItemTypeFactory.Create(AdditionalDataOnReceiptItemType.GiftCard, 
                                                                                                                   giftCard.BarKod, 
                                                                                                                   giftCard.Result.EftTransactionDataReceived);
                            
                            // Disables the Reset button and the pushed receipt list once the gift
                            // card line exists; nothing in this method enables them again.
                            buttonsController.GetButton(AdditionalButtonType.Reset).Enabled = false;
                            pushReceiptList.Enabled = false;
                        }
                        else
                        {
                            MessageAlert.Show(this, errors.Message);
                        }
                        
                    }
                    if (giftCard.DialogResult != DialogResult.OK && printerGiftCard != null)
                        EftPaymentPrintSlip.Print(printerGiftCard, fiscal, 1);
                }
            }
            else
            {
                MessageAlert.Show(this, Strings.List[679], Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                Ptr = 1;
            }
        }

        #endregion

        public void Replenish_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;

            MessageAlert.Show(
                this,
                "Opcija u fazi izrade...",
                Colors.Black,
                SystemColors.Control,
                Colors.GrayLight,
                Colors.Yellow);

            return;
        }

        #region MScan

        /// <summary>
        /// The first click, when the mode is not Mscan, reads a QR code, asks the fraud management
        /// proxy for a rescan type and registers the loyalty card. Later clicks take the else
        /// branch, which depends on the EnableMScan Ptr: 897 after setup, 898 after the basket
        /// scan, 896 after a reset. The handler is refused while a SelfScan basket is open.
        /// </summary>
        public void MScan_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;

            if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan)
            {
                MessageAlert.Show(this, "U procesu obrade Self-Scan korpe, opcija nije dostupna");
                return;
            }
            var retVal = string.Empty;
            // Collects per-barcode load errors in the rescan branch so they can be shown in one
            // alert.
            var retErr = string.Empty;
            if (receiptsMaster.IsSelfScan != ReceiptHandlerType.Mscan)
            {
                // A new MScan basket can start only when the receipt Total is zero or less.
                if (receiptsMaster.Receipt.Total > 0)
                {
                    MessageAlert.Show(this, "Ne možete da započnete Sken za tren ukoliko postoje stavke na računu.");
                    return;
                }

                #region nova logika
                // The proxy from any earlier basket is dropped first, so nothing from an earlier
                // basket is reused; a new one is created once the QR code is read.
                fraudManagementProxy = null;
                IScanQRCode scanQrRCode;
                // Fraud configuration is loaded on first use and cached in the field; a failing
                // check shows its message and ends this click.
                if (fraudMConfiguration == null)
                {
                    fraudMConfiguration = FraudConfigurator.OnInitFraudManagement(host);
                    Errors errorsConfigLog = FraudConfigurator.CheckFraudMConfiguration(fraudMConfiguration);
                    if (errorsConfigLog != null)
                    {
                        MessageAlert.Show(this, errorsConfigLog.Message);
                        return;
                    }
                }
                // When the button is in its reset state, 896, the bill is initialised before a new
                // basket starts.
                if (buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 896)
                	InitializeBill();
                // An already registered loyalty card is deactivated and the click ends; a further
                // click then starts the basket.
                if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                {
                    LoyaltyDeactivator(string.Empty);
                    return;
                }

                using (TextBoxInputReader inputReader = new TextBoxInputReader(InputReaderLayoutType.MScan, host))
                {
                    inputReader.ShowDialog(this);
                    // The parser result is null when the input dialog produced no usable QR data,
                    // which is treated as the cashier cancelling.
                    scanQrRCode = ScanQrRCodeParser.Create(inputReader.InputReaderItems);
                }
                if (scanQrRCode == null)
                {
                    MessageAlert.Show(this, "Odustali ste od Sken za tren opcije!!!");
                    return;
                }
                #region FraudManagementProxy
                fraudManagementProxy = new FraudManagementProxy(fraudMConfiguration, scanQrRCode, logOnPos);
                // CloseShopping must succeed before FraudManagement is asked for the rescan type;
                // a failure or a None type ends the click with the receipt mode unchanged.
                Errors errors = fraudManagementProxy.CloseShopping();
                if (errors != null)
                {
                    MessageAlert.Show(this, errors.Message);
                    return;
                }
                

                // FraudManagement runs with this form as owner and returns the rescan type that
                // the rest of the flow branches on.
                FraudRescanType fraudRescanType = fraudManagementProxy.FraudManagement(this);
                if (fraudRescanType == FraudRescanType.None)
                {
                    MessageAlert.Show(this, "ODUSTALI STE OD Sken za tren-a.");
                    return;
                }

                if (fraudManagementProxy != null)
                {
                    // Entry and exit log entries, codes 3021 and 3022, bracket the loyalty
                    // registration.
                    logOnPos.ActionLog("[INFO] [MSKEN_MLP_LOYALTY_INPUT - ULAZ]", 3021, ILogOnPosType.MLP_LOYALTY_INPUT);

                    string errorLog;
                    // Internal, SuperCard and GarraNor cards go through loyaltyCardValidator;
                    // other card types use loyaltySCO. In both cases an empty result or one
                    // starting with "*" counts as success.
                    if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal ||
                        host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard ||
                        host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
                    {
                        errorLog = loyaltyCardValidator.IdentifyReceiptRecover(new LoyaltyRegisterPromptBasic(scanQrRCode.CardCRD));
                        if (errorLog.Length == 0 || errorLog.StartsWith("*"))
                        {
                            // SuperCard and GarraNor register with the MScanDialogVelsaRen state,
                            // Internal with LoyaltyUI.
                            RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, 
                                                  host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard ||
                                                  host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor ?
                                                  FullState.MScanDialogVelsaRen : FullState.LoyaltyUI);
                        }
                        else
                        {
                            // A failed validator result deactivates the loyalty state here, and
                            // the check below then ends the click.
                            DeactivateOnLoyalty();
                        }
                    }
                    else
                    {
                        errorLog = loyaltySCO(new LoyaltyRegisterPromptBasic(scanQrRCode.CardCRD));
                    }
                    logOnPos.ActionLog("[INFO] [MSKEN_MLP_LOYALTY_INPUT - IZLAZ]", 3022, ILogOnPosType.MLP_LOYALTY_INPUT);

                    // Same success rule as above: only a non-empty result that does not start with
                    // "*" blocks MScan.
                    if (!string.IsNullOrEmpty(errorLog) && !errorLog.StartsWith("*"))
                    {
                        MessageAlert.Show(this,
                            "Greška prilikom prijave kartice, opcija Sken za tren nije dostupna.",
                            Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                        return;
                    }

                    // From here the receipt is in Mscan mode and the button holds 897, so the next
                    // click takes the else branch without the 898 abandon prompt.
                    receiptsMaster.IsSelfScan = ReceiptHandlerType.Mscan;
                    buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 897;
                    // For a full or partial rescan the cashier is told to scan the requested items
                    // and press the finishing button. For any other type the handler calls itself
                    // at once. That call lands in the else branch and, unless the proxy's
                    // GetRescanType reports a rescan, runs the basket scan with result Ok.
                    if (fraudRescanType == FraudRescanType.FullRescan || fraudRescanType == FraudRescanType.PartialRescan)
                    {
                        string statusText = fraudRescanType == FraudRescanType.FullRescan ? "ZAHTEVA SE KOMPLETNO SKENIRANJE POTROŠAČKE KORPE RADI PROVERE."
                            : $"Status korpe zahteva parcijalnu proveru!{System.Environment.NewLine}Broj artikala za proveru: {fraudManagementProxy.RescanCount}";

                        MessageAlert.Show(this, statusText +
                            System.Environment.NewLine + System.Environment.NewLine +
                            $"Kada završite skeniranje artikala za proveru pritisnite taster{System.Environment.NewLine}" +
                            $"[Ostalo\\ Kasa\\ Sken za tren – Završetak računa]");
                    }
                    else
                        MScan_Clicked(null, null);
                    return;
                }
                #endregion
                #endregion
            }
            else // === FraudReScan ===
            {
                // Mscan mode without a proxy has nothing to check, so the mode and the button
                // (896) are reset without clearing the receipt.
                if (fraudManagementProxy == null)
                {
                    receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
                    MessageAlert.Show(this, "Nema podataka za proveru potrošačke korpe.",
                           Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    return;
                }
                // Ptr 898 is set after a basket scan; a click in this state only offers to
                // abandon, and confirming clears the receipt and loyalty through SelfScanDropped.
                if (buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr == 898)
                {
                    // The second text, warning that items will be removed, is shown only when the
                    // receipt Total is above zero.
                    if (Permit.Show(this, "Da li želite da odustanete od Sken za tren računa", (receiptsMaster.Receipt.Total > 0) ? "Stavke će biti uklonjene!" : string.Empty))
                    {
                        fraudManagementProxy = null;
                        MessageAlert.Show(this, "Odustali ste od Sken za tren kupovine.");
                        SelfScanDropped(true);
                    }
                    return;
                }
                // For a partial or full rescan, the first click after setup finds an empty
                // receipt. The cashier confirms the rescan status and the click ends, so the items
                // are scanned before the next click sends them.
                if (fraudManagementProxy.GetRescanType == FraudRescanType.PartialRescan ||
                    fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan)
                {
                    // Permit forma
                    if (receiptsMaster.Receipt.Total == 0)
                    {
                        string statusText = fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan ? "ZAHTEVA SE KOMPLETNO SKENIRANJE POTROŠAČKE KORPE RADI PROVERE."
                           : $"Status korpe zahteva parcijalnu proveru!{System.Environment.NewLine}Broj artikala za proveru: {fraudManagementProxy.RescanCount}";

                        // Declining deactivates loyalty with the log text, resets the button to
                        // 896 and drops the proxy; the receipt mode stays Mscan, so the next click
                        // reaches the proxy-null reset above.
                        if (!Permit.Show(this, statusText, "Nastaviti?"))
                        {
                            string logText = "Odustali ste od Sken za tren kupovine." + System.Environment.NewLine;
                            LoyaltyDeactivator(logText);
                            buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
                            fraudManagementProxy = null;
                        }
                        return;
                    }
                }
                // Result starts as Ok, so when the proxy reports no rescan the basket scan runs
                // without a prompt; a Cancel from the three-way prompt matches neither branch
                // below and leaves everything unchanged.
                ThreeStateResultType result = ThreeStateResultType.Ok;
                if (fraudManagementProxy.GetRescanType == FraudRescanType.PartialRescan ||
                    fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan)
                {
                    // The special button enabled here returns Special, which is handled below as
                    // declining the whole basket.
                    Permit permit = new Permit("Da li želite da pošaljete artikle iz liste stavki na proveru?", "Izaberite opciju", true);
                    permit.StartPosition = FormStartPosition.CenterScreen;
                    permit.EnableSpecial(898);
                    permit.CustomButtonText(7, 6);
                    permit.ShowDialog(this);
                    result = permit.Result;
                }
                if (result == ThreeStateResultType.Special)
                { // decline 
                    fraudManagementProxy = null;
                    MessageAlert.Show(this, "Odustali ste od Sken za tren kupovine.");
                    SelfScanDropped(true);
                    return;
                }
                if (result == ThreeStateResultType.Ok)
                { // ok
                    const bool TEST_RECEIPT_ITEMS = false; // only for tests true
                    // FraudManagementScan receives the current receipt items; a non-null Error
                    // drops the proxy and clears the receipt and loyalty.
                    var errorsFraudManagementScanResponce = fraudManagementProxy.FraudManagementScan(receiptsMaster.Receipt.Items, TEST_RECEIPT_ITEMS);
                    if (errorsFraudManagementScanResponce.Error != null)
                    {
                        fraudManagementProxy = null;
                        MessageAlert.Show(this, "Greška prilikom provere potrošačke korpe, Sken za tren obustavljen.");
                        SelfScanDropped(true);
                        return;
                    }
                    // A rescan fault or a full rescan shows the display built by
                    // RescanFreudDisplayFactory from the rescan type and the response.
                    if (errorsFraudManagementScanResponce.RescanFault || fraudManagementProxy.GetRescanType == FraudRescanType.FullRescan)
                    {
                        var rescanFreudDisplayFactory = new RescanFreudDisplayFactory();
                        var rescanFreudInfoDisplay = rescanFreudDisplayFactory.Create(fraudManagementProxy.GetRescanType, errorsFraudManagementScanResponce);
                        rescanFreudInfoDisplay.Show(this);
                    }
                    // A partial rescan without a fault removes the cashier-scanned check items, so
                    // the receipt is rebuilt from the basket's barcode list in the loop below.
                    if (!errorsFraudManagementScanResponce.RescanFault && fraudManagementProxy.GetRescanType == FraudRescanType.PartialRescan)
                    {
                        receiptsMaster.Clear();
                        receiptsMaster.Refresh();
                        MessageAlert.Show(this, "Stavke za proveru su uklonjenje." + System.Environment.NewLine + "Lista će biti popunjena stavkama iz potrošačke korpe");
                    }

                    // Without a fault, and unless the rescan is full, each barcode from the
                    // proxy's list is added with count 1, first through AddItemSCO and then
                    // through InsertItemSCO. AddItemSCO writes into the form's shared fields,
                    // which InsertItemSCO then reads. A full rescan loads nothing here.
                    if (!errorsFraudManagementScanResponce.RescanFault && fraudManagementProxy.GetRescanType != FraudRescanType.FullRescan)
                    {
                        string insertItemSCOError;
                        foreach (string itemNotOnReceipt in fraudManagementProxy.GetBarCodeList)
                        {
                            string bc = itemNotOnReceipt;
                            returnValue = AddItemSCO(bc, 1, out ItemDetails, out getItemsDetailsResponceData, out recordgetItemDetails, out receiptItemgetItemDetails);
                            if (returnValue.Length == 0)
                            {
                                insertItemSCOError = InsertItemSCO(receiptItemgetItemDetails.Count, recordgetItemDetails, receiptItemgetItemDetails, -1);
                            }
                            else
                            {
                                insertItemSCOError = returnValue;
                            }
                            // Each failed barcode appends its error text, the barcode and a blank
                            // line, so two failures give two such blocks in one alert.
                            retErr += (string.IsNullOrEmpty(insertItemSCOError) ? string.Empty :
                                insertItemSCOError + "\nBarcode: " + bc + "\n\n");
                        }
                        if (!string.IsNullOrEmpty(retErr))
                        {
                            MessageAlert.Show(this, "Artikli sa greškom prilikom učitavanja: " +
                                System.Environment.NewLine + System.Environment.NewLine + retErr);
                        }
                    }
                    // The button moves to 898 after the scan attempt whether or not a rescan fault
                    // was found, so the next click offers only to abandon.
                    buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 898;
                    return;
                }

            }
        }
        #endregion

        #region SelfScan

        /// <summary>
        /// The first click registers a loyalty card and starts a transaction through
        /// SelfScan.BeginSelfScan. It then either loads the basket onto the receipt or, for a
        /// rescan, enters a full (687) or partial (680) check mode. Later clicks in SelfScan mode
        /// either rebuild the check collection or cancel the transaction header. The handler is
        /// refused while an MScan basket is open.
        /// </summary>
        public void SelfScan_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;
            if (receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan)
            {
                MessageAlert.Show(this, "U procesu obrade Sken za tren korpe, opcija nije dostupna");
                return;
            }
            // Each click that starts outside SelfScan mode initialises the bill first.
            if (receiptsMaster.IsSelfScan != ReceiptHandlerType.SelfScan)
            {
                InitializeBill();
            }

            if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan)
            {
                // Without a transaction header the mode cannot continue; the loyalty card is
                // deactivated and the mode set to None only when a card is registered.
                if (ssHeader == null)
                {
                    MessageAlert.Show(this, "Ne postoje podaci o zaglavlju transakcije u SELF SCAN modu." +
                        (receiptsMaster.LoyaltyCustomerIdentifier != null ? "\nLoyalty kartica koja je ranije prijavljena biće deaktivirana." : string.Empty),
                        Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                    {
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    }
                    return;
                }
                // 687 is the full-rescan state, set further below when the cashier picks a full
                // check.
                if (buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr == 687)
                {
                    // Cancel keeps the full check going. Special cancels the transaction header
                    // and resets the mode, button 681 and loyalty. Ok rebuilds the collection from
                    // the receipt.
                    Permit permitComplete = new Permit("Izbor opcija kada se nalazite u punoj proveri...", string.Empty, true);
                    permitComplete.EnableSpecial(680);
                    permitComplete.CustomButtonText(631, 688);
                    permitComplete.StartPosition = FormStartPosition.CenterScreen;
                    permitComplete.ShowDialog(this);
                    ThreeStateResultType result = permitComplete.Result;
                    if (result == ThreeStateResultType.Cancel)
                        return;
                    if (result == ThreeStateResultType.Special)
                    {
                        // If cancelling the header fails, nothing is reset and the cashier stays
                        // in SelfScan mode.
                        bool success = SelfScan.CancelSelfScanTransactionHeader(this, host.PosNumber, host.User.Point.Receipt, ssHeader);
                        if (!success)
                            return;
                        SelfScanDropped(true);
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                        buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 681;
                        buttonLoyalty.Enabled = true;
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    }
                    else
                    {   // Ok
                        // recreate selfScanItemCollection
                        selfScanItemCollection = new SelfScanItemsCollection();
                        // Rebuilds the collection from receipt lines with User zero or less. An
                        // accumulating line adds one entry per whole unit: Count 3 gives orders 1,
                        // 2, 3 and Count 2.5 gives two entries. For other lines twin skips the
                        // next non-accumulating line after one with a Pair. With A (Pair 1), B
                        // (Pair 0) and C (no pair), A gets order 1, B is skipped and C gets order
                        // 2.
                        int itemOrder = 0;
                        bool twin = false;
                        foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
                        {
                            if (item.User <= 0)
                            {
                                // same items at once
                                if (item.Accumulate)
                                {
                                    for (int index = 1; index <= (int)item.Count; index++)
                                    {
                                        ++itemOrder;
                                        selfScanItemCollection.AddItem(itemOrder, item.BarcodeOriginal != null ? item.BarcodeOriginal : item.Record.Barcode,
                                            ValuesBarcodePair.IdPairNoPair, false);
                                    }
                                    twin = false;
                                }
                                else
                                {
                                    if (twin)
                                        twin = false;
                                    else
                                    {
                                        ++itemOrder;
                                        selfScanItemCollection.AddItem(itemOrder, item.BarcodeOriginal != null ? item.BarcodeOriginal : item.Record.Barcode,
                                            ValuesBarcodePair.IdPairNoPair, false);
                                        if (!twin && item.Pair > -1)
                                            twin = true;
                                    }
                                }
                            }
                        }
                        // After rebuilding, the button leaves 687 for 680, so the next click takes
                        // the abandon prompt below.
                        buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 680;
                        return;
                    }
                }
                else
                {
                    // In any state other than 687, a click in SelfScan mode only offers to
                    // abandon; confirming cancels the header and, if that succeeds, clears the
                    // receipt and loyalty.
                    if (Permit.Show(this, "Nalazite se u SELF-SCAN mode-u. Odustati?", "Prijavljena loyalty kartica biće odjavljena."))
                    {
                        bool bres = SelfScan.CancelSelfScanTransactionHeader(this, host.PosNumber, host.User.Point.Receipt, ssHeader);
                        if (!bres)
                            return; // !cancelSelfScanTransactionHeader - razni razlozi
                        SelfScanDropped(true);
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                        buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 681;
                        buttonLoyalty.Enabled = true;
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    }
                }
            }
            else // not ReceiptHandlerType.SELF_SCAN
            {
                // A card registered before SelfScan starts is deactivated and the click ends; the
                // next click reads a card again.
                if (receiptsMaster.LoyaltyCustomerIdentifier != null)
                {
                    MessageAlert.Show(this, "Loyalty kartica koja je ranije prijavljena biće deaktivirana.", Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                    DeactivateLoyalty();
                    buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    return;
                }
                // ----- Citanje loyalty
                if (loyaltyCardValidator.Identify())
                {
                    // A successful card read registers the card and starts a new transaction.
                    // BeginSelfScan fills ssHeader and the collection by ref, and both are reset
                    // before the call.
                    RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, FullState.LoyaltyUI);
                    ssHeader = null;
                    selfScanItemCollection = new SelfScanItemsCollection();
                    
                    bool selfScanInitiated = SelfScan.BeginSelfScan(this, ref ssHeader, ref selfScanItemCollection, loyaltyCardValidator.CardNumber);
                    if (selfScanInitiated && ssHeader != null)
                    {
                        // A header marked for rescan offers a full check through the special
                        // button, a partial check, or cancel.
                        if (ssHeader.Rescan)
                        {
                            Permit permitComplete = new Permit("Izaberite vrstu provere potrošačke korpe...", string.Empty, true);
                            permitComplete.EnableSpecial(684);
                            permitComplete.CustomButtonText(632, 683);
                            permitComplete.StartPosition = FormStartPosition.CenterScreen;
                            permitComplete.ShowDialog(this);
                            ThreeStateResultType result = permitComplete.Result;
                            if (result == ThreeStateResultType.Cancel)
                            {
                                SelfScanDropped(true);
                                return;
                            }
                            if (result == ThreeStateResultType.Special)
                            {
                                // A full check returns without loading items; the cashier scans
                                // the basket with the button at 687 and the loyalty button
                                // disabled.
                                ssHeader.SetHeaderIsFullRescan(true);
                                receiptsMaster.IsSelfScan = ReceiptHandlerType.SelfScan;
                                buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 687;
                                buttonLoyalty.Enabled = false;
                                return;
                            }
                            else
                            {
                                // RescanSelfScan receives the header by ref, and the collection is
                                // then refreshed for that header's Pk_id before the chosen option
                                // is checked.
                                PartialRescanOptions options = SelfScan.RescanSelfScan(this, ref ssHeader);
                                SelfScan.RefreshItemsNewPkId(this, ssHeader.Pk_id, ref selfScanItemCollection);

                                if (options == PartialRescanOptions.Cancel)
                                {
                                    SelfScanDropped(true);
                                    return;
                                }
                                // RescanTrue enters partial check mode (680) without loading
                                // items; any other option clears Rescan and falls through to load
                                // the basket.
                                if (options == PartialRescanOptions.RescanTrue)
                                {
                                    ssHeader.Rescan = true;
                                    receiptsMaster.IsSelfScan = ReceiptHandlerType.SelfScan;
                                    buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 680;
                                    buttonLoyalty.Enabled = false;
                                    return;
                                }
                                else
                                {
                                    ssHeader.Rescan = false;
                                }
                            }
                        }

                        #region Add items to receipt
                        // Loads each collection barcode with a starting count of 1, after which
                        // the count is taken from the item AddItemSCO returns. A negative count
                        // goes through VoidItemRecover, zero or more through InsertItemSCO. Failed
                        // barcodes go into the clone flagged true and count as unknown. Loaded
                        // ones are copied only when they have a Pair, with that Pair.
                        decimal countItem = 1;
                        string insertItemsResult = string.Empty, errors = string.Empty;
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.SelfScan;
                        int recNum = 0, unknownNum = 0, item18Plus = 0, itemTagCount = 0, coverCount = 0;
                        SelfScanItemsCollection cloneSsItemCollection = new SelfScanItemsCollection();
                        foreach (KeyValuePair<long, ValuesBarcodePair> itemDataPair in selfScanItemCollection)
                        {
                            string barcode = itemDataPair.Value.Barcode;
                            countItem = 1;

                            returnValue = AddItemSCO(barcode, countItem, out ItemDetails, out getItemsDetailsResponceData, out recordgetItemDetails, out receiptItemgetItemDetails);
                            if (returnValue.Length == 0)
                            {
                                countItem = receiptItemgetItemDetails.Count;
                                if (countItem < 0)
                                {
                                    insertItemsResult = VoidItemRecover(barcode, countItem.ToString(), recordgetItemDetails, receiptItemgetItemDetails, false);
                                }
                                else
                                {
                                    insertItemsResult = InsertItemSCO(Math.Abs(countItem), recordgetItemDetails, receiptItemgetItemDetails, -1);
                                }
                            }
                            else
                            {
                                insertItemsResult = returnValue;
                            }
                            if (insertItemsResult.Length > 0)
                            {
                                errors += insertItemsResult + "\nBarcode: " + barcode + "\n\n";
                                cloneSsItemCollection.AddItem(itemDataPair.Key, barcode, ValuesBarcodePair.IdPairNoPair, true);
                                unknownNum += 1;   // flag po kom se mogu prebrojati nemapirani barkodovi
                            }
                            else
                            {
                                if (receiptItemgetItemDetails.Pair > -1)
                                    cloneSsItemCollection.AddItem(itemDataPair.Key, barcode, receiptItemgetItemDetails.Pair, false);
                                ++recNum;
                            }
                            // These counters feed the summary alert after the loop.
                            if (recordgetItemDetails.Item18Plus) ++item18Plus;
                            if (recordgetItemDetails.ItemAntiTheftTagSCO) ++itemTagCount;
                            if (recordgetItemDetails.Cover != null && recordgetItemDetails.Cover.Ptr > 0) ++coverCount;
                        }
                        if (recNum > 0)  // dodaj uspesno mapirane
                        {
                            // The clone's entries overwrite the same keys in the collection,
                            // storing failure flags and pair numbers.
                            foreach (KeyValuePair<long, ValuesBarcodePair> o in cloneSsItemCollection)
                            {
                                selfScanItemCollection[o.Key] = o.Value;
                            }
                            buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 680;
                            buttonLoyalty.Enabled = false;
                        }
                        else // postoje samo nemapirani ili nema spiska stavki za proveru
                        {
                            MessageAlert.Show(this, "Ne postoje validne stavke na zaglavlju SELF SCAN transakcije.", Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                        }
                        string msgSummary = string.Empty;
                        // The unknown total joins local failures with the header's own count, so 2
                        // failed barcodes and Broj_stavki_nepoznato of 3 give 5, followed by the
                        // collected errors. Each further count is separated by a blank line, and
                        // one alert shows them all.
                        if (unknownNum + ssHeader.Broj_stavki_nepoznato > 0)
                            msgSummary = "BROJ NEPOZNATIH ARTIKALA: " + (unknownNum + ssHeader.Broj_stavki_nepoznato) + "\n__________________________________\n\n" + errors;
                        if (item18Plus > 0)
                        {
                            if (msgSummary.Length > 0) msgSummary += "\n\n";
                            msgSummary += "Broj artikala sa oznakom 18+ : " + item18Plus;
                        }
                        if (itemTagCount > 0)
                        {
                            if (msgSummary.Length > 0) msgSummary += "\n\n";
                            msgSummary += "Broj artikala sa oznakom protiv krađe : " + itemTagCount;
                        }
                        if (coverCount > 0)
                        {
                            if (msgSummary.Length > 0) msgSummary += "\n\n";
                            msgSummary += "Broj artikala sa ambalažom : " + coverCount;
                        }
                        if (msgSummary.Length > 0)
                            MessageAlert.Show(this, msgSummary, Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow);
                        #endregion
                    }
                    else
                    {
                        // When BeginSelfScan fails or returns no header, the card just registered
                        // is deactivated and the mode set to None.
                        DeactivateLoyalty();
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                        receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                    }
                }
            }
        }

        /// <summary>
        /// Resets both scan modes. It optionally clears the receipt, sets the receipt mode to None,
        /// the SelfScan button to 681 and the MScan button to 896, and re-enables the loyalty
        /// button. With doVoidItems it also deactivates loyalty. Each call in this file passes true
        /// and ignores the result.
        /// </summary>
        private bool SelfScanDropped(bool doVoidItems)
        {
            try
            {
                if (doVoidItems)
                {
                    try
                    {
                        // A failure while clearing is shown in a message box, and the reset still
                        // continues.
                        receiptsMaster.Clear();
                        receiptsMaster.Refresh();
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message);
                    }
                }
                receiptsMaster.IsSelfScan = ReceiptHandlerType.None;
                buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr = 681;
                buttonsController.GetButton(AdditionalButtonType.EnableMScan).Ptr = 896;
                buttonLoyalty.Enabled = true;
                if (doVoidItems)
                    DeactivateLoyalty();
                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                return true;
            }
            catch
            {
                // An exception after the clearing step returns false; the steps completed before
                // it stay applied.
                return false;
            }
        }

        #endregion

        #region DiscountBestBeforeScales
        /// <summary>
        /// Applies the best-before discount for scale items to one line chosen in a dialog,
        /// together with its paired line.
        /// </summary>
        public void EnableDiscountBestBeforeScales_Clicked(object sender, EventArgs e)
        {
            if (DesignMode) return;
            IDiscountManualModifier discountModifier = new DiscountBestBeforeScalesItemModifier(host);
            List<DiscountBestBeforeScalesItem> DiscountBestBeforeScalesItems;
            // Accept validates the current items and an error is shown. The candidate list is then
            // read through a cast to the concrete modifier; if the cast fails or the list is null,
            // the method ends without logging.
            Errors errorsOnValidateStart = discountModifier.Accept(receiptsMaster.Receipt.Items);
            if (errorsOnValidateStart != null)
            {
                MessageAlert.Show(this, errorsOnValidateStart.Message);
                return;
            }
            try { DiscountBestBeforeScalesItems = ((DiscountBestBeforeScalesItemModifier)discountModifier).DiscountBestBeforeScalesItems; }
            catch { DiscountBestBeforeScalesItems = null; }
            if (DiscountBestBeforeScalesItems == null) return;
            logOnPos.ActionLog("[INFO] [RINFUZ PRED ISTEK ROKA - ULAZ]", 63, ILogOnPosType.MLP_BESTBEFORESCALES_START);
            int index = -1;
            Result resultInfo;
            using (BestBeforeScalesDiscount bestBeforeDiscount = new BestBeforeScalesDiscount(DiscountBestBeforeScalesItems,
                                                                                              receiptsMaster.Receipt.Items,
                                                                                              Strings.List[622],
                                                                                              host.User.Point.Sector.Unit.UseDiscountBlockType,
                                                                                              receiptsMaster.Current,
                                                                                              Strings.List[discountModifier.StringsID].ToUpper(),
                                                                                              host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt),
                                                                                              (BestBeforeScalesDiscountType)host.User.Point.StaticItems.GetInteger(StaticItemType.EnableButtonSnizenoRinfuz)))
            {
                bestBeforeDiscount.ShowDialog(this);
                // A CurrentId below zero means no line was chosen; nothing is applied and only the
                // exit log is written.
                index = bestBeforeDiscount.CurrentId;
                resultInfo = bestBeforeDiscount.GetResultInfo();
            }
            if (index > -1)
            {
                ReceiptItem receiptItem = receiptsMaster.Receipt.Items[index];
                // The shown amount adds the paired line's count, so 0.750 and 0.250 give 1.000,
                // formatted N3 with Digits.LocalFull.
                decimal amountAll = receiptItem.Count;
                if (receiptItem.Pair > -1)
                    amountAll += receiptsMaster.Receipt.Items[receiptItem.Pair].Count;
                string msg = resultInfo.Name;
                string details = Strings.List[853] + Environment.NewLine + amountAll.ToString("N3", Digits.LocalFull);
                bool accepted = Permit.Show(this, msg, details);
                if (!accepted)
                {
                    // Declining logs a stop with code 64 and returns, so the exit log at the end
                    // is not written as well.
                    logOnPos.ActionLog("[INFO] [RINFUZ PRED ISTEK ROKA - ODUSTAO]", 64, ILogOnPosType.MLP_BESTBEFORESCALES_STOP);
                    return;
                }
                // Both lines get the discount, and both fiscal PLUs are set from the chosen line's
                // Record.Ptr, the paired line included; the draft is rebuilt and the list
                // refreshed afterwards.
                discountModifier.Apply(receiptItem, DiscountBestBeforeScalesItems, Albeno.Pos.Discounts.DiscountType.DiscountBestBeforeScalesItem);
                host.SetFiscalTradeItemPlu(receiptItem.Fiscal, receiptItem.Record.Ptr);
                if (receiptItem.Pair > -1)
                {
                    discountModifier.Apply(receiptsMaster.Receipt.Items[receiptItem.Pair], DiscountBestBeforeScalesItems, Albeno.Pos.Discounts.DiscountType.DiscountBestBeforeScalesItem);
                    host.SetFiscalTradeItemPlu(receiptsMaster.Receipt.Items[receiptItem.Pair].Fiscal, receiptItem.Record.Ptr);
                }
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
                receiptsMaster.Refresh();
            }
            logOnPos.ActionLog("[INFO] [RINFUZ PRED ISTEK ROKA- IZLAZ]", 64, ILogOnPosType.MLP_BESTBEFORESCALES_STOP);
        }
        #endregion
    }
}
