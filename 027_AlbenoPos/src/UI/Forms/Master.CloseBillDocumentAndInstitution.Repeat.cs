/*
 * Closes sales bills on the fiscal printer, either tied to a document (the two CloseBillDocument
 * overloads) or to a server invoice held in a basket (CloseBillInstitution), and also exports the
 * basket to a server document and handles two buttons. Each close method first checks
 * fiscal.NotCloseBillInstitutionOnFiscal and, if set, only persists the bill without touching the
 * printer. Otherwise it runs a fixed chain: open the drawer, restart the document, write three
 * header lines, check every item, set the operator, open the receipt, add the items, persist the
 * draft through host, add the payments, settle any fault, close the receipt, then print the
 * reports. The methods share the form's fiscal, host, receiptsMaster, secondaryDisplay and
 * noVoidItemsOnReceipt state. They report their outcome as an int: 0 on success, 85 when a step
 * before or at receipt opening fails, 86 or -86 from Skip(), and 349 or -348 on some close
 * failures.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Albeno.Pos.Devices;
using Albeno.Pos.Cards;
using Albeno.Pos.Cashiers;
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.Hosts.Proxies.Official.ReligioVerbum;
using Albeno.Pos.Licensing;
using Albeno.Pos.Notifications;
using Albeno.Pos.Print;
using Albeno.Pos.Properties;
using Albeno.Pos.Tenders;
using Albeno.Pos.Texts;
using Albeno.Pos.UI.Controls;
using log4net;
using Albeno.Pos.PlaceableItems;
using Albeno.Pos.UI.DrawingResources;
using Albeno.Pos.Times;
using Albeno.Pos.Formats;
using Albeno.Pos.Usings;
using Albeno.Displays.Ocd.Client;
using Albeno.Print.Documents;
using Albeno.Pos.History;
using VR_API;
using Albeno.Pos.KeyboardManager;
using TelmeTec;
using Albeno.Pos.UI.InfoDavatelj;
using Albeno.Pos.Printing.EReceipt;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Devices.Printers.RawPrinterUtility.WindowsSpooling;
using Albeno.Fiscal.Common.Docs;

namespace Albeno.Pos.UI.Forms
{
#pragma warning disable 01590

    /// <summary>
    /// POS Master form.
    /// </summary>
    internal partial class Master : Base, IManualBillDiscountPerformer,
                             IDiscountReporter, IDiscountPointItemsExtension,
                             IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        #region Methods

        /// <summary>
        /// Sends the current basket to the server as a document of a user-chosen type with a user
        /// comment, and returns true only when host.BasketExport returns no errors. It returns
        /// false when the sector has no export codes, the basket is empty, there is no server, a
        /// dialog is not confirmed, or the export fails; the button handler turns false into a
        /// prompt.
        /// </summary>
        private bool ExportItemsToDocument()
        {
            string comment = string.Empty;
            string selectedCode = string.Empty;
            ThreeStateResultType result;

            // The allowed document type codes come from the user's sector. A null or empty list
            // ends the export at once and, unlike the checks below, shows no message.
            IList<String> стfaDocumentsTypesCodesItems2Doc = host.User.Point.Sector.ExportDocumentAlphaCodesItems2Doc;

            if (стfaDocumentsTypesCodesItems2Doc == null || стfaDocumentsTypesCodesItems2Doc.Count == 0) {
                return false;

            }

            Basket basket = receiptsMaster.Basket();
            // An empty basket and a missing server both stop the export before any dialog opens,
            // so nothing is sent and the basket date is not changed.
            if (basket.Items.Count == 0) {
                Message.Show(this, Strings.List[0], Strings.List[751], Strings.List[719]);
                return false;
            }

            if (host.Server == null) {
                Message.Show(this, Strings.List[0], Strings.List[456], Strings.List[458]);
                return false;
            }

            // The choice object is built with the code list in every case, but the dialog only
            // opens when there is more than one code. With exactly one code, SelectedCode is read
            // straight from the unshown choice object.
            GenericDocumentChoice doctype = new GenericDocumentChoice(751, стfaDocumentsTypesCodesItems2Doc);
            if (стfaDocumentsTypesCodesItems2Doc.Count != 1) {
                doctype.ShowDialog();
                result = doctype.Result;
                // Only Cancel aborts here; any other result from the type dialog moves on to the
                // comment step.
                if (result == ThreeStateResultType.Cancel) {
                    return false;
                }
            }
            // selectedCode is taken from the choice object on both paths, after the dialog or
            // without it.
            selectedCode = doctype.SelectedCode;

            IList<string> list = new List<string>();
            // The comment form gets one context line of the form "label: code", so the user can
            // see which document type the comment belongs to.
            list.Add(String.Format("{0}: {1}", Strings.List[751], selectedCode));
            using (Comments frm = new Comments(list)) {
                frm.ShowDialog(this);
                comment = frm.Comment;
                // result is reused and now holds the comment form's result, which replaces the
                // type dialog's result.
                result = frm.Result;
            }

            // Only Ok continues; Cancel or the third state ends the export without sending
            // anything.
            if (result != ThreeStateResultType.Ok) {
                return false;
            }

            // The wait window stays open for the server call and is closed on both the error path
            // and the success path below.
            Wait wait = Wait.Show(Strings.List[456]);

            DateTime timestamp = DateTime.Now;
            // The basket date is set to today's date with the time cut to midnight, so an export
            // made at 14:35 carries 00:00 of that day.
            basket.Date = new DateTime(timestamp.Year, timestamp.Month, timestamp.Day, 0, 0, 0);

            // The stored comment becomes "[sector-pos] text /dd.MM.yyyy HH:mm/". For example,
            // sector 3, POS 12 and text "note" give "[3-12] note /…/" with the current time in the
            // suffix. N0 with Digits.Local can add group separators to ids of 1000 or more.
            // DateTime.Now is read again here, apart from timestamp above.
            comment = String.Format("[{0}-{1}] ", host.User.Point.Sector.Id.ToString("N0", Digits.Local), host.PosNumber.ToString("N0", Digits.Local)) + comment + String.Format(" /{0}/", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
            Errors errors = host.BasketExport(basket, comment, selectedCode);
            // A non-null Errors means the server refused the export; its message is shown and the
            // method reports failure.
            if (errors != null) {
                wait.Close();
                Message.Show(this, Strings.List[0], Strings.List[751], errors.Message);
                return false;
            }

            wait.Close();

            return true;
        }

        /// <summary>
        /// Runs the advance-payment process only when the form's Ptr equals 1 and the designer is
        /// not active. ProcessAdvances receives this form, host and serverEsir, and any error it
        /// returns is shown in an alert without changing any state here.
        /// </summary>
        public void buttonFiscalAdvance_Clicked(object sender, EventArgs e)
        {
            if (DesignMode == true) {
                return;
            }

            if (Ptr == 1) {
                ProcessAdvances processAdvances = new ProcessAdvances(this, this.host, this.serverEsir);
                Errors errors = processAdvances.Execute();

                if (errors != null) {
                    MessageAlert.Show(this, errors.Message);
                }
            }
        }

        /// <summary>
        /// The order matters: loyalty is switched off first, then the loyalty cards on the current
        /// receipt are reversed, and last the loyalty button's Ptr is reset from the choice
        /// modifier.
        /// </summary>
        private void DeactivateOnLoyalty()
        {
            DeactivateLoyalty();
            ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
            buttonLoyalty.Ptr = this.loyaltyButtonChoiceModifier.ButtonPtr;
        }

        /// <summary>
        /// Runs the export when Ptr equals 1. The controls are reset after a successful export, or
        /// after a failed one only if the user confirms the Permit prompt; if the user declines,
        /// the form keeps its current state.
        /// </summary>
        public void buttonExportItemsToDocument_Clicked(object sender, EventArgs e)
        {
            if (DesignMode == true) {
                return;
            }

            if (Ptr == 1) {
                bool result = ExportItemsToDocument();

                // Because of the short-circuit, the Permit prompt appears only when the export
                // failed.
                if (result == false
                    &&
                    Permit.Show(this, Strings.List[751], Strings.List[753]) == false) {
                    return;
                }

                ResetControls();
            }
        }

        /// <summary>
        /// Closes a document-linked bill on the fiscal printer, using partner fiscal data for the
        /// receipt parameters, the buyer id, the advanced request parameters and a final slip. It
        /// returns 0 on success and 85 when a header, item check, operator or open step fails. It
        /// returns 86 or -86 from Skip() on item, persist or close failures, and 349 or -348 on
        /// some close failures. documentReferenceHelper is read to build the invoice request and is
        /// replaced on success when a server exists and ptr is positive; reset is set to true only
        /// when persisting reports Errors.Reset.
        /// </summary>
        private int CloseBillDocument(Draft draft, bool drawer, int ptr, String documentTypeCode, ref bool reset, IWposDocument2ReceiptLink documentLink, ref IDocumentReferenceHelper documentReferenceHelper, IPartnerDocumentFiscals partnerDocumentFiscals)
        {
            // With fiscal closing turned off, only the server-side persist runs; the drawer, the
            // headers, the printing and the partner slip are all skipped.
            if (fiscal.NotCloseBillInstitutionOnFiscal)
            {
                return CloseBillDocumentNonFiscal(draft, ptr, documentTypeCode, documentLink);
            }

            // Finish document procedure. //

            Errors errors;

            // The formatted point is computed once and written as the bill-number header line.
            string point = GetFormattedPoint();

            // Drawer //
            Logger.Log.Debug("Opening drawer.");
            // The drawer opens before any fiscal step, so it opens even when a later step fails.
            if (drawer) {
                fiscal.Drawer();
            }

            // Restart document. //
            SkipDocument();

            // Ptr header. //
            Logger.Log.Debug("Seting bill number header.");
            // Each header write must return null before the next step runs. Any non-null Errors
            // leaves the whole nested chain and falls through to the final return of 85.
            if ((errors = fiscal.Header(fiscal.LinePtr, point)) == null) {
                // User header. //
                Logger.Log.Debug("Setting user header.");
                if ((errors = fiscal.Header(fiscal.LineUser, String.Empty)) == null) {	//kase da podaci ne idu u header fiskalnog racuna
                    Logger.Log.Debug("Setting additional promo header.");
                    // The promo line is an empty string when the sector has no PromoL1; otherwise
                    // PromoL1(draft) builds it from the draft.
                    if ((errors = fiscal.Header(fiscal.Line1, host.User.Point.Sector.PromoL1 == null ? String.Empty : PromoL1(draft))) == null) {
                        Logger.Log.Debug("Checking trade items.");
                        // The items are reordered in place before both item loops, so the check
                        // loop, the add loop and the printed receipt all follow the same order.
                        DraftItemSorterFactory.Reorder(draft.Items, fiscal);
                        foreach (DraftItem draftItem in draft.Items) {
                            // Tradeitem fiscal check. //
                            TradeItem tradeItem = draftItem.Fiscal;
                            int tariff = 0;

                            if (Logger.Log.IsDebugEnabled) {
                                Logger.Log.DebugFormat("Checking trade item {0}.", tradeItem);
                            }
                            // CheckTradeItem can report a tariff through the ref argument. A
                            // positive value is stored negated against the item's Ptr; for
                            // example, tariff 3 gives Tariff(ptr, -3). On the first failed check
                            // the loop breaks and errors stays non-null, so the receipt is never
                            // opened and the method returns 85.
                            if ((errors = fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null) {
                                Logger.Log.Warn("TradeItem check has failed.");
                                break;
                            }
                            else if (tariff > 0) {
                                draft.Items.Tariff(tradeItem.Ptr, -tariff);
                            }
                        }
                        // Checking tradeitems successful. Opening fiscal receipt. //
                        if (errors == null) {
                            // The operator name must be set before the receipt is opened; if that
                            // fails, the method also ends with 85.
                            errors = fiscal.SetOperatorName(host.User.Name);
                            if (errors == null) {
                                Logger.Log.Debug("TradeItems check has been finished successfully. Opening fiscal receipt.");
                                // Opening fiscal receipt. //
                                ReceiptsStatistics receiptStatistics = new ReceiptsStatistics();
                                // The partner's fiscal parameters are attached to the statistics
                                // before opening, and only when present, so the receipt opens with
                                // them.
                                if (partnerDocumentFiscals.ReceiptFiscalParameters != null)
                                {
                                    receiptStatistics.ReceiptFiscalParameter = partnerDocumentFiscals.ReceiptFiscalParameters;
                                }

                                // On a successful open, draft.Fiscal is set to the receipt number
                                // reported in the statistics plus one; for example, Receipt 41
                                // gives 42.
                                if ((errors = fiscal.OpenFiscalReceipt(receiptStatistics, fiscal.User, host.PosNumber)) == null) {
                                    draft.Fiscal = receiptStatistics.Receipt + 1;
                                    // Adding tradeitems. //
                                    Logger.Log.Debug("Adding receipt items.");
                                    foreach (DraftItem draftItem in draft.Items) {
                                        if (Logger.Log.IsDebugEnabled) {
                                            Logger.Log.DebugFormat("Adding receipt item {0}, quanitity {1}", draftItem.Fiscal, draftItem.Count);
                                        }

                                        // If any item fails to be added, the remaining items are
                                        // not tried. Skip() decides the result: 86 when it returns
                                        // true, -86 otherwise. The draft has not been persisted
                                        // yet at this point.
                                        if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price, draftItem.Off)) {
                                            Logger.Log.Warn("Trying to repair fiscal receipt.");
                                            return Skip() ? 86 : -86;
                                        }
							        }
                                    // Persisting bill. //
                                    Logger.Log.Debug("Persisting bill (draft).");

                                    // ValuateParameters is called on the partner parameters before
                                    // BuyerId is read, and the buyer id is stored on the draft
                                    // before it is persisted.
                                    DocumentDataManager documentDataManager = new DocumentDataManager(partnerDocumentFiscals.ReceiptFiscalParameters);
                                    documentDataManager.ValuateParameters();

                                    draft.RacunZaglavljePodatak = documentDataManager.BuyerId;

                                    // The draft is persisted after all items are on the receipt
                                    // but before any payment. On failure, the caller's reset flag
                                    // is raised when Errors.Reset is set, and Skip() then decides
                                    // between 86 and -86.
                                    if ((errors = host.DraftBasket(draft, ptr, documentTypeCode, documentLink)) != null) {
                                        if (Logger.Log.IsWarnEnabled) {
                                            Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. Calling Skip() procedure.", errors.Ptr);
                                        }

                                        if (errors.Reset) {
                                            reset = true;
                                        }

                                        return Skip() ? 86 : -86;
                                    }

                                    // Adding payments. //
                                    bool flagDraft = true;					// flag za jos neuradjen bill, i treba se dropovati;
                                    
                                    // flagDraft stays true only when no payment is added
                                    // successfully, either because Payments is null or because
                                    // every AddReceiptPayment call returned false. It decides
                                    // below whether the persisted draft is dropped after a close
                                    // failure.
                                    if (draft.Payments != null)
                                    {
                                        // The payments are regrouped by fiscal type, using
                                        // backsReturnedGoods, before being sent one by one; the
                                        // order of draft.Payments is changed in place.
                                        PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);
                                        
                                        Logger.Log.Debug("Adding payments.");
                                        foreach (Payment payment in draft.Payments) {
                                            if (Logger.Log.IsDebugEnabled) {
                                                Logger.Log.DebugFormat("Adding payment {0}.", payment);
                                            }

                                            if (AddReceiptPayment(payment, payment.Total)) {
                                                flagDraft = false;
                                            }
                                        }
                                    }
                                    // Solving fiscal receipt fault. //
                                    Logger.Log.Debug("Solving optional fiscal receipt fault.");
                                    // The transaction state is filled only when FlagPaidFault is
                                    // set. Otherwise Amount and Tender keep their default values,
                                    // which the summary display below reads.
                                    FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
                                    if (fiscal.FlagPaidFault)
                                    {
                                        ReceiptFault(fiscal.FaultLimit, ref fiscalTransactionState);
                                    }

                                    // Closing fiscal receipt. //
                                    Logger.Log.Debug("Closing fiscal receipt.");

                                    // documentReferenceHelper jer nekad u ovoj metodi RefId svejedno vec bude null
                                    receiptStatistics.InvoiceRequestParameters = invRequestParametersBuilder.ProfakturaBuilder(documentReferenceHelper.ReferenceId, documentReferenceHelper.ReferenceDateTime, draft.GuidHeaderReceipt);
                                    // Both the invoice request parameters built from the incoming
                                    // documentReferenceHelper and the partner's advanced request
                                    // parameters for this GuidHeaderReceipt are put on
                                    // receiptStatistics before closing. For that reason the helper
                                    // passed in must not be null.
                                    partnerDocumentFiscals.AdvancedFiscalManager.GetRequestParameters(draft.GuidHeaderReceipt, ref receiptStatistics);

                                    // Close outcomes: Ok goes on to printing. isNotOkFiscalize
                                    // returns 349 at once, without dropping the draft or calling
                                    // Skip. With FlagSkipOff, the draft is dropped and the method
                                    // returns -348 when the statistics Tag is 348, or 349
                                    // otherwise. In every other case the draft is dropped only if
                                    // no payment was added, and Skip() gives 86 or -86.
                                    ReceiptCloseResultType closeResult = ReceiptClose(receiptStatistics, draft);
                                    if (closeResult != ReceiptCloseResultType.Ok) {
                                        Logger.Log.Warn("Closing fiscal receipt has failed.");

                                        if (closeResult == ReceiptCloseResultType.isNotOkFiscalize)
                                            return 349;
                                        
                                        // Eventual reactivating receipt. Dropping draft. Skipping fiscal receipt. //
                                        if (fiscal.FlagSkipOff == true) {
                                            Logger.Log.Debug("Dropping bill (draft).");
                                            // The Tag value of 348 set during closing is the only
                                            // thing that separates a -348 result from 349; the
                                            // draft is dropped in both cases.
                                            if (receiptStatistics.Tag == 348)
                                            {
                                                //Drop draft objekta
                                                host.DraftDrop(draft.Ptr);
                                                return -348;
                                            }
                                            //Drop draft objekta
                                            host.DraftDrop(draft.Ptr);
                                            return 349;
                                        }
                                        else {
                                            // When at least one payment was added, the persisted
                                            // draft is kept and only Skip() runs.
                                            if (flagDraft) {
                                                Logger.Log.Debug("Dropping bill (draft).");

                                                // Drop draft objekta
                                                host.DraftDrop(draft.Ptr);
                                            }
                                            // Eventual reactivating receipt. Skipping fiscal receipt. //
                                            Logger.Log.Debug("Calling skip procedure.");

                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    // Closing fiscal receipt successfull. //

                                    // Create invoice response value. //
                                    if (host.Server != null && ptr > 0)
                                    {
                                        // The caller's reference helper is replaced only when a
                                        // server exists and ptr is positive; otherwise the helper
                                        // passed in stays as it was. The factory receives a new
                                        // empty Basket here.
                                        documentReferenceHelper = new DocumentReferenceFactory().Create(receiptStatistics, host, false, fiscal, ptr, true, new Basket());
                                    }

                                    Logger.Log.Debug("Fiscal receipt has been closed successfully. Displaying bill summary.");
                                    
                                    // Bill summary display.
                                    if (host.Reprint && fiscal.FlagPaidReprintDisplay > 0) {
                                        // Shows two fields on the printer display, each pair 10
                                        // characters wide: a left-aligned label and a
                                        // right-aligned amount, then the next label and the
                                        // change, which is Tender minus Amount. For example,
                                        // Amount 850.00 and Tender 1000.00 show 150.00 as the
                                        // change. The secondary display is then cleared with seven
                                        // empty strings.
                                        fiscal.Display(String.Format("{0,-10}{1,10}{2,-10}{3,10}", Strings.List[fiscal.FlagPaidReprintDisplay], fiscalTransactionState.Amount.ToString("N2", Digits.LocalFull), Strings.List[fiscal.FlagPaidReprintDisplay + 1], (fiscalTransactionState.Tender - fiscalTransactionState.Amount).ToString("N2", Digits.LocalFull)));
                                        secondaryDisplay.Display(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty);
                                    }

                                    // When the first document has lines, two header strings and a
                                    // blank line are put in front of them and a blank line is
                                    // added after; for example, 3 lines become 7. This requires
                                    // Documents to hold at least one entry.
                                    if (draft.Documents[0].Count > 0) {
                                        draft.Documents[0].Insert(0, Strings.List[115]);
                                        draft.Documents[0].Insert(1, Strings.List[185]);
                                        draft.Documents[0].Insert(2, String.Empty);
                                        draft.Documents[0].Add(String.Empty);
                                    }

                                    // Printing non-fiscal receipts! //
                                    Logger.Log.Debug("Printing non-fiscal receipts.");
                                    // All non-fiscal documents of the draft are printed only after
                                    // the fiscal receipt has closed successfully.
                                    PrintReports(draft.Documents);

                                    // The cumulative discount report prints only when the point's
                                    // static setting enables it, and it uses the unit's short
                                    // currency name.
                                    if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                    {
                                        PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                    }

                                    // The partner slip is the last step and is only reached on the
                                    // success path.
                                    partnerDocumentFiscals.PrintSlip(draft);

                                    return 0;
                                }	// Opening fiscal receipt. //
                            }
                        }
                    }   // PromoL1 //
                }	// User header //
            }	// Ptr header //

            // Reached when a header write, an item check, SetOperatorName or OpenFiscalReceipt
            // fails; the receipt was never opened, so no Skip or drop is needed.
            return 85;
        }

        /// <summary>
        /// Runs the same fiscal close sequence as the overload above, but without partner fiscal
        /// data. It persists the draft through a named stored procedure and can leave some items
        /// off the receipt when inputLocal is set. No receipt fiscal parameters, buyer id, advanced
        /// request parameters or partner slip are used; the return codes and the reference-helper
        /// replacement follow the same rules.
        /// </summary>
        private int CloseBillDocument(
            Draft draft,
            bool drawer,
            int ptr,
            String documentTypeCode,
            ref bool reset,
            String storedProcedure,
            IWposDocument2ReceiptLink documentLink,
            ref IDocumentReferenceHelper documentReferenceHelper,
            bool inputLocal)
        {
            if (fiscal.NotCloseBillInstitutionOnFiscal)
            {
                // The non-fiscal path here also passes storedProcedure, unlike the call in the
                // partner overload.
                return CloseBillDocumentNonFiscal(draft, ptr, documentTypeCode, storedProcedure, documentLink);
            }

            Errors errors;

            string point = GetFormattedPoint();

            // Drawer //
            Logger.Log.Debug("Opening drawer.");
            if (drawer)
            {
                fiscal.Drawer();
            }

            // Restart document. //
            SkipDocument();

            // Ptr header. //
            Logger.Log.Debug("Seting bill number header.");
            // Same nested header chain: the first non-null Errors skips every later step and leads
            // to 85.
            if ((errors = fiscal.Header(fiscal.LinePtr, point)) == null)
            {
                // User header. //
                Logger.Log.Debug("Setting user header.");
                if ((errors = fiscal.Header(fiscal.LineUser, String.Empty)) == null)
                {	//kase da podaci ne idu u header fiskalnog racuna
                    Logger.Log.Debug("Setting additional promo header.");
                    if ((errors = fiscal.Header(fiscal.Line1, host.User.Point.Sector.PromoL1 == null ? String.Empty : PromoL1(draft))) == null)
                    {
                        Logger.Log.Debug("Checking trade items.");
                        DraftItemSorterFactory.Reorder(draft.Items, fiscal);
                        // Every item is checked here, including the ones the add loop below may
                        // leave off the receipt.
                        foreach (DraftItem draftItem in draft.Items)
                        {
                            // Tradeitem fiscal check. //
                            TradeItem tradeItem = draftItem.Fiscal;
                            int tariff = 0;

                            if (Logger.Log.IsDebugEnabled)
                            {
                                Logger.Log.DebugFormat("Checking trade item {0}.", tradeItem);
                            }
                            if ((errors = fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null)
                            {
                                Logger.Log.Warn("TradeItem check has failed.");
                                break;
                            }
                            else if (tariff > 0)
                            {
                                draft.Items.Tariff(tradeItem.Ptr, -tariff);
                            }
                        }
                        // Checking tradeitems successful. Opening fiscal receipt. //
                        if (errors == null)
                        {
                            errors = fiscal.SetOperatorName(host.User.Name);
                            if (errors == null)
                            {
                                Logger.Log.Debug("TradeItems check has been finished successfully. Opening fiscal receipt.");
                                // Opening fiscal receipt. //
                                ReceiptsStatistics receiptStatistics = new ReceiptsStatistics();
                                // The receipt is opened with bare statistics, since this overload
                                // has no partner parameters to attach.
                                if ((errors = fiscal.OpenFiscalReceipt(receiptStatistics, fiscal.User, host.PosNumber)) == null)
                                {
                                    draft.Fiscal = receiptStatistics.Receipt + 1;
                                    // Adding tradeitems. //
                                    Logger.Log.Debug("Adding receipt items.");
                                    foreach (DraftItem draftItem in draft.Items)
                                    {
                                        // An item is left off the printed receipt only when
                                        // inputLocal and noVoidItemsOnReceipt are both true and
                                        // the item has a DateUser later than DateTime.MinValue.
                                        // Such items were still checked above and remain in the
                                        // draft that is persisted below.
                                        if (inputLocal == true && noVoidItemsOnReceipt == true && draftItem.DateUser > DateTime.MinValue) {
                                            continue;
                                        }

                                        if (Logger.Log.IsDebugEnabled)
                                        {
                                            Logger.Log.DebugFormat("Adding receipt item {0}, quanitity {1}", draftItem.Fiscal, draftItem.Count);
                                        }

                                        // The first failed add stops the loop, and Skip() then
                                        // gives 86 or -86.
                                        if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price, draftItem.Off))
                                        {
                                            Logger.Log.Warn("Trying to repair fiscal receipt.");
                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    // Persisting bill. //
                                    Logger.Log.Debug("Persisting bill (draft).");
                                    // The draft is persisted with the stored procedure name; the
                                    // Errors.Reset and Skip handling match the partner overload.
                                    if ((errors = host.DraftBasket(draft, ptr, documentTypeCode, storedProcedure, documentLink)) != null)
                                    {
                                        if (Logger.Log.IsWarnEnabled)
                                        {
                                            Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. Calling Skip() procedure.", errors.Ptr);
                                        }

                                        if (errors.Reset)
                                        {
                                            reset = true;
                                        }

                                        return Skip() ? 86 : -86;
                                    }

                                    // Adding payments. //
                                    bool flagDraft = true;					// flag za jos neuradjen bill, i treba se dropovati;
                                    // flagDraft again records whether any payment reached the
                                    // receipt; it stays true when Payments is null.
                                    if (draft.Payments != null)
                                    {
                                        PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);

                                        Logger.Log.Debug("Adding payments.");
                                        foreach (Payment payment in draft.Payments)
                                        {
                                            if (Logger.Log.IsDebugEnabled)
                                            {
                                                Logger.Log.DebugFormat("Adding payment {0}.", payment);
                                            }

                                            if (AddReceiptPayment(payment, payment.Total))
                                            {
                                                flagDraft = false;
                                            }
                                        }
                                    }
                                    // Solving fiscal receipt fault. //
                                    Logger.Log.Debug("Solving optional fiscal receipt fault.");
                                    FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
                                    // Without FlagPaidFault the transaction state keeps its
                                    // default values, and those feed the summary display.
                                    if (fiscal.FlagPaidFault)
                                    {
                                        ReceiptFault(fiscal.FaultLimit, ref fiscalTransactionState);
                                    }

                                    // Closing fiscal receipt. //
                                    Logger.Log.Debug("Closing fiscal receipt.");

                                    // documentReferenceHelper jer nekad u ovoj metodi RefId svejedno vec bude null
                                    receiptStatistics.InvoiceRequestParameters = invRequestParametersBuilder.ProfakturaBuilder(documentReferenceHelper.ReferenceId, documentReferenceHelper.ReferenceDateTime, draft.GuidHeaderReceipt);

                                    // Only the invoice request parameters built from the incoming
                                    // helper are set before closing; this overload adds no
                                    // advanced request parameters.
                                    ReceiptCloseResultType closeResult = ReceiptClose(receiptStatistics, draft);
                                    if (closeResult != ReceiptCloseResultType.Ok)
                                    {
                                        Logger.Log.Warn("Closing fiscal receipt has failed.");

                                        // isNotOkFiscalize returns 349 without dropping the draft
                                        // or calling Skip.
                                        if (closeResult == ReceiptCloseResultType.isNotOkFiscalize)
                                            return 349;

                                        // Eventual reactivating receipt. Dropping draft. Skipping fiscal receipt. //
                                        if (fiscal.FlagSkipOff == true)
                                        {
                                            Logger.Log.Debug("Dropping bill (draft).");
                                            // With FlagSkipOff the draft is always dropped; the
                                            // Tag only chooses between -348 and 349.
                                            if (receiptStatistics.Tag == 348)
                                            {
                                                //Drop draft objekta
                                                host.DraftDrop(draft.Ptr);
                                                return -348;
                                            }
                                            //Drop draft objekta
                                            host.DraftDrop(draft.Ptr);
                                            return 349;
                                        }
                                        else
                                        {
                                            // The draft is dropped only when no payment was added,
                                            // and the fiscal document is then skipped.
                                            if (flagDraft)
                                            {
                                                Logger.Log.Debug("Dropping bill (draft).");

                                                // Drop draft objekta
                                                host.DraftDrop(draft.Ptr);
                                            }
                                            // Eventual reactivating receipt. Skipping fiscal receipt. //
                                            Logger.Log.Debug("Calling skip procedure.");

                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    // Closing fiscal receipt successfull. //

                                    // Create invoice response value. //
                                    if (host.Server != null && ptr > 0)
                                    {
                                        // The helper is replaced only when a server exists and ptr
                                        // is positive, the same as in the partner overload.
                                        documentReferenceHelper = new DocumentReferenceFactory().Create(receiptStatistics, host, false, fiscal, ptr, true, new Basket());
                                    }

                                    Logger.Log.Debug("Fiscal receipt has been closed successfully. Displaying bill summary.");

                                    // Bill summary display.
                                    if (host.Reprint && fiscal.FlagPaidReprintDisplay > 0)
                                    {
                                        // Same 10-character label/amount layout, with the change
                                        // computed as Tender minus Amount.
                                        fiscal.Display(String.Format("{0,-10}{1,10}{2,-10}{3,10}", Strings.List[fiscal.FlagPaidReprintDisplay], fiscalTransactionState.Amount.ToString("N2", Digits.LocalFull), Strings.List[fiscal.FlagPaidReprintDisplay + 1], (fiscalTransactionState.Tender - fiscalTransactionState.Amount).ToString("N2", Digits.LocalFull)));
                                        secondaryDisplay.Display(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty);

                                    }

                                    // Wraps the first document with its header lines only when
                                    // that document has content.
                                    if (draft.Documents[0].Count > 0)
                                    {
                                        draft.Documents[0].Insert(0, Strings.List[115]);
                                        draft.Documents[0].Insert(1, Strings.List[185]);
                                        draft.Documents[0].Insert(2, String.Empty);
                                        draft.Documents[0].Add(String.Empty);
                                    }

                                    // Printing non-fiscal receipts! //
                                    Logger.Log.Debug("Printing non-fiscal receipts.");
                                    PrintReports(draft.Documents);

                                    if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                    {
                                        PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                    }

                                    // Success ends here with no partner slip.
                                    return 0;
                                }	// Opening fiscal receipt. //
                            }
                        }
                    }   // PromoL1 //
                }	// User header //
            }	// Ptr header //

            // Reached when a header, item check, operator or open step fails before the receipt is
            // open.
            return 85;
        }

        /// <summary>
        /// Closes an institution bill whose server invoice id is basket.DropServer. On an item,
        /// persist or close failure after the receipt opens, the server invoice is dropped (when a
        /// server exists and DropServer is positive) before returning. After a successful close it
        /// can also send the document to a printing Windows service. The return codes follow the
        /// document overloads: 0, 85, 86/-86, 349 and -348.
        /// </summary>
        private int CloseBillInstitution(Draft draft, bool drawer, Basket basket, String documentTypeCode, ref bool reset, IPartnerDocumentFiscals partnerDocumentFiscals)
        {
            if (fiscal.NotCloseBillInstitutionOnFiscal)
            {
                // The non-fiscal path gets the basket, the type code and the draft's receipt GUID
                // instead of a draft pointer.
                return CloseBillInstitutionNoFiscal(basket, documentTypeCode, draft.GuidHeaderReceipt);
            }

            Errors errors = null;

            string point = GetFormattedPoint();

            // Drawer //
            Logger.Log.Debug("Opening drawer.");
            if (drawer)
            {
                fiscal.Drawer();
            }

            // Restart document. //
            SkipDocument();

            // Ptr header. //
            Logger.Log.Debug("Seting bill number header.");
            // Any header failure falls through to 85 without touching the server invoice.
            if ((errors = fiscal.Header(fiscal.LinePtr, point)) == null)
            {
                // User header. //
                Logger.Log.Debug("Setting user header.");
                if ((errors = fiscal.Header(fiscal.LineUser, String.Empty)) == null)
                {
                    Logger.Log.Debug("Setting additional promo header.");
                    if ((errors = fiscal.Header(fiscal.Line1, host.User.Point.Sector.PromoL1 == null ? String.Empty : PromoL1(draft))) == null)
                    {
                        Logger.Log.Debug("Checking trade items.");
                        DraftItemSorterFactory.Reorder(draft.Items, fiscal);
                        // A failed check breaks the loop, and the method returns 85 without
                        // dropping the server invoice.
                        foreach (DraftItem draftItem in draft.Items)
                        {
                            // Tradeitem fiscal check. //
                            TradeItem tradeItem = draftItem.Fiscal;
                            int tariff = 0;

                            if (Logger.Log.IsDebugEnabled)
                            {
                                Logger.Log.DebugFormat("Checking trade item {0}.", tradeItem);
                            }
                            if ((errors = fiscal.CheckTradeItem(tradeItem, false, ref tariff)) != null)
                            {
                                Logger.Log.Warn("TradeItem check has failed.");
                                break;
                            }
                            else if (tariff > 0)
                            {
                                draft.Items.Tariff(tradeItem.Ptr, -tariff);
                            }
                        }
                        // Checking tradeitems successful. Opening fiscal receipt. //
                        if (errors == null)
                        {
                            errors = fiscal.SetOperatorName(host.User.Name);
                            if (errors == null)
                            {
                                Logger.Log.Debug("TradeItems check has been finished successfully. Opening fiscal receipt.");
                                // Opening fiscal receipt. //
                                ReceiptsStatistics receiptStatistics = new ReceiptsStatistics();
                                // The partner's parameters are attached before opening only when
                                // present.
                                if (partnerDocumentFiscals.ReceiptFiscalParameters != null)
                                {
                                    receiptStatistics.ReceiptFiscalParameter = partnerDocumentFiscals.ReceiptFiscalParameters;
                                }
                                if ((errors = fiscal.OpenFiscalReceipt(receiptStatistics, fiscal.User, host.PosNumber)) == null)
                                {
                                    // As in the other methods, draft.Fiscal is the reported
                                    // receipt number plus one.
                                    draft.Fiscal = receiptStatistics.Receipt + 1;
                                    // Adding tradeitems. //
                                    Logger.Log.Debug("Adding receipt items.");
                                    foreach (DraftItem draftItem in draft.Items)
                                    {
                                        // Items with a DateUser set are left off the receipt
                                        // whenever noVoidItemsOnReceipt is true; unlike the
                                        // document overload, no inputLocal condition applies.
                                        if (noVoidItemsOnReceipt == true && draftItem.DateUser > DateTime.MinValue)
                                        {
                                            continue;
                                        }
                                        
                                        if (Logger.Log.IsDebugEnabled)
                                        {
                                            Logger.Log.DebugFormat("Adding receipt item {0}, quanitity {1}", draftItem.Fiscal, draftItem.Count);
                                        }

                                        if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price, draftItem.Off))
                                        {
                                            // On an item failure, the server invoice is dropped
                                            // first, using the unit Ptr cast to int, and then
                                            // Skip() decides between 86 and -86.
                                            if (host.Server != null && basket.DropServer > 0)
                                            {
                                                Logger.Log.Warn("Dropping invoice on server.");

                                                host.Server.Drop(basket.DropServer, (int)host.User.Point.Sector.Unit.Ptr);
                                            }
                                            Logger.Log.Warn("Trying to repair fiscal receipt.");
                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    // Persisting bill. //
                                    Logger.Log.Debug("Persisting bill (draft).");

                                    // The buyer id from the partner parameters is put on the draft
                                    // before persisting, as in the partner document overload.
                                    DocumentDataManager documentDataManager = new DocumentDataManager(partnerDocumentFiscals.ReceiptFiscalParameters);
                                    documentDataManager.ValuateParameters();

                                    draft.RacunZaglavljePodatak = documentDataManager.BuyerId;

                                    // Persisting goes through host.Draft with the basket and the
                                    // advanced manager's Buffer, not through DraftBasket.
                                    if ((errors = host.Draft(draft, basket, documentTypeCode, partnerDocumentFiscals.AdvancedFiscalManager.Buffer)) != null)
                                    {
                                        if (Logger.Log.IsWarnEnabled)
                                        {
                                            Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. Calling Skip() procedure.", errors.Ptr);
                                        }

                                        if (errors.Reset)
                                        {
                                            reset = true;
                                        }

                                        // The server invoice is dropped after reset is recorded
                                        // and before Skip runs.
                                        if (host.Server != null && basket.DropServer > 0)
                                        {
                                            Logger.Log.Warn("Dropping invoice on server.");

                                            host.Server.Drop(basket.DropServer, (int)host.User.Point.Sector.Unit.Ptr);
                                        }

                                        return Skip() ? 86 : -86;
                                    }

                                    // Adding payments. //
                                    bool flagDraft = true;					// flag za jos neuradjen bill, i treba se dropovati;
                                    if (draft.Payments != null)
                                    {
                                        Logger.Log.Debug("Adding payments.");
                                        // The payments are regrouped by fiscal type in place
                                        // before being added; flagDraft turns false on the first
                                        // successful add.
                                        PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);
                                        
                                        foreach (Payment payment in draft.Payments)
                                        {

                                            if (Logger.Log.IsDebugEnabled)
                                            {
                                                Logger.Log.DebugFormat("Adding payment {0}.", payment);
                                            }

                                            if (AddReceiptPayment(payment, payment.Total))
                                            {
                                                flagDraft = false;
                                            }
                                        }
                                    }
                                    // Solving fiscal receipt fault. //
                                    Logger.Log.Debug("Solving optional fiscal receipt fault.");
                                    FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
                                    // Only with FlagPaidFault does ReceiptFault fill the state
                                    // used by the summary display.
                                    if (fiscal.FlagPaidFault)
                                    {
                                        ReceiptFault(fiscal.FaultLimit, ref fiscalTransactionState);
                                    }

                                    // Closing fiscal receipt. //
                                    Logger.Log.Debug("Closing fiscal receipt.");

                                    // Only the advanced manager's request parameters are added
                                    // before closing; no invoice request parameters are built from
                                    // a reference helper here.
                                    partnerDocumentFiscals.AdvancedFiscalManager.GetRequestParameters(draft.GuidHeaderReceipt, ref receiptStatistics);

                                    ReceiptCloseResultType closeResult = ReceiptClose(receiptStatistics, draft);
                                    if (closeResult != ReceiptCloseResultType.Ok)
                                    {
                                        Logger.Log.Warn("Closing fiscal receipt has failed.");

                                        // The server invoice is dropped before the close result is
                                        // examined, so every failed close, including
                                        // isNotOkFiscalize, removes it when DropServer is
                                        // positive.
                                        if (host.Server != null && basket.DropServer > 0)
                                        {
                                            Logger.Log.Warn("Dropping invoice on server.");

                                            host.Server.Drop(basket.DropServer, (int)host.User.Point.Sector.Unit.Ptr);
                                        }

                                        if (closeResult == ReceiptCloseResultType.isNotOkFiscalize)
                                            return 349;
                                        
                                        // Eventual reactivating receipt. Dropping draft. Skipping fiscal receipt. //
                                        if (fiscal.FlagSkipOff == true)
                                        {
                                            Logger.Log.Debug("Dropping bill (draft).");
                                            // With FlagSkipOff the draft is dropped in both
                                            // branches; a Tag of 348 returns -348, anything else
                                            // returns 349.
                                            if (receiptStatistics.Tag == 348)
                                            {
                                                //Drop draft objekta
                                                host.DraftDrop(draft.Ptr);
                                                return -348;
                                            }
                                            //Drop draft objekta
                                            host.DraftDrop(draft.Ptr);
                                            return 349;
                                        }
                                        else
                                        {
                                            // Without FlagSkipOff, the draft is dropped only when
                                            // no payment was added, and then Skip() gives 86 or
                                            // -86.
                                            if (flagDraft)
                                            {
                                                Logger.Log.Debug("Dropping bill (draft).");

                                                // Drop draft objekta
                                                host.DraftDrop(draft.Ptr);
                                            }
                                            // Eventual reactivating receipt. Skipping fiscal receipt. //
                                            Logger.Log.Debug("Calling skip procedure.");

                                            return Skip() ? 86 : -86;
                                        }
                                    }
                                    // Closing fiscal receipt successfull. //

                                    // Create invoice response value. //
                                    IDocumentReferenceHelper documentReferenceHelper = new DocumentReferenceNone(host, flagDraft, fiscal);
                                    // The helper defaults to DocumentReferenceNone and is replaced
                                    // by a factory-made one only for a server invoice with a
                                    // positive DropServer. It receives flagDraft and the basket,
                                    // and its PrintViaService decides the service printing below.
                                    if (host.Server != null && basket.DropServer > 0)
                                    {
                                        documentReferenceHelper = new DocumentReferenceFactory().Create(receiptStatistics, host, flagDraft, fiscal, basket.DropServer, false, basket);
                                    }

                                    Logger.Log.Debug("Fiscal receipt has been closed successfully. Displaying bill summary.");

                                    // Bill summary display.
                                    if (host.Reprint && fiscal.FlagPaidReprintDisplay > 0)
                                    {
                                        // Same summary layout: two labels taken from the
                                        // FlagPaidReprintDisplay string index and the one after
                                        // it, with the amount and the change Tender minus Amount.
                                        fiscal.Display(String.Format("{0,-10}{1,10}{2,-10}{3,10}", Strings.List[fiscal.FlagPaidReprintDisplay], fiscalTransactionState.Amount.ToString("N2", Digits.LocalFull), Strings.List[fiscal.FlagPaidReprintDisplay + 1], (fiscalTransactionState.Tender - fiscalTransactionState.Amount).ToString("N2", Digits.LocalFull)));
                                        secondaryDisplay.Display(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty);

                                    }

                                    // Header lines are added to the first document only when it
                                    // already has content.
                                    if (draft.Documents[0].Count > 0)
                                    {
                                        draft.Documents[0].Insert(0, Strings.List[115]);
                                        draft.Documents[0].Insert(1, Strings.List[185]);
                                        draft.Documents[0].Insert(2, String.Empty);
                                        draft.Documents[0].Add(String.Empty);
                                    }

                                    // Printing non-fiscal receipts! //
                                    Logger.Log.Debug("Printing non-fiscal receipts.");
                                    PrintReports(draft.Documents);

                                    if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
                                    {
                                        // The cumulative discount report depends on the same
                                        // static setting as in the document close methods.
                                        PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
                                    }
                                    // Printing data to client printer via WINDOWS SERVICE
                                    if (documentReferenceHelper.PrintViaService)
                                    {
                                        // The service port comes from configuration; any exception
                                        // while reading or converting it, such as a non-numeric
                                        // value, makes the method use 5165 instead.
                                        int port = 0;
                                        try
                                        {
                                            port = Convert.ToInt32(posConfiguration.Winservice.Port);
                                        }
                                        catch
                                        {
                                            port = 5165;
                                        }

                                        // Print via Windows Service
                                        string ipLocal = string.Empty;
                                        // If reading the host address throws, the user gets a
                                        // message and ipLocal stays empty, which makes the check
                                        // below fail and only log.
                                        try
                                        {
                                            ipLocal = posConfiguration.Winservice.Iphost;
                                        }
                                        catch
                                        {
                                            ipLocal = String.Empty;
                                            Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[580], textInputStart.Location);
                                            Logger.Log.Debug("Windows Service configuration is not valid /check Host ip parameter/");
                                        }

                                        // Service printing needs a non-empty host address, a
                                        // server and a positive DropServer; otherwise the
                                        // parameters are only logged and no print task is sent.
                                        if (ipLocal.Length > 0 && host.Server != null && basket.DropServer > 0)
                                        {
                                            ThreeStateResultType printViaServiceResult;
                                            // A static value of "2" asks the user through Permit
                                            // before printing; any other value prints without
                                            // asking.
                                            if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
                                            {
                                                if (Permit.Show(this, Strings.List[577], ""))
                                                {
                                                    printViaServiceResult = ThreeStateResultType.Ok;
                                                }
                                                else
                                                {
                                                    printViaServiceResult = ThreeStateResultType.Cancel;
                                                }
                                            }
                                            else
                                            {
                                                printViaServiceResult = ThreeStateResultType.Ok;
                                            }
                                            bool printViaService = (printViaServiceResult == ThreeStateResultType.Ok) ? true : false;
                                            bool taskHeaderResult = false;
                                            if (printViaService)
                                            {
                                                // The print task is sent with the configured host
                                                // address read again from configuration, the server
                                                // invoice id, the user's Ptr and the port resolved
                                                // above.
                                                taskHeaderResult = PrinterServer.TaskV3Header(posConfiguration.Winservice.Iphost, basket.DropServer, host.User.Ptr, port);
                                                if (taskHeaderResult)
                                                {
                                                    // The ntfy field gets a new Notificator on each
                                                    // successful print and shows its message for 2750
                                                    // milliseconds.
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
                                                    // A failed service print shows a message and is
                                                    // logged, but the method still goes on to the
                                                    // partner slip and returns 0.
                                                    Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[583], textInputStart.Location);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Logger.Log.DebugFormat("Printing via Windows Service failed! parameters>> ip:{0}, document id>>{1}", ipLocal, basket.DropServer);
                                        }
                                    }
                                    // The partner slip prints after any service printing, whether
                                    // or not that printing succeeded.
                                    partnerDocumentFiscals.PrintSlip(draft);

                                    return 0;
                                }	// Opening fiscal receipt. //
                            }
                        }
                    }   // PromoL1 //
                }	// User header //
            }	// Ptr header //

            // Reached only when a header, item check, operator or open step fails, before any
            // server invoice handling.
            return 85;
        }

        /// <summary>
        /// Persists a document-linked bill through host.Server.Basket only, without any fiscal
        /// printer calls. It returns 85 when the server returns errors and 0 otherwise, matching
        /// the codes the fiscal close methods use for those two outcomes.
        /// </summary>
        private int CloseBillDocumentNonFiscal(
            Draft draft,
            int ptr,
            String documentTypeCode,
            IWposDocument2ReceiptLink documentLink)
        {
            Logger.Log.Debug("Enterning method [CloseBillDocumentNonFiscal].");

            // The ptr and document type code are logged before the server call so that a failed
            // persist can be traced to its inputs.
            Logger.Log.Debug($"On host.DraftBasket...ptr={ptr}, documentTypeCode={documentTypeCode}");

            Errors errors;

            // Persisting bill. //
            if ((errors = host.Server.Basket(ptr, documentTypeCode, documentLink)) != null)
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. [CloseBillDocumentNonFiscal].", errors.Ptr);
                }

                // A server error is only logged and reported as 85; no Skip, drop or reset
                // handling runs on this path.
                return 85;
            }
            return 0;
        }

        #endregion
    }

#pragma warning restore
}
