/*
 * Closes the current sale on the fiscal printer and runs the steps that follow it, plus a few
 * checks and the embassy non-fiscal mode. CloseBill drives the work in a fixed order: it checks
 * the previous receipt state, shows change, sets header lines, checks and adds trade items, writes
 * the bill to the database, finishes any self-scan transaction, adds payments and closes the
 * receipt. After that it prints the non-fiscal reports, can print a cash account copy and runs the
 * embassy finish step. CloseBill returns 0 on success and a non-zero code otherwise. Cover checks
 * that packaging quantities are covered on the receipt, and Detect compares the printer serial
 * with the configured one. The embassy members keep the embassiesNonFiscalModel and partnerProxy
 * fields, which CloseBill reads when it builds the fiscal parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using Albeno.Commons.Binary;
using Albeno.Displays.Ocd.Client;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UtilityBillPayment;
using Digits = Albeno.Pos.Formats.Digits;
using Point = System.Drawing.Point;
using TradeItem = Albeno.Pos.Devices.TradeItem;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    ///   Summary description for Master.
    /// </summary>
    internal partial class Master : Base,
        IManualBillDiscountPerformer,
        IDiscountReporter,
        IDiscountPointItemsExtension,
        IGetCountDiscountPerformer,
        IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Checks that each packaged, non-weighted record with a positive count is covered by
        /// enough cover quantity on the receipt. The first pass sums the cover quantity per target
        /// pointer. The second pass subtracts each packaged record's count from its entry. Example:
        /// two records of count 2, each with a cover of count 1 pointing at record 7, give
        /// covers[7] = 4. A packaged record 7 with count 5 leaves -1, so the check fails. On
        /// failure packages are removed and false is returned.
        /// </summary>
        private bool Cover()
        {
            bool result = true;
            // Keyed by the pointer of the record a cover belongs to; a repeated key adds to the
            // existing entry because SortedList.Add would throw on a duplicate key.
            SortedList covers = new SortedList();
            foreach (ReceiptRecord record in receiptsMaster.Receipt.Records)
                if (record.Cover != null)
                    if (covers.Contains(record.Cover.Ptr))
                        ((Receipt.Cover)covers[record.Cover.Ptr]).Count +=
                            (record.Count*record.Cover.Count);
                    else
                        covers.Add(record.Cover.Ptr,
                                   new Receipt.Cover(record.Cover.Ptr,
                                                     (record.Count*
                                                      record.Cover.Count)));
            Receipt.Cover cover;

            // Only records flagged HasPackage, not flagged IsItemWeighted and with Count above
            // zero are checked; others are ignored whatever their covers.
            foreach (ReceiptRecord record in receiptsMaster.Receipt.Records)
                if (((record.Flags & (int)ReceiptRecordFlag.HasPackage) ==
                     (int)ReceiptRecordFlag.HasPackage)
                    &&
                    ((record.Flags & (int)ReceiptRecordFlag.IsItemWeighted) !=
                     (int)ReceiptRecordFlag.IsItemWeighted)
                    && (record.Count > 0))
                {
                    if (Logger.Log.IsDebugEnabled)
                        Logger.Log.DebugFormat("Checking packaging for record {0}", record.Ptr);
                    if (covers.Contains(record.Ptr))
                    {
                        // The entry is mutated in place, so if two packaged records shared the
                        // same pointer, the second would see what the first left over.
                        cover = (Receipt.Cover) covers[record.Ptr];
                        cover.Count -= record.Count;

                        // Exactly enough cover (a result of zero) passes.
                        if ((cover.Count >= 0))
                        {
                            continue;
                        }
                        else
                        {
                            // The loop stops at the first uncovered record, so only one message is
                            // shown even if several records are short.
                            Logger.Log.Warn("Packaging check failed.");
                            result = false;
                            Message.Show(this, Strings.List[2], Strings.List[232],
                                         record.Fiscal.NameItemScreenDisplay);
                            break;
                        }
                    }
                    else
                    {
                        // A packaged record with no cover entry at all fails the same way as one
                        // whose cover is too small.
                        Logger.Log.Warn("Packaging check failed.");
                        result = false;
                        Message.Show(this, Strings.List[2], Strings.List[232],
                                     record.Fiscal.NameItemScreenDisplay);
                        break;
                    }
                }

            covers.Clear();

            // Packages are removed only when the check failed.
            if (!result)
                RemovePackages();

            return result;
        }

        /// <summary>
        /// Returns null when detection is off. When it is on, returns the printer's own error if
        /// Detects reports one, Errors(29) if the reported serial differs from the "fp.serial"
        /// setup value, and null when the serials match.
        /// </summary>
        private Errors Detect()
        {
            Errors result = null;
            if (fiscal.FlagDetect)
            {
                Detects detects = new Detects();
                if ((result = fiscal.Detects(detects)) == null)
                    return detects.Serial.Equals(Setup.Get("fp.serial", "xxxxx")) ? null : new Errors(29);
            }
            return result;
        }

        /// <summary>
        /// Appends "[PosNumber-Receipt]" to the printer's receipt number label; with PosNumber 3
        /// and receipt 120 the suffix is "[3-120]". CloseBill sends it as the pointer header line.
        /// </summary>
        private string GetFormattedPoint()
        {
            return fiscal.ReceiptNoLabeler() + string.Format("[{0}-{1}]", host.PosNumber,
                                                             host.User.Point.Receipt);
        }

        /// <summary>
        /// Prints each non-empty collection as a separate non-fiscal document after adding header
        /// and trailer lines. The caller's collections are changed in place. Null or empty input
        /// prints nothing.
        /// </summary>
        private void PrintReports(IList<StringCollection> documents)
        {
            if ((documents != null) && (documents.Count > 0))
            {
                // Uses the point's receipt counter minus one, so with Receipt 121 and PosNumber 3
                // the trailer line reads "[3-120]".
                string aux = "[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]";

                // The documents are logged before the header and trailer lines are added, so the
                // log holds the undecorated text.
                logOnPos.ActionLogStringCollection(documents, (short) 50,
                                                   ILogOnPosType.MLP_RECEIPT_NONFISCAL_INFO);
                foreach (StringCollection document in documents)
                    if (document.Count > 0)
                    {
                        // Four lines go on top: unit, sector and point names, then a separator
                        // string; the same separator, the receipt tag and the user name close the
                        // document.
                        document.Insert(0, host.User.Point.Sector.Unit.Name);
                        document.Insert(1, host.User.Point.Sector.Name);
                        document.Insert(2, host.User.Point.Name);
                        document.Insert(3, Strings.List[185]);
                        document.Add(Strings.List[185]);
                        document.Add(aux);
                        document.Add(host.User.Name);
                        // Only the TmSrb printer gets an extra timestamp line at the end.
                        if (fiscal is TmSrb)
                        {
                            document.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                        }
                        Logger.Log.Debug("Creating non-fiscal document at the fiscal printer.");
                        // A non-null result from the printer is an error. The pending document is
                        // skipped and the method returns, so any remaining documents are not
                        // printed.
                        if (fiscal.PrintNonFiscalReceipt(null, document) != null)
                        {
                            Logger.Log.Warn(
                                "Error has been detected while creating non-fiscal document.");
                            SkipDocument();
                            return;
                        }
                    }
            }
        }

        /// <summary>
        /// Prints a single non-fiscal slip with the total cumulative discount. Nothing is printed
        /// when no discount object exists or its total is zero. Unlike PrintReports, a printer
        /// error here is only logged and no document is skipped.
        /// </summary>
        private void PrintReportsCummulativeDiscount(Draft draft, string currencyDisplayShortName)
        {
            if (draft.TotalAppliedDiscount == null) return;
            if (draft.TotalAppliedDiscount.Total == 0) return;

            StringCollection document = new StringCollection();

            // Same receipt tag as in PrintReports, built from the receipt counter minus one.
            string aux = "[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]";

            document.Insert(0, host.User.Point.Sector.Unit.Name);
            document.Insert(1, host.User.Point.Sector.Name);
            document.Insert(2, host.User.Point.Name);
            document.Insert(3, Strings.List[185]);
            document.Insert(4, string.Empty);
            document.Insert(5, Strings.List[440]);
            document.Insert(6, string.Format(Strings.List[441], draft.TotalAppliedDiscount.Total.ToString("N2", Digits.LocalFull), currencyDisplayShortName));
            document.Insert(7, string.Empty);
            document.Insert(8, Strings.List[185]);
            document.Insert(9, aux); //status linija na kraju ...[369-2056]
            document.Insert(10, host.User.Name);
            Logger.Log.Debug("Creating non-fiscal document /cummulative discount #ref StatItem 4058/ at the fiscal printer.");
            if (fiscal.PrintNonFiscalReceipt(null, document) != null)
            {
                Logger.Log.Warn(
                    "Error has been detected while creating non-fiscal document./cummulative discount #ref StatItem 4058/");
            }
        }

        /// <summary>
        /// Shows the change due under the receipt. Nothing is shown in SCO mode or when the
        /// configured timer is negative.
        /// </summary>
        private void DisplayChange(decimal totalAmount, decimal totalTender)
        {
            int timerChangeDisplayed =
                host.User.Point.StaticItems.GetInteger(StaticItemType.DisplayChangeLabelTimer);
            if (Albeno.Pos.SCO.Configuration.JE_SCO || (timerChangeDisplayed < 0))
                return;
            // Change is tender minus amount; with 1000 tendered on 850.50 it is 149.50. Zero or
            // negative change hides the label in InitializeComponentAlert.
            decimal changeDisplayed = totalTender - totalAmount;

            InitializeComponentAlert(changeDisplayed, timerChangeDisplayed);
        }

        /// <summary>
        /// Creates the change label lazily on the first call and reuses it afterwards, so
        /// timeInterval only takes effect when the label is created.
        /// </summary>
        private void InitializeComponentAlert(decimal change, int timeInterval)
        {
            if (labDisplayChange == null)
            {
                // The label spans the receipt panel width less 10 pixels and is 35 pixels high.
                labDisplayChange = new LabelAlertFrame(string.Empty, Colors.Red, Colors.Orange,
                                                       new Size(receiptsMaster.Width - 10, 35),
                                                       timeInterval);
                labDisplayChange.MessageFont = Fonts.Bold14;
                labDisplayChange.Name = "labDisplayChange";
                labDisplayChange.Size = new Size(receiptsMaster.Width - 10, 35);
                labDisplayChange.TabIndex = 12;
                receiptsMaster.Controls.Add(labDisplayChange);
            }

            // Positive change puts the label 5 pixels from the left and 3 pixels above the bottom
            // of the receipt panel. Otherwise it is moved off-screen to (8000, 8000) instead of
            // being removed.
            labDisplayChange.Location = change > 0
                                            ? new Point(5,
                                                        receiptsMaster.Height -
                                                        labDisplayChange.Height - 3)
                                            : new Point(8000, 8000);
            // The text is the change label string plus the amount formatted "N2"; hidden labels
            // get empty text.
            labDisplayChange.MessageSet = change > 0
                                              ? (Strings.List[378] + ": " +
                                                 change.ToString("N2", Digits.LocalFull))
                                              : string.Empty;
            // Forces the receipt panel to repaint so the moved label shows at once.
            receiptsMaster.Invalidate();
        }

        /// <summary>
        /// Shows each draft message in order with its header, text and footer; in SCO mode none are
        /// shown.
        /// </summary>
        private void DisplayMessages(IList<DraftMessage> messages)
        {
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
                return;
            foreach (DraftMessage message in messages)
                Message.Show(this, message.Header, message.Message, message.Footer);
        }

        /// <summary>
        /// Runs the full fiscal close for a draft. Returns 0 on success. Returns 85 on a header,
        /// item check, operator or open error, or when a state correction fails. Returns 86 or -86
        /// when a later step fails and Skip succeeds or fails. Returns 349 or -348 for some close
        /// failures. reset is set only when the database write reports Reset, and onError only on
        /// the final fall-through to 85.
        /// </summary>
        private int CloseBill(Draft draft, bool drawer, bool carder, ref bool reset, ref Errors onError)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Closing bill on the fiscal printer (drawer = {0}, carder = {1}).", drawer, carder);

            Albeno.Pos.Devices.ThermalPrinter.ReceiptStateType receiptState;
            bool skipResult;
            // With online fiscalization the last saved receipt state is read from setup,
            // defaulting to Closed. Any other state stops and asks the operator before a new
            // receipt is started.
            if (fiscal.OnLineFiscalization)
            {
                receiptState =
                    (Albeno.Pos.Devices.ThermalPrinter.ReceiptStateType)
                    Setup.Get("pos.receipt.state", (int) Albeno.Pos.Devices.ThermalPrinter.ReceiptStateType.Closed);

                // Logged at error level whatever the state is, so each online close leaves this
                // line in the log.
                Logger.Log.ErrorFormat("Close receipt on CloseBill() method, pos.receipt.state flag ({0}).", receiptState);

                if (receiptState != Albeno.Pos.Devices.ThermalPrinter.ReceiptStateType.Closed)
                {
                    bool dr = Permit.Show(this, "STATUS PRETHODNOG RAČUNA NIJE U STATUSU: ZATVOREN" + Environment.NewLine + "(ukoliko je prethodna transakcija završena uspešno izaberite opciju DA)", "Da li želite da ispravite status računa?");
                    // If the operator declines, or Skip succeeds, the close goes on normally; only
                    // a failed Skip ends the method here.
                    if (dr)
                    {
                        Logger.Log.ErrorFormat("Atempting to fix current receipt state...calling Skip() method...ReceiptStateType:{0}", receiptState);

                        skipResult = Skip();
                        if (skipResult == false)
                        {
                            Logger.Log.ErrorFormat("Correction atempt declined...Skip() method failed");
                            MessageAlert.Show(this, "KOREKCIJA STATUSA NEUSPEŠNA, NAKON ZATVARANJA PORUKE KASA ĆE SE RESTARTOVATI" + Environment.NewLine + "MOLIMO SAČEKAJTE DA SE POJAVI PROZOR ZA PRIJAVU...");
                            // The application restart is requested before 85 is returned, and
                            // onError is left untouched on this path.
                            ApplicationManager.RestartApp(this);

                            return 85;
                        }
                    }
                }
            }

            Errors error;
            // The receipt number is taken before any printing and is used later as the receipt id
            // of the self-scan transaction.
            long receipt = host.User.Point.Receipt;

            // Change is shown from the draft totals before anything is sent to the printer.
            DisplayChange(draft.Items.Total, draft.Payments.Total);

            // Change order od payments (cash should be last one)
            PaymentSorter.ReorderCashAtLastPosition(draft.Payments);

            // The drawer opens before any header line is set, so it opens even if the close fails
            // later.
            if (drawer)
            {
                Logger.Log.Debug("Opening drawer.");
                fiscal.Drawer();
            }

            SkipDocument();
            ClerkAnalytics.Show(draft);
            // Three header lines are set in sequence and each runs only if the previous one
            // returned no error. Any failure drops to the end of the method, which returns 85 with
            // that error.
            if ((error = fiscal.Header(fiscal.LinePtr, GetFormattedPoint())) == null)
                if ((error = fiscal.Header(fiscal.LineUser, string.Empty)) == null)
                {
                    // The promo line comes from PromoL1 when the sector has one, else from the
                    // draft's Line1, else it stays empty.
                    string promo = string.Empty;
                    if (host.User.Point.Sector.PromoL1 != null)
                        promo = PromoL1(draft);
                    else if (draft.Line1 != null)
                        promo = draft.Line1;
                    if ((error = fiscal.Header(fiscal.Line1, promo)) == null)
                    {
                        Logger.Log.Debug(
                            "Headers have been successfully set. Preparing trade items.");

                        // Items are reordered for this printer before the check loop, so checking
                        // and adding later walk the same order.
                        DraftItemSorterFactory.Reorder(draft.Items, fiscal);

                        foreach (DraftItem draftItem in draft.Items)
                        {
                            TradeItem item = draftItem.Fiscal;
                            if (Logger.Log.IsDebugEnabled)
                                Logger.Log.DebugFormat("Preparing trade item {0}.", item);

                            // Tariff is reset for each item. A positive value back from
                            // CheckTradeItem is stored negated on the draft item: a returned 4
                            // becomes -4.
                            int tariff = 0;
                            if ((error = fiscal.CheckTradeItem(item, false, ref tariff)) != null)
                            {
                                if (Logger.Log.IsErrorEnabled)
                                    Logger.Log.ErrorFormat(
                                        "Error {0} ({1}) has been detected while attempting to check trade item {2} with fiscal printer.",
                                        error.Ptr, error.Message, item);
                                // The first failing item ends the loop with error set, which skips
                                // every later step and leads to 85.
                                break;
                            }
                            else if (tariff > 0)
                            {
                                if (Logger.Log.IsWarnEnabled)
                                    Logger.Log.WarnFormat(
                                        "Fiscal printer has returned (different) tariff. Changing tariff to the negative returned value.");

                                draft.Items.Tariff(item.Ptr, -tariff);
                            }
                        }

                        if (error == null)
                        {
                            if ((error = fiscal.SetOperatorName(host.User.Name)) == null)
                            {
                                Logger.Log.Debug(
                                    "Trade items check has been completed successfully. Proceeding with the fiscal receipt.");

                                // The receipt counts as a service receipt only when void items are
                                // kept off the receipt, the receipt total is zero or below and
                                // there is at least one item. Any exception while reading these
                                // values leaves it false.
                                bool isService = false;

                                try
                                {
                                    if (noVoidItemsOnReceipt && (receiptsMaster.Receipt.Total <= 0.0M) && (receiptsMaster.Receipt.Items.Count > 0))
                                        isService = true;
                                }
                                catch
                                {
                                    isService = false;
                                }

                                ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics(isService);

                                EmbassiesNonFiscalModelConfiguration embConfiguration = EmbassiesNonFiscalFactory.GetEmbassiesNonFiscalModelConfiguration(embassiesNonFiscalModel, partnerProxy);

                                // Fiscal parameters combine the card flag, partner data, the
                                // embassy configuration from EmbassiesNonFiscal_Clicked, the cash
                                // account flag and the buyer id setting for company cards.
                                receiptsStatistics.ReceiptFiscalParameter = new ReceiptFiscalParameterGenerator().SetParameter(carder, draft.PartnerInfoOnDocument, this, fiscal, embConfiguration, partnerProxy, flagCashAccount, host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableBuyerIdOnCompanyCards));

                                // A buyer id from the NCR SCO collection replaces the generated
                                // parameters and is stored as receipt header data. It is then
                                // cleared, so it is used for one receipt only.
                                if ((ncrScoItemCollection!=null)&&(!String.IsNullOrEmpty(ncrScoItemCollection.BuyerId)))
                                {
                                    receiptsStatistics.ReceiptFiscalParameter = new ReceiptFiscalParameter(new ReceiptFiscalParameterClean(ncrScoItemCollection.BuyerId));
                                    draft.RacunZaglavljePodatak = new RacunZaglavljePodatak(0L, InsertRacunZaglavljePodatakType.BuyerIdOnReceiptFlag, ncrScoItemCollection.BuyerId);
                                    ncrScoItemCollection.SetBuyerId(string.Empty);
                                }

                                IPartnerInfoOnDocument partnerInfoOnDocument = new PartnerInfoOnDocumentFactory().Create(partnerProxy);
                                receiptsStatistics.PartnerInfoOnDocument = partnerInfoOnDocument.Get();
                                // Opening the receipt fills receiptsStatistics, which later
                                // supplies the receipt number, the void flag, the Tag and the
                                // header data.
                                if ((error = fiscal.OpenFiscalReceipt(receiptsStatistics, fiscal.User,
                                                                      host.PosNumber)) == null)
                                {
                                    Logger.Log.Debug(
                                        "Fiscal receipt opening has been completed successfully. Proceeding with adding items.");

                                    // The draft's fiscal number is the statistics receipt value
                                    // plus one, e.g. 500 gives 501.
                                    draft.Fiscal = receiptsStatistics.Receipt + 1;

                                    foreach (DraftItem draftItem in draft.Items)
                                    {
                                        // When void items are kept off the receipt, draft items
                                        // whose DateUser has been set are not sent to the printer.
                                        if (noVoidItemsOnReceipt && draftItem.DateUser > DateTime.MinValue)
                                            continue;
                                        if (
                                            !AddReceiptItem(draftItem.Fiscal, draftItem.Count,
                                                            draftItem.Price, draftItem.Off))
                                        {
                                            Logger.Log.Error(
                                                "Adding receipt item failure has been detected. Trying to skip fiscal receipt and returning corresponding error.");

                                            // The bill is not yet in the database at this point. A
                                            // failed item only skips the printer receipt: 86 if
                                            // Skip succeeds, -86 if it does not.
                                            return Skip() ? 86 : -86;
                                        }
                                    }

                                    Logger.Log.Debug("Creating bill in a database.");

                                    // Under online fiscalization the header data is rebuilt from
                                    // the statistics, replacing any buyer id data set earlier.
                                    if (flagCashAccount.FlagCashAccount == FlagCashAccountType.OnLineFiscalization)
                                        draft.RacunZaglavljePodatak = new RacunZaglavljePodatakBuilder().Create(receiptsStatistics, InsertRacunZaglavljePodatakType.BuyerIdOnReceiptFlag);

                                    // The database write gets true as its training flag only in
                                    // TrainingLite mode. An error sets reset when the error asks
                                    // for it, then skips the receipt with the same 86/-86 rule.
                                    if (
                                        (error =
                                         host.Draft(draft, carder,
                                                    trainingMode ==
                                                    TrainingModeFiscalType.TrainingLite
                                                        ? true
                                                        : false, null)) !=
                                        null)
                                    {
                                        Logger.Log.Error("Error has been detected while creating bill in a database. Trying to skip fiscal receipt and returning corresponding error.");

                                        if (error.Reset)
                                            reset = true;

                                        return Skip() ? 86 : -86;
                                    }

                                    Logger.Log.Debug("Bill has been created successfully in a database. Proceeding with adding payments to the fiscal receipt.");

                                    // ZakljuÄŤivanje SelfScan nakon sto je zakljuceno fisaklno 
                                    if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan)
                                    {
                                        // Without a self-scan header no transaction is stored, but
                                        // the self-scan state below is still cleared.
                                        if (ssHeader != null)
                                        {
                                            string keyParameter = "";
                                            // Unless this is a rescan, each receipt item whose
                                            // DateUser year is after 2000 is removed from the
                                            // self-scan collection by barcode and pair; a pair of
                                            // -1 is passed as its own flag.
                                            foreach (ReceiptItem recitem in receiptsMaster.Receipt.Items)
                                            {
                                                // Ukoliko je rescan nece izbaciti , nista nece raditi sa rescanom tj neka se i dalje ispisuje gresak
                                                if ((recitem.DateUser.Year > 2000) && (ssHeader.Rescan == false))
                                                {
                                                     selfScanItemCollection.RemoveItemByValue(recitem.Record.Barcode, recitem.Pair, (recitem.Pair == -1), host.Scales.Regular, host.Scales.RegularSpecial);
                                                }

                                            }
                                            // The plain procedure is used unless the header is a
                                            // full rescan, which switches to the full-scan
                                            // procedure and key.
                                            string insertProc = "sp_InsertSelfScanTransactionOut";
                                            if (!ssHeader.IsFullRescan)
                                            {
                                                keyParameter =
                                                    selfScanItemCollection.GetKeyParameter_ON_TEST(true, receiptsMaster.Receipt.Records, ssHeader.Rescan, host.Scales.Regular, host.Scales.RegularSpecial, host,
                                                                                                   posConfiguration.QuantityWeightBarcodes, receiptsMaster.Receipt.Items);    
                                            }
                                            else
                                            {
                                                // Only while the self-scan button pointer is 687 is
                                                // the collection rebuilt from the receipt; the
                                                // pointer is then set to 680, so a later close does
                                                // not rebuild it again.
                                                if (buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr == 687)
                                                {
                                                    selfScanItemCollection = new SelfScanItemsCollection();
                                                    // Ids are numbered from 1 in receipt order, and only
                                                    // items whose User is zero or below are taken.
                                                    int itemId = 0;
                                                    bool isOkayToAdd = false;
                                                    foreach (ReceiptItem recitem in receiptsMaster.Receipt.Items)
                                                    {
                                                        if (recitem.User <= 0)
                                                        {
                                                            // An accumulated item adds one entry per unit, so a
                                                            // count of 3 adds three ids; it also clears the
                                                            // pairing flag.
                                                            if (recitem.Accumulate == true)
                                                            {
                                                                for (int j = 1; j <= recitem.Count; j++)
                                                                {
                                                                    itemId++;
                                                                    // The entry uses the original barcode when one
                                                                    // exists, else the record's barcode.
                                                                    selfScanItemCollection.AddItem(itemId,
                                                                                                   recitem.
                                                                                                       BarcodeOriginal !=
                                                                                                   null
                                                                                                       ? recitem.
                                                                                                             BarcodeOriginal
                                                                                                       : recitem.
                                                                                                             Record.
                                                                                                             Barcode,
                                                                                                   -1, false);
                                                                }
                                                                isOkayToAdd = false;
                                                            }
                                                            else if (isOkayToAdd == true)
                                                            {
                                                                isOkayToAdd = false;
                                                            }
                                                            else
                                                            {
                                                                itemId++;
                                                                selfScanItemCollection.AddItem(itemId,
                                                                                               recitem.BarcodeOriginal !=
                                                                                               null
                                                                                                   ? recitem.
                                                                                                         BarcodeOriginal
                                                                                                   : recitem.Record.
                                                                                                         Barcode, -1, false);
                                                                if ((isOkayToAdd == false) && (recitem.Pair > -1))
                                                                {
                                                                    isOkayToAdd = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Ptr =
                                                        680;
                                                }
                                                // The full-scan key is built from the collection as
                                                // it stands, whether it was rebuilt just above or
                                                // not.
                                                keyParameter = selfScanItemCollection.GetKeyParameter_FULLSCAN();
                                                insertProc = "sp_InsertSelfScanTransactionOutFullScan";

                                            }

                                            // Stored under the receipt number captured before
                                            // printing, with the rescan flag and the chosen
                                            // procedure name.
                                            SelfScan.InsertSelfScanTransactionOut(this, host.PosNumber, receipt,
                                                                                  ssHeader, keyParameter,
                                                                                  ssHeader.Rescan, insertProc);
                                        }
                                        // Self-scan state is cleared after a self-scan close
                                        // whether or not a transaction was inserted.
                                        SelfScanDropped(false);
                                        ssHeader = null;
                                        selfScanItemCollection = new SelfScanItemsCollection();

                                    }

                                    // Stays true until at least one payment is added to the
                                    // printer. It then decides whether a failed close drops the
                                    // database bill, and whether cash account printing and the
                                    // embassy finish step run.
                                    bool flagCashAccountAcces = true;

                                    if (draft.Payments != null)
                                    {
                                        // The extra non-fiscal text is set before the loop and
                                        // cleared after each payment, so only the first payment in
                                        // the loop sees a non-null list.
                                        fiscal.AdditionalInfoNonFiscalTextList = OnSetTransactionCardOnline(draft);
                                        PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments,
                                                                                         backsReturnedGoods);
                                        foreach (Payment payment in draft.Payments)
                                        {
                                            // A failed payment is only logged; the loop goes on
                                            // with the rest, and the receipt is still closed
                                            // below.
                                            if (AddReceiptPayment(payment, payment.Total))
                                                flagCashAccountAcces = false;
                                            else if (Logger.Log.IsErrorEnabled)
                                                Logger.Log.ErrorFormat(
                                                   "Adding payment {0} to the fiscal receipt has failed.", payment);
                                            fiscal.AdditionalInfoNonFiscalTextList = null;
                                        }
                                    }
                                    // Stays at its defaults unless ReceiptFault runs, which needs
                                    // the paid-fault flag on a non-void receipt; its Amount and
                                    // Tender feed the reprint display.
                                    FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
                                    if (fiscal.FlagPaidFault && !receiptsStatistics.VoidReceipt)
                                        ReceiptFault(fiscal.FaultLimit, ref fiscalTransactionState);

                                    ReceiptCloseResultType receiptCloseResult = ReceiptClose(receiptsStatistics, draft);
                                    if (receiptCloseResult != ReceiptCloseResultType.isOk)
                                    {
                                        // This result returns 349 at once, without dropping the
                                        // database bill or skipping the printer receipt.
                                        if (receiptCloseResult == ReceiptCloseResultType.isNotOkFiscalize)
                                            return 349;

                                        Logger.Log.Error(
                                            "Closing fiscal receipt error has been detected on fiscal printer. Handling error.");

                                        // With FlagSkipOff the bill is dropped from the database
                                        // without a skip. A statistics Tag of 348 returns -348;
                                        // any other tag returns 349.
                                        if (fiscal.FlagSkipOff)
                                        {
                                            if (receiptsStatistics.Tag == 348)
                                            {
                                                host.DraftDrop(draft.Ptr);
                                                return -348;
                                            }
                                            host.DraftDrop(draft.Ptr);
                                            return 349;

                                        }
                                        // The bill is already in the database here. It is dropped
                                        // only when no payment reached the printer, and then the
                                        // receipt is skipped with the 86/-86 rule.
                                        if (flagCashAccountAcces)
                                        {
                                            host.DraftDrop(draft.Ptr);
                                        }

                                        return Skip() ? 86 : -86;
                                    }

                                    // A deposit or cash-back error is only shown to the operator;
                                    // the close still counts as successful.
                                    IFiscalDepositCashBack depositCashBack = new FiscalDepositCashBack();
                                    Errors depositError = depositCashBack.DoDeposit(fiscal, draft.Payments, host);

                                    if (depositError != null)
                                    {
                                        MessageAlert.Show(this, depositError.Message);
                                    }

                                    Albeno.Pos.Hosts.Host.ReceiptRecover(0L, string.Empty, string.Empty, string.Empty, 0.0M, 27, host.ConnectionString, -1);
                                    Logger.Log.Debug("Fiscal receipt has been closed successfully.");
                                    // On reprint with a display setting above zero, the printer
                                    // display shows two 20-character halves. Each half is a
                                    // left-aligned 10-character label from the string list at the
                                    // setting and the next index, then a right-aligned
                                    // 10-character amount: the receipt amount and the change
                                    // (tender minus amount).
                                    if ((host.Reprint) && (fiscal.FlagPaidReprintDisplay > 0))
                                    {
                                        fiscal.Display(
                                            string.Format(
                                                "{0,-10}{1,10}{2,-10}{3,10}",
                                                Strings.List[fiscal.FlagPaidReprintDisplay],
                                                fiscalTransactionState.Amount.ToString("N2",
                                                                                       Digits.
                                                                                           LocalFull),
                                                Strings.List[fiscal.FlagPaidReprintDisplay + 1],
                                                (fiscalTransactionState.Tender -
                                                 fiscalTransactionState.Amount).ToString("N2",
                                                                                         Digits.
                                                                                             LocalFull)));
                                        // The secondary display shows the payments info with the
                                        // payments total, the receipt amount and the payments
                                        // total minus that amount.
                                        secondaryDisplay.Display(string.Empty, string.Empty,
                                                                 string.Empty, string.Empty,
                                                                 draft.PaymentsInfo +
                                                                 draft.Payments.Total.ToString("N2",
                                                                                               Digits
                                                                                                   .
                                                                                                   LocalFull),
                                                                 fiscalTransactionState.
                                                                     Amount.ToString("N2",
                                                                                     Digits.
                                                                                         LocalFull),
                                                                 (draft.Payments.Total -
                                                                  fiscalTransactionState.Amount)
                                                                     .ToString("N2",
                                                                               Digits.LocalFull));
                                    }

                                    // The first document gets three extra top lines and a trailing
                                    // blank line; the draft is expected to hold at least one
                                    // document collection. PrintReports then adds its own header
                                    // on top of these.
                                    if (draft.Documents[0].Count > 0)
                                    {
                                        draft.Documents[0].Insert(0, Strings.List[115]);
                                        draft.Documents[0].Insert(1, Strings.List[185]);
                                        draft.Documents[0].Insert(2, string.Empty);
                                        draft.Documents[0].Add(string.Empty);
                                    }
                                    PrintReports(draft.Documents);
                                    // The cumulative discount slip is printed only when the
                                    // point's static items enable it.
                                    if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                        PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);

                                    // Cash account printing runs only after at least one payment
                                    // reached the printer and when the flag is set to print to a
                                    // printer.
                                    if (flagCashAccountAcces == false)
                                    {
                                        if (flagCashAccount.FlagCashAccount == FlagCashAccountType.PrintToPrinter)
                                        {
                                            // An invalid service configuration is reported to the
                                            // operator only when the output includes the laser
                                            // printer.
                                            bool isConfOk = printViaServiceConfiguration.Ok();

                                            if (isConfOk == false)
                                            {
                                                if ((flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.LaserPrinter || flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both))
                                                {
                                                    Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
                                                    Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
                                                }

                                            }

                                            // Printing goes on when the service configuration is
                                            // valid and a server exists, or when the output
                                            // includes the fiscal printer. Otherwise only a log
                                            // line is written.
                                            if ((isConfOk == true && host.Server != null) || (flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.FiscalPrinter || flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both))
                                            {
                                                bool isPossiblePrinting = printViaServiceConfiguration.ResultOK(this,
                                                                                                                581);
                                                if (isPossiblePrinting == true)
                                                {
                                                    int partnerID = 0;
                                                    string partnerName;
                                                    string partnerTag;
                                                            {
                                                                Logger.Log.Debug("Asking user to choose partner...preparing cash account printing...");   

                                                                // The operator picks a partner. Cancelling is only
                                                                // logged, and printing still goes on.
                                                                Partners partner = new Partners(host, this, false);
                                                                partner.ShowDialog(this);
                                                                if (partner.ResultStatus == Partners.ResultStatusType.Cancel)
                                                                {
                                                                    Logger.Log.Warn("User did not choose partner...preparing cash account printing...");
                                                                }
                                                                // If reading the dialog result throws, printing goes
                                                                // on with partner id 0 and empty name and tag.
                                                                try
                                                                {
                                                                    partnerID = partner.Result.Ptr;

                                                                    partnerName = partner.Result.Name;
                                                                    partnerTag = partner.Result.Tag;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    partnerID = 0;
                                                                    partnerName = String.Empty;
                                                                    partnerTag = String.Empty;
                                                                }

                                                                // The fiscal printer copy is generated as a
                                                                // non-fiscal receipt for the chosen partner.
                                                                if ((flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.FiscalPrinter || flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both))
                                                                {
                                                                    PartnersCashAccount partnersCashAccount = new PartnersCashAccount(host, partnerID, partnerName, partnerTag);
                                                                    IVReceiptGenerator vReceiptGenerator = new VReceiptGeneratorNonFiscal(fiscal, partnersCashAccount);
                                                                    vReceiptGenerator.Generate(draft, host);
                                                                }
                                                                if ((flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.LaserPrinter || flagCashAccount.ReceiptOutputType == ReceiptCopyOutputType.Both))
                                                                {
                                                                    // The service task gets the draft pointer, the
                                                                    // organisational unit for this company and POS, the
                                                                    // partner id and the POS number, in that order.
                                                                    long[] printViaServiceP = new long[] {draft.Ptr, 
                                                     host.GetFkOrgUnit(posConfiguration.Server.CompanyCode, posConfiguration.PosNumber),
                                                     partnerID,
                                                     host.PosNumber};

                                                                    IPrintViaService printViaService = new PrintViaService();
                                                                    if (printViaService.TaskPrinter(printViaServiceP, printViaServiceConfiguration))
                                                                    {
                                                                        // On success a notification appears for 2750
                                                                        // milliseconds; on failure a message is shown and
                                                                        // the close still returns 0.
                                                                        ntfy = new Notificator();
                                                                        ntfy.TextZaglavlje = Strings.List[2];
                                                                        ntfy.TextPoruka = Strings.List[578];
                                                                        ntfy.KolikoMiliSekundiPrikazDialoga = 2750;
                                                                        ntfy.Show();
                                                                        ntfy.BringToFront();
                                                                        Logger.Log.Debug("Successfully printed document via Windows Service");
                                                                    }
                                                                    else
                                                                    {
                                                                        Logger.Log.Debug("Printing document via Windows Service failed!");
                                                                        Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], textInputStart.Location);
                                                                    }
                                                                }
                                                            }

                                                }

                                            }
                                            else
                                            {
                                                // No receipt id is available on this path, so -1 is
                                                // logged in its place.
                                                Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, receipt id>>{1}", printViaServiceConfiguration.IpHost, -1);    
                                            }
                                        }
                                    }

                                    //Embassy model - alert if selected orders is finished
                                    if (flagCashAccountAcces == false)
                                    {
                                        // Built from the embassy configuration computed before the
                                        // receipt was opened; runs only when at least one payment
                                        // reached the printer.
                                        IEmbassyModelOnFinish embassyModelOnFinishCreator = new EmbassyModelOnFinishFactory().Create(embConfiguration, fiscal, host, draft, partnerProxy);
                                        embassyModelOnFinishCreator.ExecuteFinish(this);
                                    }

                                    // For SelfScan and Mscan closes the scan mode is stored as the
                                    // enum's integer value in text form.
                                    if (receiptsMaster.IsSelfScan == ReceiptHandlerType.SelfScan || receiptsMaster.IsSelfScan == ReceiptHandlerType.Mscan)
                                        host.InsertRacunZaglavljePodatak(draft.Ptr, InsertRacunZaglavljePodatakType.ScanMode, ((int)receiptsMaster.IsSelfScan).ToString());

                                    return 0;
                                }
                            }
                        }
                    }
                }

            // Every error that fell through the nested checks ends here with 85, and the failing
            // error is handed back through onError.
            if (Logger.Log.IsErrorEnabled)
                Logger.Log.ErrorFormat("Returning generic fiscal printer error 85 ({0}).",
                                       Strings.List[85]);
            onError = error;
            return 85;
        }

        /// <summary>
        /// Creates the embassy info label once, a third of the left panel wide minus 10 pixels and
        /// 35 high. Each call refreshes its text from the model. Visible places it at the panel's
        /// top right, 5 pixels from the right edge and 3 from the top; otherwise it is moved
        /// off-screen to (8000, 8000).
        /// </summary>
        private void InitializeComponentEmbassy(bool visible, EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel)
        {
            if (labDisplayInfo == null)
            {
                labDisplayInfo = new LabelAlertFrame(EmbassiesNonFiscalUtil.GetDiplomatsReceiptText(embassiesNonFiscalModel), Colors.Red, Colors.Orange, Colors.Orange, Colors.Orange, new Size(panelLeft.Width / 3 - 10, 35), 5);
                labDisplayInfo.Visible = true;
                labDisplayInfo.Name = "labDisplayInfo";
                labDisplayInfo.Size = new System.Drawing.Size(panelLeft.Width / 3 - 10, 35);
                labDisplayInfo.TabIndex = 12;
                panelLeft.Controls.Add(labDisplayInfo);
                labDisplayInfo.BringToFront();
            }

            labDisplayInfo.SetTextStatusMessage(EmbassiesNonFiscalUtil.GetDiplomatsReceiptText(embassiesNonFiscalModel));
            labDisplayInfo.Location = visible ? new Point(panelLeft.Width - labDisplayInfo.Width  - 5, 3) : new Point(8000, 8000);
        }

        /// <summary>
        /// Clears embassy mode: sets the model to None, releases the embassy button, hides the info
        /// label and resets the partner proxy. An exception while looking up the button is ignored,
        /// so the rest still runs.
        /// </summary>
        private void EmbassyNonFiscalReset()
        {
            embassiesNonFiscalModel = EmbassiesNonFiscalModelConfiguration.None;
            try
            {
                // With the model just set to None this expression is false, so the button is shown
                // released.
                buttonsController.GetButton(AdditionalButtonType.EmbassiesNonFiscal).Pushed = !(embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.None);
            }
            catch
            {
            }

            InitializeComponentEmbassy(false, EmbassiesNonFiscalModelConfiguration.None);
            partnerProxy.DoReset();
        }

        /// <summary>
        /// Toggles embassy non-fiscal mode. An active mode is shown as ended and reset. Otherwise
        /// the setup dialog runs with the current receipt total; if it is confirmed, the chosen
        /// partner proxy and model are stored, the label and button are updated and payment can
        /// start at once. Any exception is ignored.
        /// </summary>
        public void EmbassiesNonFiscal_Clicked(object sender, EventArgs e)
        {
            if (DesignMode)
                return;
            try
            {
                if (embassiesNonFiscalModel != EmbassiesNonFiscalModelConfiguration.None)
                {
                    // The alert text picks a string list entry by mode, Refaction or any other
                    // mode, and appends a fixed suffix.
                    MessageAlert.Show(this, (embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.Refaction ? Strings.List[908] : Strings.List[733]) + " odjavljena");
                    partnerProxy.DoReset();
                    this.EmbassyNonFiscalReset();
                    return;
                }

                var embassyDialog = new EmbassySetupFactory().Create(fiscal, host,
                                                                     receiptsMaster.Receipt.Total);
                bool embassyResult = embassyDialog.Execute(this);
                // A cancelled dialog leaves the fields unchanged.
                if (embassyResult == false)
                    return;

                this.partnerProxy = embassyDialog.PartnersProxyGet;
                this.embassiesNonFiscalModel = embassyDialog.EmbassiesNonFiscalModel;

                InitializeComponentEmbassy(true, this.embassiesNonFiscalModel);

                this.buttonsController.GetButton(AdditionalButtonType.EmbassiesNonFiscal).Pushed = !(this.embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.None);

                // When the dialog asks for it, the payment button handler is called directly,
                // moving straight on to payment.
                if (embassyDialog.PaidsEvent)
                {
                    this.buttonPaids_Clicked(this, null);
                }
            }
            catch
            {
            }
        }
    }
}
