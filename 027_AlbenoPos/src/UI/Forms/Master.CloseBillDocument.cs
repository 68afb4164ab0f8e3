/*
 * Closes bills as fiscal documents from the main POS form. A button handler turns the current
 * receipt into an administrative-ban document for a chosen employee. Another handler exports the
 * basket to a server document of a configured type, and a third runs advance processing. Two
 * CloseBillDocument overloads drive the fiscal device in a fixed order: optional drawer, headers,
 * item checks, operator name, open receipt, items, persist the draft on the host, payments,
 * optional fault handling, close, then non-fiscal printouts. They return 0 on success and other
 * integer codes otherwise, and pass the draft to CloseBillDocumentNonFiscal when fiscal closing of
 * institution bills is off. The handlers share receiptsMaster, receiptModifiersManager, host and
 * fiscal with the rest of the partial Master class.
 */
namespace Albeno.Pos.UI.Forms
{
	#region Includes
	using System;
	using System.Collections;
	using System.IO;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Diagnostics;
	using System.Configuration;
	using ESIR_API.Hosts;
	using System.Globalization;
	using System.Linq;
	using System.Data.SqlClient;
	using ESIR_API;
	using Albeno.Pos.Configuration;
	using Albeno.Pos.Devices;
	using Albeno.Pos.Discounts;
	using Albeno.Pos.Formats;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.UI.Controls;
	using Devices.ThermalPrinter;
	using Digits = Albeno.Pos.Formats.Digits;
	using TradeItem = Albeno.Pos.Devices.TradeItem;
	using Errors = Albeno.Pos.Errors;
	#endregion

	/// <summary>
	/// Represents main user interface type. Takes responsibility of overal
	/// POS system functionality. It isolates brain of the system everything
	/// what user interface was expected to be. Mechanical arm stick, that is.
	/// All rest goes in reusable classes.
	/// </summary>
	/// <remarks>
	/// In this example type Master manipulates keys, controls, screens and
	/// receipts. It represents input POS point where analysis of internal
	/// and external event takes place - like receipts, catering, credit
	/// payments, offline modes, day closing (annual and moth) and so on.
	/// </remarks>
	internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Handles the administrative-ban button. It does nothing at design time or when
        /// receiptsMaster.Current is -1. Otherwise it asks for cover when the sector requires it,
        /// then for an employee, then for confirmation of the total. It saves the document on the
        /// server and closes it through the stored-procedure overload of CloseBillDocument.
        /// </summary>
        public void buttonAdministrativeBan_Clicked(object sender, System.EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }

            if (receiptsMaster.Current != -1)
            {
                // Cover() is only called when the sector's Cover flag is set. If it returns false,
                // the whole block is skipped and only the receipt reverse at the end runs.
                if (!host.User.Point.Sector.Cover || Cover())
                {
                    Employees dialog = new Employees(host);
                    dialog.ShowDialog(this);
                    if (dialog.ResultStatus == Employees.ResultStatusType.Cancel)
                    {
                        return;
                    }

                    if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                    {
                        Albeno.Pos.Logger.Log.DebugFormat("Administrative ban (cease & desist order) (Person) {0}, PersonnelID: {1} has been choosen.", dialog.Result.Name, dialog.Result.Tag);
                    }

                    // An employee whose Ptr is zero or below is rejected with a message. At this
                    // point the receipt has not yet been modified, so nothing needs reversing.
                    if (dialog.Result.Ptr <= 0)
                    {
                        Message.Show(this, Strings.List[2], Strings.List[69], string.Empty);
                        return;
                    }

                    Albeno.Pos.Basket receiptCopy = null;
                    // The receipt is modified for the InvoicePerson closing type before the draft
                    // is taken. The error branch just below reverses it at once.
                    receiptModifiersManager.ModifyReceipt(BillClosingType.InvoicePerson, receiptsMaster.Receipt);

                    Draft draft = receiptsMaster.Draft();
                    Albeno.Pos.Errors errors = ModifyDraft(draft, BillClosingType.InvoicePerson);
                    if (errors != null)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        return;
                    }

                    // The draft is turned into a basket that carries the loyalty card info. That
                    // basket is what the server saves, while the draft itself is later given
                    // payments and closed on the fiscal device.
                    receiptCopy = receiptsMaster.Draft2Basket(draft);
                    receiptCopy.LoyaltyCardOnBasket = new LoyaltyCardInfoFactory().Create(host.User.Point.Sector.LoyaltyCard, receiptsMaster.LoyaltyCustomerIdentifier);

                    // A basket with no items skips the whole document path and falls through to
                    // the final reverse.
                    if (receiptCopy.Items.Count > 0)
                    {
                        // The personnel number line is appended to the question only when the
                        // employee's Tag is non-empty. The detail text shows the employee Id, name
                        // and the total with two decimals.
                        string personnelID = !string.IsNullOrEmpty(dialog.Result.Tag) ? string.Format("\n\nKadrovski broj: [{0}]", dialog.Result.Tag) : string.Empty;
                        Permit permit = new Permit(string.Format("Kreirati dokument administrativne zabrane?{0}", personnelID), string.Format("[{0}] {1}\n\nIznos= {2}", dialog.Result.Id.ToString(CultureInfo.InvariantCulture), dialog.Result.Name, receiptCopy.Total.ToString("N2", Digits.LocalFull)), true);
                        permit.CustomButtonText(130, 38);
                        permit.StartPosition = FormStartPosition.CenterScreen;
                        permit.ShowDialog(this);
                        ThreeStateResultType result = permit.Result;

                        // Read before the confirmation check. It becomes the payment method id of
                        // the single payment that covers the whole total.
                        int adminBanPaymentPtr = host.User.Point.Sector.PaymentMethodsAddministrativeBan.PaymentMethod.Id;
                        if (result != ThreeStateResultType.Ok)
                        {
                            // On refusal, loyalty state is undone only while the modifiers manager
                            // is active. These are the same three steps as DeactivateOnLoyalty,
                            // and then the receipt is reversed.
                            if (receiptModifiersManager.IsActive)
                            {
                                DeactivateLoyalty();
                                ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                            }
                            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                            return;
                        }

                        int DocumentServerParent = host.User.Point.Sector.Id;

                        // The link is built from the sector id, POS number, point receipt number
                        // and user Ptr, with the "{1}-{2}" pattern. It also gets a receipt-id
                        // generator made from the company PUBusinessUnitCode and the point
                        // PUTcrCode.
                        IWposDocument2ReceiptLink documentLink = new WposDocument2ReceiptLink(DocumentServerParent.ToString(), host.PosNumber.ToString(), host.User.Point.Receipt.ToString(), host.User.Ptr, "{1}-{2}", new GenerateReceiptIdMne(host.GetCompany.PUBusinessUnitCode, host.User.Point.PUTcrCode));

                        DateTime today = DateTime.Now;
                        // The time part is cut off so the server document carries only the date;
                        // 14:35 on a day becomes 00:00 of that day.
                        receiptCopy.Date = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);
                        // Header and items are saved through the two named stored procedures for
                        // the selected employee's Ptr. A non-null result shows the server message
                        // and ends the handler.
                        Errors errorsServer = host.Employee(receiptCopy, dialog.Result.Ptr, "sp_posAdministrativnaZabranaZaglavlje", "sp_posProfakturaFizLiceStavka",  string.Empty, documentLink);
                        if (errorsServer != null)
                        {
                            Message.Show(this, Strings.List[0], Strings.List[87], errorsServer.Message);
                            return;
                        }

                        PaymentType fiscalPaymentType = host.User.Point.Sector.PaymentMethodsAddministrativeBan.PaymentMethod.Fiscal;
                        // Any payments already on the draft are replaced by one payment. It covers
                        // the full basket total in the administrative-ban payment method, with
                        // that method's fiscal payment type.
                        draft.Payments = new PaymentCollection();
                        Payment payment = new Payment(adminBanPaymentPtr, receiptCopy.Total, fiscalPaymentType);
                        draft.Payments.Add(payment);

                        bool reset = false;
                        if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                        {
                            Albeno.Pos.Logger.Log.Debug("Modifying bill (draft).");
                        }

                        // Coupons are switched off for the invoice closing type only around this
                        // second ModifyDraft call and switched back on right after it.
                        receiptModifiersManager.EnableDisabled(DiscountType.Coupon, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice, false);
                        errors = ModifyDraft(draft, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice);
                        receiptModifiersManager.EnableDisabled(DiscountType.Coupon, host.User.Point.InvoiceClosingBill.BillClosingTypeOnInvoice, true);

                        if (errors != null)
                        {
                            Message.Show(this, Strings.List[0], Strings.List[894], errors.Message);
                            return;
                        }

                        // If unused barcodes fail the check, the unusedBarcodesChecked flag is
                        // cleared and the handler returns without closing the bill.
                        if (!CheckUnusedBarcodes(draft))
                        {
                            unusedBarcodesChecked = false;
                            return;
                        }

                        AskForLoyaltyVoucherIssue(draft);

                        if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                        {
                            Albeno.Pos.Logger.Log.Debug("Processing bill (draft).");
                        }

                        // Starts with a helper that carries no reference. The overload may replace
                        // it by ref after a successful close when a server is present and ptr is
                        // above zero.
                        IDocumentReferenceHelper documentReferenceHelper = new DocumentReferenceNone(host, false, fiscal);

                        // Calls the stored-procedure overload with the drawer flag false, the
                        // basket's DropServer as ptr, no document type code, the named closing
                        // procedure and inputLocal true. Only a result of 0 counts as success.
                        int processResult = CloseBillDocument(draft, false, (int)receiptCopy.DropServer, null, ref reset, "sp_PosAdministrativnaZabranaKraj", null, ref documentReferenceHelper, true);
                        if (processResult == 0)
                        {
                            if (Albeno.Pos.Logger.Log.IsDebugEnabled)
                            {
                                Albeno.Pos.Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");
                            }

                            // OnDraft and OnSetTransaction run only after success, while
                            // ResetControls runs for every result code.
                            OnDraft(draft);
                            OnSetTransaction(draft);
                        }

                        ResetControls();
                    }
                }

                // This runs when cover is refused, when the copy has no items, or after the bill
                // path finishes. The early returns from the server save on leave the receipt as
                // modified at the start.
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
            }
        }

        /// <summary>
        /// Sends the current basket to the server as a document whose type comes from the sector's
        /// ExportDocumentAlphaCodesItems2Doc list. It returns true only when the export succeeds.
        /// It returns false silently when the list is null or empty, and with a message for an
        /// empty basket or a missing server. The user must confirm a comment, which is then wrapped
        /// with the sector and POS numbers and the current time.
        /// </summary>
        private bool ExportItemsToDocument()
        {
            string comment = string.Empty;
            string documentTypeCode = string.Empty;
            ThreeStateResultType result;

            IList<string> exportDocumentAlphaCodesItems2Doc = host.User.Point.Sector.ExportDocumentAlphaCodesItems2Doc;
            if (exportDocumentAlphaCodesItems2Doc == null || exportDocumentAlphaCodesItems2Doc.Count == 0)
            {
                return false;
            }

            Albeno.Pos.Basket basket = receiptsMaster.Basket();
            if (basket.Items.Count == 0)
            {
                Message.Show(this, Strings.List[0], Strings.List[751], Strings.List[719]);
                return false;
            }

            if (host.Server == null)
            {
                Message.Show(this, Strings.List[0], Strings.List[456], Strings.List[458]);
                return false;
            }

            GenericDocumentChoice generic = new GenericDocumentChoice(751, exportDocumentAlphaCodesItems2Doc);
            // With exactly one code the choice dialog is skipped, and SelectedCode is read as
            // GenericDocumentChoice set it up from the list.
            if (exportDocumentAlphaCodesItems2Doc.Count != 1)
            {
                generic.ShowDialog();
                result = generic.Result;
                if (result == ThreeStateResultType.Cancel)
                {
                    return false;
                }
            }

            documentTypeCode = generic.SelectedCode;
            IList<string> lineTemplate = new[] { string.Format("{0}: {1}", Strings.List[751], documentTypeCode) };
            // The comment dialog is prefilled with one line naming the document type. Only Ok
            // continues, so Cancel or any other state returns false.
            using (Comments comments = new Comments(lineTemplate))
            {
                comments.ShowDialog(this);
                comment = comments.Comment;
                result = comments.Result;
            }

            if (result != ThreeStateResultType.Ok)
            {
                return false;
            }

            // The wait window is closed on both the failure and the success exit below.
            Wait wait = Wait.Show(Strings.List[456]);
            DateTime today = DateTime.Now;
            basket.Date = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);

            // For sector 3, POS 12 and text "x" the comment becomes "[3-12] x /dd.MM.yyyy HH:mm/"
            // with the current time. The numbers use N0 with Digits.Local, so large values may
            // carry group separators.
            comment = string.Format("[{0}-{1}] ", host.User.Point.Sector.Id.ToString("N0", Digits.Local), host.PosNumber.ToString("N0", Digits.Local)) + comment + string.Format(" /{0}/", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));

            Errors errors = host.BasketExport(basket, comment, documentTypeCode);
            if (errors != null)
            {
                wait.Close();
                Message.Show(this, Strings.List[0], Strings.List[751], errors.Message);
                return false;
            }

            wait.Close();
            return true;
        }

        /// <summary>
        /// Runs advance processing only when Ptr equals 1. An alert with the message is shown when
        /// Execute returns errors.
        /// </summary>
        public void buttonFiscalAdvance_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }
            if (Ptr == 1)
            {
                ProcessAdvances pc = new ProcessAdvances(this, host, serverEsir);
                Albeno.Pos.Errors error = pc.Execute();
                if (error != null)
                {
                    MessageAlert.Show(this, error.Message);
                }
            }
        }
        /// <summary>
        /// Undoes loyalty: it deactivates it, reverses the loyalty cards on the current receipt,
        /// and sets the loyalty button back to the modifier's ButtonPtr.
        /// </summary>
        private void DeactivateOnLoyalty()
        {
            DeactivateLoyalty();
            ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
        }

        /// <summary>
        /// Acts only when Ptr is 1. After a failed or cancelled export the user is asked through
        /// Permit whether to go on. Controls are reset after a successful export or when the user
        /// agrees.
        /// </summary>
        public void buttonExportItemsToDocument_Clicked(object sender, System.EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }

            if (Ptr == 1)
            {
                bool isExport = ExportItemsToDocument();
                if (!isExport && !Permit.Show(this, Strings.List[751], Strings.List[753]))
                {
                    return;
                }

                ResetControls();
            }
        }

        /// <summary>
        /// Partner-document variant. Partner fiscal parameters go into the receipt statistics
        /// before opening, and the buyer id from DocumentDataManager is stored on the draft before
        /// persisting. The advanced fiscal manager adds request parameters before closing, and the
        /// partner slip is printed last. Returns 0 on success and 85 when a header, item check,
        /// operator name or opening fails. After opening it returns 86 or -86 depending on Skip(),
        /// and 349 or -348 from the close branch.
        /// </summary>
        private int CloseBillDocument(Draft draft, bool drawer, int ptr, string documentTypeCode, ref bool reset, IWposDocument2ReceiptLink documentLink, ref IDocumentReferenceHelper documentReferenceHelper, IPartnerDocumentFiscals partnerDocumentFiscals)
        {
            // The fiscal device is bypassed, and the non-fiscal variant receives the same draft,
            // ptr, type code and link.
            if (fiscal.NotCloseBillInstitutionOnFiscal)
            {
                return CloseBillDocumentNonFiscal(draft, ptr, documentTypeCode, documentLink);
            }

            string point = GetFormattedPoint();
            Errors errors;
            FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Opening drawer."); }

            if (drawer)
            {
                fiscal.Drawer();
            }

            SkipDocument();

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Seting bill number header."); }
            
            // Each header failure returns 85 before OpenFiscalReceipt is called.
            if ((errors = fiscal.Header(fiscal.LinePtr, point)) != null)
            {
                return 85;
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Setting user header."); }

            if ((errors = fiscal.Header(fiscal.LineUser, string.Empty)) != null)
            {
                return 85;
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Setting additional promo header."); }

            // The promo line is empty when the sector has no PromoL1; otherwise it is built from
            // the draft.
            if ((errors = fiscal.Header(fiscal.Line1, host.User.Point.Sector.PromoL1 == null ? string.Empty : PromoL1(draft))) != null)
            {
                return 85;
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Checking trade items."); }
            // Items are reordered for the device first, so the check loop and the add loop below
            // walk the same order.
            DraftItemSorterFactory.Reorder(draft.Items, fiscal);

            foreach (DraftItem draftItem in draft.Items)
            {
                TradeItem item = draftItem.Fiscal;

                int changedTariffToNotVat = 0;

                if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("Checking trade item {0}.", item); }
                // CheckTradeItem may report through changedTariffToNotVat that it switched an
                // item's tariff, and the draft is then updated with the negated value. For
                // example, 2 leads to Tariff(item.Ptr, -2). The first failing item stops the loop,
                // and the method returns 85.
                if ((errors = fiscal.CheckTradeItem(item, false, ref changedTariffToNotVat)) != null)
                {
                    if (Logger.Log.IsWarnEnabled) { Logger.Log.Warn("TradeItem check has failed."); }
                    break;
                }

                if (changedTariffToNotVat > 0)
                {
                    draft.Items.Tariff(item.Ptr, -changedTariffToNotVat);
                }
            }

            if (errors != null)
            {
                return 85;
            }

            if ((errors = fiscal.SetOperatorName(host.User.Name)) != null)
            {
                return 85;
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("TradeItems check has been finished successfully. Opening fiscal receipt."); }

            ReceiptsStatistics receiptStatistics = new ReceiptsStatistics();
            
            // Partner fiscal parameters are attached only when present, so OpenFiscalReceipt sees
            // them.
            if (partnerDocumentFiscals.ReceiptFiscalParameters != null)
            {
                receiptStatistics.ReceiptFiscalParameter = partnerDocumentFiscals.ReceiptFiscalParameters;
            }

            if ((errors = fiscal.OpenFiscalReceipt(receiptStatistics, fiscal.User, host.PosNumber)) != null)
            {
                return 85;
            }

            // The draft's fiscal number is the statistics Receipt value plus one; 41 gives 42.
            draft.Fiscal = receiptStatistics.Receipt + 1;

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Adding receipt items."); }

            foreach (DraftItem draftItem in draft.Items)
            {
                if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("Adding receipt item {0}, quanitity {1}", draftItem.Fiscal, draftItem.Count); }

                // A rejected item aborts the bill before the draft is persisted. The result is 86
                // when Skip() succeeds and -86 when it does not.
                if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price, draftItem.Off))
                {
                    if (Logger.Log.IsWarnEnabled) { Logger.Log.Warn("Trying to repair fiscal receipt."); }

                    // Ako je skip uspjesan vracamo pull testa (pogresna vrijednost - Fiscal=0)
                    // U suprotnom vracam gresku da je repair bio neuspjesan.
                    return (Skip() ? 86 : -86);
                }
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Persisting bill (draft)."); }

            // The buyer id is derived from the same partner parameters and stored on the draft
            // header before the host saves it.
            DocumentDataManager documentDataManager = new DocumentDataManager(partnerDocumentFiscals.ReceiptFiscalParameters);
            documentDataManager.ValuateParameters();
            draft.RacunZaglavljePodatak = documentDataManager.BuyerId;

            // The draft is persisted between adding items and adding payments. On failure the
            // Reset flag from the errors is passed to the caller through ref, and Skip() then
            // decides between 86 and -86.
            if ((errors = host.DraftBasket(draft, ptr, documentTypeCode, documentLink)) != null)
            {
                if (Logger.Log.IsWarnEnabled) { Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. Calling Skip() procedure.", errors.Ptr); }

                if (errors.Reset)
                {
                    reset = true;
                }

                if (!Skip())
                {
                    // Ako je reset vratio da je sve OK ali je skip pao onda svakako moramo vratiti gresku da nesto nije u redu.
                    return -86;
                }

                // Ako je reset vratio da je sve OK i skip je uspjesan, vratiti cemo pull
                // test da se ponove svi procesi spremanja bilance od strane korisnika.
                return 86;
            }

            // Stays true unless at least one AddReceiptPayment call succeeds, which includes the
            // case where Payments is null. It decides whether a failed close also drops the
            // persisted draft.
            bool noPayment = true;
            if (draft.Payments != null)
            {
                // Payments are grouped by fiscal type, together with backsReturnedGoods, before
                // they are added to the device.
                PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);

                if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Adding payments."); }

                foreach (Payment payment in draft.Payments)
                {
                    if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("Adding payment {0}.", payment); }

                    if (AddReceiptPayment(payment, payment.Total))
                    {
                        noPayment = false;
                    }
                }
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Solving optional fiscal receipt fault."); }

            // Runs only when the device flag is set and fills fiscalTransactionState. Its Amount
            // and Tender feed the reprint display below; without this call they keep their initial
            // values.
            if (fiscal.FlagPaidFault)
            {
                ReceiptFault(fiscal.FaultLimit, ref fiscalTransactionState);
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Closing fiscal receipt."); }

            // Invoice request parameters use the current reference helper's id and date plus the
            // draft header GUID, before the advanced manager adds its own.
            receiptStatistics.InvoiceRequestParameters = invRequestParametersBuilder.ProfakturaBuilder(documentReferenceHelper.ReferenceId, documentReferenceHelper.ReferenceDateTime, draft.GuidHeaderReceipt, null);
            partnerDocumentFiscals.AdvancedFiscalManager.GetRequestParameters(draft.GuidHeaderReceipt,ref receiptStatistics);

            // When close fails: isNotOkFiscalize returns 349 without dropping the draft. With
            // FlagSkipOff the draft is dropped, and the result is -348 when the statistics Tag is
            // 348, else 349. Otherwise the draft is dropped only when no payment was added, and
            // Skip() decides between 86 and -86.
            ReceiptCloseResultType result = ReceiptClose(receiptStatistics, draft);
            if (result != ReceiptCloseResultType.isOk)
            {
                if (Logger.Log.IsWarnEnabled) { Logger.Log.Warn("Closing fiscal receipt has failed."); }

                // For the flow case 3.c verify return value and return appropriate
                if (result == ReceiptCloseResultType.isNotOkFiscalize)
                {
                    return 349;
                }

                if (fiscal.FlagSkipOff)
                {
                    if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Dropping bill (draft)."); }
                    if (receiptStatistics.Tag == 348)
                    {
                        host.DraftDrop(draft.Ptr);
                        return -348;
                    }
                    host.DraftDrop(draft.Ptr);
                    return 349;
                }

                if (noPayment)
                {
                    if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Dropping bill (draft)."); }

                    host.DraftDrop(draft.Ptr);
                }

                if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Calling skip procedure."); }
                if (!Skip())
                {
                    // Vracamo gresku da je nesto poslo po zlu tokom zatvaranja fiskalnog racuna
                    // mada je stavka napravljena.
                    return -86;
                }

                // Ukoliko je AddReceiptPayment() pozvana i pala a skip je uspjesan - return pull vrijednost koja
                // indicira korisniku da je sve OK prilikom zatvaranja fiskalnog racuna cime forsira ponavljanje
                // procedure. Ovo je upravo slucaj jer se nalazimo u situaciji 3.c
                return 86;
            }

            // The helper is replaced by ref only when a server exists and ptr is above zero.
            // Otherwise the caller keeps the helper it passed in.
            if (host.Server != null && ptr > 0)
            {
                documentReferenceHelper = new DocumentReferenceFactory().Create(receiptStatistics, host, false, fiscal, ptr, true, new Albeno.Pos.Basket());
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Fiscal receipt has been closed successfully. Displaying bill summary."); }

            if (host.Reprint && fiscal.FlagPaidReprintDisplay > 0)
            {
                // Two label and value pairs in 10-character columns. The first label comes from
                // Strings.List at FlagPaidReprintDisplay with Amount. The next label shows the
                // change, Tender minus Amount; Tender 50 and Amount 42.30 show 7.70.
                fiscal.Display(string.Format("{0,-10}{1,10}{2,-10}{3,10}", Strings.List[fiscal.FlagPaidReprintDisplay], fiscalTransactionState.Amount.ToString("N2", Digits.LocalFull), Strings.List[fiscal.FlagPaidReprintDisplay + 1], (fiscalTransactionState.Tender - fiscalTransactionState.Amount).ToString("N2", Digits.LocalFull)));
                secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            // When the first non-fiscal document has lines, three heading lines are put at its top
            // and an empty line at its end before printing.
            if (draft.Documents[0].Count > 0)
            {
                draft.Documents[0].Insert(0, Strings.List[115]);
                draft.Documents[0].Insert(1, Strings.List[185]);
                draft.Documents[0].Insert(2, string.Empty);
                draft.Documents[0].Add(string.Empty);
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Printing non-fiscal receipts."); }
            PrintReports(draft.Documents);

            // The cumulative discount report prints only when the point's static item enables it,
            // with the sector unit's short currency name.
            if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
            {
                PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
            }

            partnerDocumentFiscals.PrintSlip(draft);

            return 0;
        }

        /// <summary>
        /// Stored-procedure variant used by the administrative-ban flow. It follows the same fiscal
        /// sequence as the partner overload, but has no partner parameters, buyer id, advanced
        /// request parameters or slip. The storedProcedure name goes to both the non-fiscal path
        /// and the host persisting call. With inputLocal set, items that have a DateUser can be
        /// left off the fiscal receipt.
        /// </summary>
        private int CloseBillDocument(Draft draft, bool drawer, int ptr, string documentTypeCode, ref bool reset, string storedProcedure, IWposDocument2ReceiptLink documentLink, ref IDocumentReferenceHelper documentReferenceHelper, bool inputLocal)
		{
            if (fiscal.NotCloseBillInstitutionOnFiscal)
            {
                // The non-fiscal variant here also receives the stored procedure name.
                return CloseBillDocumentNonFiscal(draft, ptr, documentTypeCode, storedProcedure, documentLink);
            }

            string point = GetFormattedPoint();
			Errors errors = null;
			FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Opening drawer."); }

			if (drawer)
			{
				fiscal.Drawer();
			}

			SkipDocument();

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Seting bill number header."); }
			
			if ((errors = fiscal.Header(fiscal.LinePtr, point)) != null)
			{
				return 85;
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Setting user header."); }

			if ((errors = fiscal.Header(fiscal.LineUser, string.Empty)) != null)
			{
				return 85;
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Setting additional promo header."); }

			if ((errors = fiscal.Header(fiscal.Line1, host.User.Point.Sector.PromoL1 == null ? string.Empty : PromoL1(draft))) != null)
			{
				return 85;
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Checking trade items."); }
            // Same reordering as the partner overload, so checks and additions stay in one order.
            DraftItemSorterFactory.Reorder(draft.Items, fiscal);

            foreach (DraftItem draftItem in draft.Items)
			{
				TradeItem item = draftItem.Fiscal;

				int changedTariffToNotVat = 0;

                if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("Checking trade item {0}.", item); }
				// A switched tariff is written back to the draft as a negated value for the item's
				// Ptr. The first failure breaks out and leads to 85.
				if ((errors = fiscal.CheckTradeItem(item, false, ref changedTariffToNotVat)) != null)
				{
					if (Logger.Log.IsWarnEnabled) { Logger.Log.Warn("TradeItem check has failed."); }
					break;
				}

				if (changedTariffToNotVat > 0)
				{
					draft.Items.Tariff(item.Ptr, -changedTariffToNotVat);
				}
			}

			if (errors != null)
			{
				return 85;
			}

			if ((errors = fiscal.SetOperatorName(host.User.Name)) != null)
			{
				return 85;
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("TradeItems check has been finished successfully. Opening fiscal receipt."); }

			ReceiptsStatistics receiptStatistics = new ReceiptsStatistics();
			if ((errors = fiscal.OpenFiscalReceipt(receiptStatistics, fiscal.User, host.PosNumber)) != null)
			{
				return 85;
			}

			// Receipt number plus one, as in the partner overload.
			draft.Fiscal = receiptStatistics.Receipt + 1;

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Adding receipt items."); }

			foreach (DraftItem draftItem in draft.Items)
			{
                // An item is left off only when inputLocal is true, noVoidItemsOnReceipt is set
                // and DateUser is later than DateTime.MinValue. Such items stay in the draft that
                // is persisted below.
                if (inputLocal && noVoidItemsOnReceipt && draftItem.DateUser > DateTime.MinValue)
                {
                    continue;
                }

                if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("Adding receipt item {0}, quanitity {1}", draftItem.Fiscal, draftItem.Count); }

				// A rejected item gives 86 or -86 depending on Skip(), before anything is
				// persisted.
				if (!AddReceiptItem(draftItem.Fiscal, draftItem.Count, draftItem.Price, draftItem.Off))
				{
					if (Logger.Log.IsWarnEnabled) { Logger.Log.Warn("Trying to repair fiscal receipt."); }

					// Ako je skip uspjesan vracamo pull testa (pogresna vrijednost - Fiscal=0)
					// U suprotnom vracam gresku da je repair bio neuspjesan.
					return (Skip() ? 86 : -86);
				}
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Persisting bill (draft)."); }

			// Persisting passes the stored procedure name. On failure Reset is copied out through
			// ref and Skip() decides the code.
			if ((errors = host.DraftBasket(draft, ptr, documentTypeCode, storedProcedure, documentLink)) != null)
			{
				if (Logger.Log.IsWarnEnabled) { Logger.Log.WarnFormat("Persisting bill has failed. Error code was {0}. Calling Skip() procedure.", errors.Ptr); }

				if (errors.Reset)
				{
					reset = true;
				}

				if (!Skip())
				{
					// Ako je reset vratio da je sve OK ali je skip pao onda svakako moramo vratiti gresku da nesto nije u redu.
					return -86;
				}

				// Ako je reset vratio da je sve OK i skip je uspjesan, vratiti cemo pull
				// test da se ponove svi procesi spremanja bilance od strane korisnika.
				return 86;
			}

			// Drops the draft on a failed close only when no payment was added.
			bool noPayment = true;
			if (draft.Payments != null)
			{
                PaymentSorter.PaymentCollectionGroupedFiscalType(draft.Payments, backsReturnedGoods);

                if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Adding payments."); }

				foreach (Payment payment in draft.Payments)
				{
					if (Logger.Log.IsDebugEnabled) { Logger.Log.DebugFormat("Adding payment {0}.", payment); }

					if (AddReceiptPayment(payment, payment.Total))
					{
						noPayment = false;
					}
				}
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Solving optional fiscal receipt fault."); }

			if (fiscal.FlagPaidFault)
			{
				ReceiptFault(fiscal.FaultLimit, ref fiscalTransactionState);
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Closing fiscal receipt."); }

            // Only the reference helper's values and the draft GUID feed the request parameters
            // here.
            receiptStatistics.InvoiceRequestParameters = invRequestParametersBuilder.ProfakturaBuilder(documentReferenceHelper.ReferenceId, documentReferenceHelper.ReferenceDateTime, draft.GuidHeaderReceipt, null);

			// Failure codes follow the same branches as the partner overload: 349, -348, or 86/-86
			// from Skip().
			ReceiptCloseResultType result = ReceiptClose(receiptStatistics, draft);
			if (result != ReceiptCloseResultType.isOk)
			{
				if (Logger.Log.IsWarnEnabled) { Logger.Log.Warn("Closing fiscal receipt has failed."); }

                // For the flow case 3.c verify return value and return appropriate
                if (result == ReceiptCloseResultType.isNotOkFiscalize)
                {
                    return 349;
                }

                if (fiscal.FlagSkipOff)
				{
					if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Dropping bill (draft)."); }
                    if (receiptStatistics.Tag == 348)
                    {
                        host.DraftDrop(draft.Ptr);
                        return -348;
                    }
                    host.DraftDrop(draft.Ptr);
                    return 349;
                }

				if (noPayment)
				{
					if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Dropping bill (draft)."); }

					host.DraftDrop(draft.Ptr);
				}

				if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Calling skip procedure."); }
				if (!Skip())
				{
					// Vracamo gresku da je nesto poslo po zlu tokom zatvaranja fiskalnog racuna
					// mada je stavka napravljena.
					return -86;
				}

				// Ukoliko je AddReceiptPayment() pozvana i pala a skip je uspjesan - return pull vrijednost koja
				// indicira korisniku da je sve OK prilikom zatvaranja fiskalnog racuna cime forsira ponavljanje
				// procedure. Ovo je upravo slucaj jer se nalazimo u situaciji 3.c
				return 86;
			}
            
            // The helper is replaced by ref only with a server and ptr above zero.
            if (host.Server != null && ptr > 0)
            {
                documentReferenceHelper = new DocumentReferenceFactory().Create(receiptStatistics, host, false, fiscal, ptr, true, new Albeno.Pos.Basket());
            }

            if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Fiscal receipt has been closed successfully. Displaying bill summary."); }

			if (host.Reprint && fiscal.FlagPaidReprintDisplay > 0)
			{
				fiscal.Display(string.Format("{0,-10}{1,10}{2,-10}{3,10}", Strings.List[fiscal.FlagPaidReprintDisplay], fiscalTransactionState.Amount.ToString("N2", Digits.LocalFull), Strings.List[fiscal.FlagPaidReprintDisplay + 1], (fiscalTransactionState.Tender - fiscalTransactionState.Amount).ToString("N2", Digits.LocalFull)));
				secondaryDisplay.Display(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			// Headings and a trailing blank line are added only to a non-empty first document.
			if (draft.Documents[0].Count > 0)
			{
				draft.Documents[0].Insert(0, Strings.List[115]);
				draft.Documents[0].Insert(1, Strings.List[185]);
				draft.Documents[0].Insert(2, string.Empty);
				draft.Documents[0].Add(string.Empty);
			}

			if (Logger.Log.IsDebugEnabled) { Logger.Log.Debug("Printing non-fiscal receipts."); }
			PrintReports(draft.Documents);

            // Same cumulative discount report condition as the partner overload.
            if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReportCummulativeDiscount))
            {
                PrintReportsCummulativeDiscount(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName);
            }

            // No partner slip is printed in this variant; 0 marks success to the caller.
            return 0;
		}

    }
}
