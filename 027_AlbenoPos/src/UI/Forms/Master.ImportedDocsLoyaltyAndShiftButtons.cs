/*
 * Holds the Master form's handlers for batch fiscal printing of imported documents, bill preview,
 * loyalty choices (LifeStart, loyalty card, ProfitApp), promotional coupons, the cash drawer,
 * hold, logoff, break, end and Kpos2 card and import. For batch printing, the click handler builds
 * a three-column DataTable, ReadFile fills it with document ids from DocumentsPos.txt, and
 * SendDocumentsToFiscal closes each unprinted id as a bill and marks its row printed. The file is
 * archived after that. The loyalty handlers share state: receiptModifiersManager.IsActive,
 * cardInfoStartLife.Buffer, loyaltyCardValidator, receiptsMaster.LoyaltyCustomerIdentifier and
 * buttonLoyalty.Ptr. LifeStart is refused while receipt modifiers are active, and the loyalty and
 * ProfitApp paths are refused while a LifeStart buffer is held.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using log4net;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.Kpos2;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using Albeno.Pos.StartLife;
using Albeno.Pos.UtilityBillPayment;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Devices.ThermalPrinter;
using Point = System.Drawing.Point;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Fiscalizes the rows of table whose Printed column is false and returns a non-null Errors
        /// object. Its Message holds all accumulated errors plus a summary, and its Ptr holds the
        /// last nonzero CloseBillDocument result, or 0. Column 0 must be the long document id,
        /// column 1 the description and column 2 the printed flag.
        /// </summary>
        public Errors SendDocumentsToFiscal(DataTable table)
        {
            string errors = string.Empty;
            Errors eSendToFiscal = new Errors(0);
            int ptrFerr = 0;
            DataView dv = table.DefaultView;
            // The filter limits the loop to unprinted rows, so a second call on the same table
            // only retries documents that failed earlier.
            dv.RowFilter = "Printed = false";
            // The count is scaled by 10 and divided back at the summary: 3 unprinted rows give 30
            // here and "3" in the report.
            int allRecords = dv.Count * 10; //*10 da postojim dovoljno razmak u waitProgress i da je ispunjen prikaz.
            WaitProgress wpDocumentsToFiscal = WaitProgress.Show(Strings.List[663], new Point(this.Width / 2 - 240, this.Height / 2 - 70), allRecords, 0, 100, new Point(365, 5), new Point(132, 5), Graphics.Fonts.Bold8, Graphics.Fonts.Regular8);
            wpDocumentsToFiscal.Activate();
            float percent;
            int index = 0;
            long idPosDokument = 0;
            string opis = "";

            int alreadyPrintedOnFiscal = 0;
            int countSuccessfullyFiscal = 0;
            foreach (DataRowView dr in table.DefaultView)
            {
                // Column 2 is parsed from its string form, so a DBNull value would throw instead
                // of counting as unprinted.
                if (!bool.Parse(dr[2].ToString()))
                {
                    index = index + 1;
                    idPosDokument = (long)dr[0];
                    opis = dr[1].ToString();
                    Albeno.Pos.Basket basket = new Albeno.Pos.Basket();
                    // A non-null result means the basket could not be loaded. The description is
                    // appended to errors, the row stays unprinted, and the progress bar is not
                    // advanced for it.
                    Errors eLoad = host.Basket(basket, (int)idPosDokument);
                    if (eLoad != null)
                    {
                        errors = errors + eLoad.Message + Environment.NewLine + opis + Environment.NewLine;
                        Albeno.Pos.Logger.Log.Warn(errors);
                    }
                    else
                    {
                        // The draft is built with the fiscal device's rounding-on-payment setting,
                        // so its total matches what the printer will charge.
                        Draft draft = basket.Draft(fiscal.RoundTotalOnPayment);
                        decimal tmpTotal = 0;

                        tmpTotal = draft.Items.Total;
                        // Any payments from the basket are replaced by one payment for the whole
                        // item total, using the sector cash id and the fiscal type of payment
                        // method index 1. For example, a total of 1250.40 becomes a single 1250.40
                        // payment of that type.
                        Albeno.Pos.Devices.PaymentType type = host.User.Point.Sector.PaymentMethods[1].Fiscal;
                        draft.Payments = new PaymentCollection();
                        Payment payment = new Payment(host.User.Point.Sector.Cashs.Id, tmpTotal, type);
                        draft.Payments.Add(payment);

                        bool draftReset = false;
                        //START MODIFY DRAFT
                        Logger.Log.Debug("Modifying bill (draft).");
                        // Applies the Normal closing modifiers. On failure the row stays unprinted
                        // and the next document is tried.
                        Errors eModify = ModifyDraft(draft, Albeno.Pos.Discounts.BillClosingType.Normal);
                        if (eModify != null)
                        {
                            errors = errors + Strings.List[894] + ": " + eModify.Message;
                            Albeno.Pos.Logger.Log.Warn(errors);

                            percent = Convert.ToSingle(1);
                            wpDocumentsToFiscal.AddPercent(percent, Strings.List[659] + "..." + index + "/" + allRecords);
                        }
                        else if (CheckUnusedBarcodes(draft) == false)
                        {
                            // A failed barcode check also clears the form-level
                            // unusedBarcodesChecked flag. The text is appended without a newline,
                            // so it joins the next error on the same line.
                            unusedBarcodesChecked = false;
                            errors += "neiskorisceni BC vauceri";
                            Albeno.Pos.Logger.Log.Warn(errors);

                            percent = Convert.ToSingle(1);
                            wpDocumentsToFiscal.AddPercent(percent, Strings.List[659] + "..." + index + "/" + allRecords);
                        }
                        else
                        {
                            // Runs only after the draft passed both checks, so no voucher prompt
                            // appears for a document that will be skipped.
                            AskForLoyaltyVoucherIssue(draft);

                            Albeno.Pos.Logger.Log.Debug("Processing bill (draft).");
                            // A non-null result is counted as already printed. The row is neither
                            // closed nor marked printed, so a later retry on the same table sends
                            // it again.
                            Errors ePrintProcessed = host.Server.DocumentFiscalPrint(idPosDokument, true);
                            if (ePrintProcessed != null)
                            {
                                alreadyPrintedOnFiscal += 1;
                                Albeno.Pos.Logger.Log.Debug("Document already printed on fiscal printer. Id = " + idPosDokument.ToString());

                                percent = Convert.ToSingle(1);
                                wpDocumentsToFiscal.AddPercent(percent, Strings.List[659] + "..." + index + "/" + allRecords);
                            }
                            else
                            {
                                //CLOSE BILL DRAFT
                                IDocumentReferenceHelper reference = new DocumentReferenceNone(host, false, fiscal);
                                // Closes the draft against the imported document id through the
                                // named stored procedure. It returns 0 on success, otherwise a
                                // Strings.List index that may be negative, and it may set
                                // draftReset through the ref argument.
                                int ptr = CloseBillDocument(draft, false, (int)idPosDokument, null, ref draftReset, "sp_PosDokumentStampaFiskalKraj", null, ref reference, false);

                                //END CLOSE BILL DRAFT
                                if (ptr == 0)
                                {
                                    countSuccessfullyFiscal += 1;
                                    // Marking the row printed removes it from the filtered view,
                                    // so retries skip it. The change is committed by AcceptChanges
                                    // after the loop.
                                    dr[2] = true;
                                    Albeno.Pos.Logger.Log.Debug("Bill (draft) has been processed successfully. Processing non-fiscal parts. Resetting controls.");
                                    OnDraft(draft);
                                    ResetControls();
                                }
                                else
                                {
                                    ptrFerr = ptr;
                                    // A negative ptr is turned positive to pick the message: ptr
                                    // -5 and ptr 5 both show Strings.List[5].
                                    errors = errors + Strings.List[0] + Environment.NewLine + Strings.List[87] + Environment.NewLine + Strings.List[ptr < 0 ? -ptr : ptr] + Environment.NewLine + opis + Environment.NewLine;
                                    Albeno.Pos.Logger.Log.Warn(errors);

                                    // Negative results are logged with the draft. Unless
                                    // draftReset was set, the form is then closed below, because
                                    // draftReset takes precedence over Close.
                                    if (ptr < 0)
                                    {
                                        Logs(draft, "ptr-01");
                                    }
                                    if (ptr == 349) ResetControls(); // Ako fiskalna vec stampala, resetuj kontrole.
                                    if (draftReset) OnDraftReset();
                                    else if (ptr < 0) Close();
                                }
                                // Every document that loaded adds one step to the progress bar,
                                // whatever its outcome.
                                percent = Convert.ToSingle(1);
                                wpDocumentsToFiscal.AddPercent(percent, Strings.List[659] + "..." + index + "/" + allRecords);
                            }
                        }
                    }
                }
            }
            wpDocumentsToFiscal.Hide();
            // allRecords is zero when nothing was unprinted, and then no summary is added, so
            // Message can stay empty.
            if (allRecords > 0)
            {
                errors = errors + "\n\n" + "-" + Strings.List[660] + ": " + (allRecords / 10).ToString();
                if (alreadyPrintedOnFiscal > 0)
                    errors = errors + "\n" + "-" + Strings.List[661] + ": " + alreadyPrintedOnFiscal;
                errors = errors + "\n" + " TOTAL:____________________________________" + "\n" + "-" + Strings.List[662] + ": " + countSuccessfullyFiscal;
            }
            // Commits the Printed flags so the rows become Unchanged before the table is reused on
            // a retry.
            table.AcceptChanges();
            eSendToFiscal.Message = errors;
            // The caller compares this last failure code with 85 to decide whether to offer a
            // retry.
            eSendToFiscal.Ptr = ptrFerr;
            return eSendToFiscal;
        }

        /// <summary>
        /// Appends one row per positive numeric line of DownloadFile to dtDocuments and returns
        /// null on success. It returns Errors 656 if the folder is missing, 657 if the file is
        /// missing, and 658 if no rows exist or anything throws. When insertImport is false it
        /// returns null without touching the table, which lets the caller reprocess the rows it
        /// already has.
        /// </summary>
        private Errors ReadFile(string DownloadFile, string folderDownload, string fileArchive, DataTable dtDocuments, bool insertImport)
        {
            Errors err = null;
            if (insertImport == false)
            {
                return err;
            }
            try
            {
                string downloadFolder = folderDownload;
                string fileArchiveFolder = fileArchive;
                if (Directory.Exists(downloadFolder) == false)
                {
                    return new Errors(656);  //Strings.List[656]
                }
                else if (File.Exists(DownloadFile) == false)
                {
                    return new Errors(657); //Strings.List[657]
                }
                //Check if directory exist
                if (Directory.Exists(fileArchiveFolder) == false)
                {
                    // The archive folder is created here so the move after printing has a target.
                    Directory.CreateDirectory(fileArchiveFolder);
                }
                // Each line is read as ASCII and kept only if it parses to a positive Int64.
                // "12345" becomes a row, while "abc", a blank line or "-3" is skipped.
                StreamReader streamReader = new StreamReader(File.OpenRead(DownloadFile), Encoding.ASCII);
                streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
                DataRow dr;
                long convertType = 0;
                string line;
                while (streamReader.Peek() > -1)
                {
                    line = streamReader.ReadLine();
                    try
                    {
                        convertType = Convert.ToInt64(line);
                    }
                    catch
                    {
                        convertType = 0;
                    }
                    if (convertType > 0)
                    {
                        dr = dtDocuments.NewRow();
                        // The id is stored as text and converted by the DataTable to the long type
                        // of column 0.
                        dr[0] = line;
                        dr[1] = Strings.List[455] + " ... id >> " + line;
                        dr[2] = false;
                        dtDocuments.Rows.Add(dr);
                    }
                }
                streamReader.Close();
                // Rows.Count counts the whole table, including any rows present before this call.
                if (dtDocuments.Rows.Count == 0)
                {
                    return new Errors(658); //Strings.List[658]
                }
            }
            catch
            {
                // Any exception, including a failed parse of the stored id or an unreadable file,
                // reports the same code as an empty file.
                return new Errors(658); //Strings.List[658]
            }
            return err;
        }

        /// <summary>
        /// Asks for confirmation, then reads and sends the imported documents, repeating on the
        /// same table while the last failure code is 85 and the operator agrees. Afterwards it
        /// moves DocumentsPos.txt to the Archive subfolder.
        /// </summary>
        public void buttonFiscalPrintImportedDocuments_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;
            try
            {
                ThreeStateResultType dialogResult;
                // The boolean answer is mapped to a three-state result, and only Cancel stops
                // here.
                if (Permit.Show(this, Strings.List[664], ""))
                {
                    dialogResult = ThreeStateResultType.Ok;
                }
                else
                {
                    dialogResult = ThreeStateResultType.Cancel;
                }
                if (dialogResult == ThreeStateResultType.Cancel)
                {
                    return;
                }
                // Column order must match the indexes used in ReadFile and SendDocumentsToFiscal
                // (0 id, 1 description, 2 printed).
                DataTable dtDocuments = new DataTable();
                dtDocuments.Columns.Add("Fk_Dokument", typeof(long));
                dtDocuments.Columns.Add("opis");
                dtDocuments.Columns.Add("Printed", typeof(bool));
                int ptrInFiscalPrinting = 0;

                // The static item's string value is used as the folder path, and the file name and
                // Archive subfolder are built from it.
                string downloadFolder = host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.EnableFiscalPrintImportedDocuments);
                string DownloadFile = Path.Combine(downloadFolder, "DocumentsPos.txt");
                string fileArchive = Path.Combine(downloadFolder, "Archive");
                bool insertNewImport;
                Errors eReadFile;
                // On the first pass ptrInFiscalPrinting is 0, so the file is read. On later passes
                // it is nonzero, so ReadFile returns null without re-reading and only
                // still-unprinted rows are sent again.
                do
                {
                    insertNewImport = false;
                    eReadFile = ReadFile(DownloadFile, downloadFolder, fileArchive, dtDocuments, ptrInFiscalPrinting == 0);
                    if (eReadFile != null)
                    {
                        // The error code doubles as an index into Strings.List for the shown
                        // message.
                        Message.Show(this, Strings.List[2], Strings.List[0], Strings.List[eReadFile.Ptr]);
                    }
                    else
                    {
                        Albeno.Pos.Logger.Log.Warn("Sending multiple documents to fiscal printer...");
                        Errors eSendMultipleDocument = SendDocumentsToFiscal(dtDocuments);

                        // ptrInFiscalPrinting is updated only when a message came back. If nothing
                        // was unprinted, it keeps its previous value.
                        if (eSendMultipleDocument != null && eSendMultipleDocument.Message.Length > 0)
                        {
                            ptrInFiscalPrinting = eSendMultipleDocument.Ptr;
                            MessageAlert.Show(this, eSendMultipleDocument.Message, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                        }
                        Albeno.Pos.Logger.Log.Warn("multiple documents printing finished!");
                    }
                    // Only failure code 85 offers another pass. Any other code, or 0, ends the
                    // loop after one run.
                    if (ptrInFiscalPrinting == 85)
                    {
                        if (Permit.Show(this, Strings.List[665], ""))
                        {
                            dialogResult = ThreeStateResultType.Ok;
                        }
                        else
                        {
                            dialogResult = ThreeStateResultType.Cancel;
                        }

                        if (dialogResult == ThreeStateResultType.Ok)
                        {
                            insertNewImport = true;
                        }
                    }
                } while (insertNewImport == true);

                //resolve date for archive file
                string dateSuffixArchive = DateTime.Now.Day.ToString().PadLeft(2, char.Parse("0"))
                                         + DateTime.Now.Month.ToString().PadLeft(2, char.Parse("0"))
                                         + "_" + DateTime.Now.Hour.ToString().PadLeft(2, char.Parse("0"))
                                         + DateTime.Now.Minute.ToString().PadLeft(2, char.Parse("0"))
                                         + DateTime.Now.Second.ToString().PadLeft(2, char.Parse("0"));
                //Get FileInfo by File name
                DirectoryInfo d = new DirectoryInfo(downloadFolder);
                // The archive name prefix is the two-digit day and month, an underscore, then the
                // two-digit hour, minute and second.
                FileInfo Filetxt = null;
                string archiveFileName;

                // ARZHIVANJE FAJLA ZA FISKALIZACIJU U FOLDER ARCHIVE
                try
                {
                    Albeno.Pos.Logger.Log.Warn("Archiving DocumentsPos.txt file!");
                    // GetValue(0) throws if the file is gone. The empty catch then leaves things
                    // as they are.
                    Filetxt = (System.IO.FileInfo)d.GetFiles("DocumentsPos.txt").GetValue(0);
                    archiveFileName = Path.Combine(fileArchive, dateSuffixArchive + "_" + Filetxt.Name);
                    // The file is moved whatever the print results were, so a later click reports
                    // the file as missing unless a new one is supplied.
                    Filetxt.MoveTo(archiveFileName);
                }
                catch
                {
                }

            }
            catch (Exception ex)
            {
                // Any failure in the whole flow is logged with its exception and shown as a
                // generic message.
                Albeno.Pos.Logger.Log.Error("Fiscal printing of imported documents failed.", ex);
                Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[222]);
            }
        }

        /// <summary>
        /// Shows the item count and total on the fiscal and secondary displays, asks whether to
        /// close as an institution bill, applies the receipt modifiers temporarily, shows a bill
        /// preview, and then reverses the modifiers.
        /// </summary>
        public void buttonDisplay_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;
            try
            {
                // Runs only for a positive receipt total. Otherwise the click does nothing.
                if (receiptsMaster.Receipt.Total > 0)
                {
                    // The count is items minus deleted ones. It is left-aligned in 10 characters,
                    // followed by the N2 total right-aligned in 10. For example, 5 items with 1
                    // deleted and a total of 99.5 show "4" padded and "99.50" right-aligned.
                    Errors err = fiscal.Display(string.Format("{0}{1,-10}{2,10}", Strings.List[118], (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), receiptsMaster.Receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)));
                    secondaryDisplay.Display(Strings.List[822].ToUpper() + ": " + (receiptsMaster.Receipt.Items.Count - receiptsMaster.Receipt.Deleted).ToString(Albeno.Pos.Formats.Digits.Local), string.Empty, string.Empty, string.Empty, string.Empty, receiptsMaster.Receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), string.Empty);

                    ThreeStateResultType dialogResult;
                    BillClosingType objectType = BillClosingType.Normal;

                    // An Ok answer selects Institution closing. The special button (enabled below)
                    // leaves without changing the receipt. Any other answer keeps Normal closing.
                    Permit permit = new Permit(Strings.List[617] + "?", string.Empty, true);
                    permit.EnableSpecial(130);
                    
                    permit.CustomButtonText(7, 6);
                    permit.StartPosition = FormStartPosition.CenterScreen;
                    permit.ShowDialog(this);
                    dialogResult = permit.Result;
                    if (dialogResult == ThreeStateResultType.Ok)
                    {
                        objectType = BillClosingType.Institution;
                    }
                    if (dialogResult == ThreeStateResultType.Special)
                    {
                        return;
                    }

                    // The receipt is modified before the draft is taken, so it must be reversed on
                    // both the error path and after the preview to restore the original prices.
                    receiptModifiersManager.ModifyReceipt(objectType, receiptsMaster.Receipt);
                    Draft draft = receiptsMaster.Draft();
                    Errors eModify = ModifyDraft(draft, objectType);
                    if (eModify != null)
                    {
                        receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                        Message.Show(this, Strings.List[0], Strings.List[894], eModify.Message);
                        return;
                    }

                    using (BillPreview preview = new BillPreview(draft, host.User.Point.Sector.Unit.CurrencyDisplayShortName, objectType == BillClosingType.Institution ? Strings.List[617] : "", this.fiscal.RoundTotalOnPayment))
                    {
                        preview.ShowDialog(this);
                    }

                    receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                    // err is the fiscal display result from above and is reported only after the
                    // preview closes.
                    if (err != null)
                    {
                        Message.Show(this, Strings.List[2], Strings.List[0], err.Message);
                    }
                }
            }
            catch
            {
                Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[222]);
            }
        }

        /// <summary>
        /// Asks the modifier which loyalty option to run, passing whether the receipt has a
        /// positive total. Any choice other than None, LifeStart or Loyalty is handed to the
        /// ProfitApp path along with the choice.
        /// </summary>
        private void buttonLoyalty_Clicked(object sender, EventArgs e)
        {
            LoyaltyButtonChoiceType loyaltyButtonChoiceType = this.loyaltyButtonChoiceModifier.Manage(this, (receiptsMaster.Receipt.Total > 0));
            if (loyaltyButtonChoiceType == LoyaltyButtonChoiceType.None)
            {
                return;
            }

            if (loyaltyButtonChoiceType == LoyaltyButtonChoiceType.LifeStart)
            {
                buttonLoyaltyChooseLifeStart_Clicked();
                return;
            }

            if (loyaltyButtonChoiceType == LoyaltyButtonChoiceType.Loyalty)
            {
                // The receipt preview is rebuilt only when the loyalty handler returns true.
                if (buttonLoyaltyChooseLoyalty_Clicked() == true)
                    ReceiptDraftBuilder(Albeno.Pos.Discounts.BillClosingType.NormalPreview);

                return;
            }
           
            buttonLoyaltyChooseProfitApp_Clicked(loyaltyButtonChoiceType);
        }

        /// <summary>
        /// Handles the LifeStart card. It is refused while receipt modifiers are active. Without a
        /// stored card buffer it prompts for a card number and looks it up.
        /// </summary>
        private void buttonLoyaltyChooseLifeStart_Clicked()
        {
            if (receiptModifiersManager.IsActive == true)
            {
                MessageAlert.Show(this, "Kartica lojalnosti AKTIVIRANA, opcija LIFE START nije dostupna.");
                return;
            }

            if(cardInfoStartLife.Buffer == null)
            {
                string code = null;
                using (ManualCodeNumeric auth = new ManualCodeNumeric(ManualCodeNumericHeaderType.StartLifeCardScan))
                {
                    auth.ShowDialog(this);
                    code = auth.BUFFER;
                }

                // An empty or cancelled entry stops here, and the card lookup is not attempted.
                if(string.IsNullOrEmpty(code))
                {
                    if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("StartLife => CODE EMPTY");
                    MessageAlert.Show(this, "NISTE UNELI BROJ KARTICE");
                    return;
                }

                this.cardInfoStartLife.CardInfo(code);
            }

            // The lookup can leave Buffer null, and then no card form is shown. Cancelling the
            // card form resets the LifeStart state.
            if (this.cardInfoStartLife.Buffer != null)
                if (CardInfoStartLife.ShowCardForm(this, this.cardInfoStartLife.Buffer, this.fiscal) == DialogResult.Cancel)
                    this.cardInfoStartLife.Reset();
        }

        /// <summary>
        /// Runs the ProfitApp flow only when Ptr is 1 and no LifeStart card is held. If the dialog
        /// does not choose ProfitApp, the stored request type is reset to None.
        /// </summary>
        private void buttonLoyaltyChooseProfitApp_Clicked(LoyaltyButtonChoiceType loyaltyButtonChoiceType)
        {
            if (this.cardInfoStartLife.Buffer != null)
            {
                MessageAlert.Show(this, "START LIFE kartica lojalnosti AKTIVNA, opcija nije dostupna.");
                return;
            }

            if (Ptr == 1)
            {
                ProfitAppDialog profitAppDialog = new ProfitAppDialog(receiptModifiersManager.IsActive, host.User.Point.Sector.LoyaltyCard, profitAppHelper);
                ProfitAppDialogResult profitAppDialogResult = profitAppDialog.Dialog(this);

                if (profitAppDialogResult == ProfitAppDialogResult.ProfitApp)
                {
                    // An active loyalty card is deactivated first, so loyalty and ProfitApp
                    // modifiers are not applied together.
                    if (receiptModifiersManager.IsActive)
                    {
                        this.DeactivateOnLoyalty();
                    }

                    ProfitAppManager profitAppInstance = new ProfitAppManager(this, profitAppHelper);
                    Draft draft = receiptsMaster.Draft();
                    // The draft gets the Normal closing modifiers before being passed to the
                    // manager. Any error from ModifyDraft is ignored here.
                    ModifyDraft(draft, Albeno.Pos.Discounts.BillClosingType.Normal);
                    profitAppHelper = profitAppInstance.Manage(draft, loyaltyButtonChoiceType);
                    // Any request type other than None goes straight to the payment handler.
                    if (profitAppHelper != ProfitAppRequestType.None)
                    {
                        buttonPaids_Clicked(this, null);
                        return;
                    }
                }
                else
                {
                    profitAppHelper = ProfitAppRequestType.None;
                }
            }
        }

        /// <summary>
        /// Toggles the regular loyalty card. It returns false only when a LifeStart card blocks it,
        /// so the caller rebuilds the preview in every other case, including when the operator
        /// declines.
        /// </summary>
        private bool buttonLoyaltyChooseLoyalty_Clicked()
        {
            if (this.cardInfoStartLife.Buffer != null)
            {
                MessageAlert.Show(this, "START LIFE kartica lojalnosti AKTIVNA, opcija nije dostupna.");
                return false;
            }

            if (receiptModifiersManager.IsActive)
            {
                cardFormInfo = CardFormFactory.Get(host.User.Point.Sector.LoyaltyCard);
                // For SuperCard and GarraNor a card form is shown, and cancelling it deactivates
                // loyalty. Other card types ask a yes or no question instead.
                if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
                {
                    DialogResult result = cardFormInfo.ShowCardForm(this, this.loyaltyCardValidator, this.fiscal, this.host);
                    if (result == DialogResult.Cancel)
                    {
                        // Deactivation restores item prices and then resets the button to the
                        // modifier's pointer. Both steps are needed so the button and prices match
                        // the inactive state.
                        this.DeactivateLoyalty();
                        ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                        buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                    }

                    return true;
                }

                if (Permit.Show(this, Strings.List[421], Strings.List[425]) == true)
                {
                    this.DeactivateLoyalty();
                    ReverseReceiptLoyaltyCards(receiptsMaster.Receipt);
                    buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                }
            }
            else
            {
                if (loyaltyCardValidator.Identify() == true)
                {
                    // The message index passed depends on the card type, 730 for SuperCard or
                    // GarraNor and 427 otherwise.
                    this.RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, this.host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || this.host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor ? 730 : 427);
                }

                // The info message is shown whether or not identification succeeded.
                loyaltyCardValidator.DisplayInfoMessage(this);
            }

            return true;
        }

        /// <summary>
        /// Ponistava ulazni flag za lojalni popust
        /// </summary>
        /// <param name="receipt"></param>
        private void ReverseReceiptLoyaltyCards(Receipt receipt)
        {
            // Exceptions are swallowed, so a failure partway leaves earlier items restored and
            // later ones unchanged.
            try
            {
                foreach(ReceiptItem item in receipt.Items)
                {
                    // Items the status manager marks as skippable are left as they are.
                    if (ReceiptItemStatusManager.SkipReceiptItem(item))
                        continue;

                    // The nested ifs act as one AND. An item is restored only when it has no
                    // forced discount, did not come from OnlinePrice, carries the loyalty flag,
                    // and its fiscal price differs from Record.Discount.Price. For example, fiscal
                    // price 85 with Discount.Price 90 becomes 90 in all three price fields. An
                    // item already at 90 is skipped and keeps its flag.
                    if (!item.ForcedDiscountApplied)
                    if (item.AcModelOrigin != (int)FiscalRecordModifierType.OnlinePrice)
                    if (item.LoyaltyCardNumberDiscountApplied)
                    if (item.Fiscal.Price != item.Record.Discount.Price)
                    {
                        item.Record.Price = item.Record.Discount.Price;
                        item.Record.Fiscal.Price = item.Record.Discount.Price;
                        item.Fiscal.Price = item.Record.Discount.Price;
                        item.Record.AcModel = item.Record.Discount.AcModel;
                        item.Record.DiscountId = item.Record.Discount.Id;
                        item.Record.DiscountPercent = item.Record.Discount.Percent;
                        item.Record.Fiscal.DiscountPercent = item.Record.Discount.Percent;
                        item.LoyaltyCardNumberDiscountApplied = false;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Asks for a promo coupon code (3 to 30 characters) and stores it for the current loyalty
        /// customer identifier. When no identifier can be found, nothing is asked.
        /// </summary>
        public void buttonPromotionalCoupon_Clicked(object sender, EventArgs e)
        {
            string loyaltyCustomerIdentifier = null;
            // With no current receipt line, the card is only identified and not registered on the
            // receipt. Otherwise it is also registered, with message 728 or 427.
            if (receiptsMaster.Current == -1)
            {
                if (receiptModifiersManager.IsActive == true)
                {
                    loyaltyCustomerIdentifier = receiptsMaster.LoyaltyCustomerIdentifier;
                }
                else
                {
                    if (loyaltyCardValidator.Identify() == true)
                    {
                        loyaltyCustomerIdentifier = loyaltyCardValidator.CardNumber;
                    }
                }
            }
            else
            {
                if (receiptModifiersManager.IsActive == false)
                {
                    if (loyaltyCardValidator.Identify() == true)
                    {
                        this.RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, this.host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || this.host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor ? 728 : 427);
                    }
                }
                // The receipt's identifier is used even if registration did not succeed, so it may
                // still be null and end the handler.
                loyaltyCustomerIdentifier = receiptsMaster.LoyaltyCustomerIdentifier;
            }

            if (loyaltyCustomerIdentifier == null)
            {
                return;
            }

            TextDialog textDialog = new TextDialog(Strings.List[560], Strings.List[560]);
            // Buffer points at the dialog while it is shown and is set back to this form
            // afterward.
            Buffer = textDialog;
            textDialog.SetInputLengthRange(3, 30);
            textDialog.ShowDialog(this);
            Buffer = this;

            if (textDialog.DialogResult == DialogResult.OK)
            {
                host.InsertPromoCoupon(loyaltyCustomerIdentifier, textDialog.DialogText);
            }
        }
        public void buttonCashAccountDirect_Clicked(object sender, EventArgs e)
        {
            // Installs the manual parameter handler for the customer ID tag. The cash account
            // button at the end passes null with the same label.
            SetBottomRightTags(new ReceiptFiscalParameterPibManual(this), "ID Kupca=");
        }

        public void buttonPauseBreak_Clicked(object sender, EventArgs e)
        {
            OnButtonLogoff(OnButtonLogoffType.ButtonBreak);
        }

        /// <summary>
        /// Opens the cash drawer after an authorization that depends on
        /// EnableOpenDrawerAuthorization. With 1, Rights is always required. Otherwise the current
        /// user's right 14 is checked, and with 2 a failed check falls back to Rights.
        /// </summary>
        public void buttonDrawer_Clicked(object sender, EventArgs e)
        {
            int userId = 0;
            if (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableOpenDrawerAuthorization) == 1)
            {
                userId = this.Rights(14, Strings.List[46]);
            }
            else
            {
                userId = this.RightsUser(14, Strings.List[46]);

                if (userId == 0 && host.User.Point.StaticItems.GetInteger(StaticItemType.EnableOpenDrawerAuthorization) == 2)
                {
                    userId = this.Rights(14, Strings.List[46]);
                }
            }

            if (userId > 0)
            {
                Errors ptr = fiscal.Drawer();
                // The opening is logged with the session and authorizing user even when the drawer
                // call reported an error. That error is shown after the log entry.
                host.InsertOpenDrawerLog(host.User.Session.Id, userId, host.ConnectionString);
                if (ptr != null)
                {
                    Message.Show(this, Strings.List[0], Strings.List[32], ptr.Message);
                }
            }
        }

        public void buttonNcrClient_Clicked(object sender, EventArgs e)
        {
            // Only a validation failure produces output. A successful validation shows nothing.
            Errors eTestClient = externalAppSetup.Validation();
            if (eTestClient != null)
            {
                MessageAlert.Show(this, eTestClient.Message);
            }
        }

        public void buttonDuplicate_Clicked(object sender, EventArgs e)
        {
            fiscalsWrapper.OnDuplicate(this, posConfiguration.Server.AgentIp, host);
        }

        /// <summary>
        /// Clears the break flag, logs out of and disconnects the payment terminal, and shuts
        /// Windows down when not in touch mode and shutdown is configured. Force skips
        /// confirmation. The form closes in every case, even when shutdown is declined.
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (Albeno.Pos.Hosts.Host.UserOnBreak)
                Albeno.Pos.Hosts.Host.UserOnBreak = false;
            if (posTerminal != null)
            {
                posTerminal.Logout();
                posTerminal.Disconnect();
            }
            if (!Base.Touch && posConfiguration.Shutdown != ShutdownType.None)
            {
                if (posConfiguration.Shutdown == ShutdownType.Force || Permit.Show(this, Strings.List[234], string.Empty))
                {
                    Albeno.Pos.Agents.Windows.Shutdown();
                }
            }
            Close();
        }

        public void buttonHold_Clicked(object sender, EventArgs e)
        {
            // An empty receipt is held without a rights check. A non-empty one needs right 6. The
            // hold limit comes from the static items.
            if (receiptsMaster.Receipt.Items.Count == 0 || RightsUser(6, Strings.List[51]) > 0)
            {
                receiptsMaster.Hold(host.User.Point.StaticItems.GetInteger(StaticItemType.NumberOfHoldReceiptsAllowed));
            }

            // After holding, if the now-current receipt has no loyalty customer, all loyalty state
            // is cleared and the button pointer reset.
            if (receiptsMaster.LoyaltyCustomerIdentifier == null)
            {
                receiptModifiersManager.Deactivate();
                buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
                cardsServerResult = null;
                loyaltyCardValidator.DeactivateLoyaltyCardResponse();
            }
            // The preview is rebuilt whether or not the hold happened.
            ReceiptDraftBuilder(Albeno.Pos.Discounts.BillClosingType.NormalPreview);
        }

        /// <summary>
        /// Logs the user out, or sends them on break. This is allowed only with an empty receipt
        /// and no held receipts, or on an FpFX1300mk device. Only the Empty type asks for
        /// confirmation, while break and logoff proceed directly.
        /// </summary>
        private void OnButtonLogoff(OnButtonLogoffType onBreak)
        {
            this.Refresh();
            if ((receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0) || fiscal is Albeno.Pos.Devices.FpFX1300mk)
            {
                IdleManagerContext.Current.Stop();
                if (onBreak != OnButtonLogoffType.Empty || Permit.Show(this, Strings.List[73], host.User.Name))		//[73]="Izbor odjave"
                {
                    digitsStart.OnDelete();
                    Ptr = 0;
                    fiscal.Display(Strings.List[117]);
                    secondaryDisplay.Display(Strings.List[117], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    groupsMaster.List = null;
                    receiptsMaster.Clear();
                    IdleManagerContext.Current.Stop();
                    pageStart.BringToFront();
                    // Groups are cleared before User is set to null, because they are reached
                    // through User.
                    host.User.Groups.Clear();
                    host.User = null;
                    try
                    {
                        // The first deactivation ignores exceptions. The one after OnLogoff runs
                        // unguarded.
                        loyaltyCardValidator.DeactivateLoyaltyCardResponse();
                    }
                    catch
                    {
                    }
                    receiptsMaster.OnLogoff();
                    receiptModifiersManager.Deactivate();
                    receiptsMaster.LoyaltyCustomerIdentifier = null;
                    cardsServerResult = null;
                    loyaltyCardValidator.DeactivateLoyaltyCardResponse();
                    buttonLoyalty.Ptr = 421;
                    // Break mode sets the static break flag and shows the alert frame on the start
                    // page. The end button clears the flag again.
                    if (onBreak == OnButtonLogoffType.ButtonBreak)
                    {
                        Albeno.Pos.Hosts.Host.UserOnBreak = true;
                        buttonLayoutHelper.SetLabelAlertFrame(pageStart, this.ClientSize, this.textInputStart, true);
                    }

                    EftLogoff();
                    return;
                }
            }
            else
            {
                Message.Show(this, Strings.List[2], Strings.List[72], Strings.List[71]);	//[72]="Odjava nije dozvoljena", [71]="Potrebno je izvršiti poništavanje ili naplatu na bateriji izdataka!"
            }
        }

        public void buttonLogoff_Clicked(object sender, EventArgs e)
        {
            OnButtonLogoff(OnButtonLogoffType.ButtonLogoff);
        }

        /// <summary>
        /// Toggles the Kpos2 card context on the receipt when a Kpos2 host exists. KposCard result
        /// 0 creates a new context. Results 0 and 1 both set the button pointer to 239, and any
        /// other result changes nothing.
        /// </summary>
        public void buttonKposCard_Clicked(object sender, EventArgs e)
        {
            if (host.Kpos2 != null)
            {
                if (receiptsMaster.Receipt.Kpos2 == null)
                {
                    switch (this.KposCard())
                    {
                        case 0:
                            receiptsMaster.Receipt.Kpos2 = new Context();
                            this.Refresh();
                            buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                            break;
                        case 1:
                            this.Refresh();
                            buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                            break;
                    }
                }
                else
                {
                    // The context can be removed only from an empty receipt, after confirmation
                    // that names the card or the fallback text. Removal sets the button pointer to
                    // 238 and re-enables import.
                    if (receiptsMaster.Receipt.Items.Count == 0)
                    {
                        if (Permit.Show(this, Strings.List[240], (receiptsMaster.Receipt.Kpos2.Card == null ? Strings.List[241] : receiptsMaster.Receipt.Kpos2.Card.Name)))
                        {
                            receiptsMaster.Receipt.Kpos2 = null;
                            receiptsMaster.Refresh();
                            buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 238;
                            buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports a Kpos2 stick into a receipt with no records, creating the card context first if
        /// needed. A negative KposCard result aborts before the selection dialog.
        /// </summary>
        public void buttonKposImport_Clicked(object sender, EventArgs e)
        {
            if (host.Kpos2 != null && receiptsMaster.Receipt.Records.Count == 0)
            {
                if (receiptsMaster.Receipt.Kpos2 == null)
                {
                    if (this.KposCard() < 0) return;
                    if (receiptsMaster.Receipt.Kpos2 == null)
                    {
                        receiptsMaster.Receipt.Kpos2 = new Context();
                        this.Refresh();
                        buttonsController.GetButton(AdditionalButtonType.KposCard).Ptr = 239;
                    }
                    this.Refresh();
                }

                Kpos2Select select = new Kpos2Select(host.Kpos2.Selects);
                buffer = select;
                if (DialogResult.OK == select.ShowDialog(this))
                {
                    try
                    {
                        Select i = select.Current;
                        long s = select.Buffer;
                        // The selection name is null when nothing is selected, and the numeric
                        // buffer from the dialog is passed with it.
                        Stick n = host.Kpos2.Import(host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Ptr, receiptsMaster.Receipt.Kpos2.Card, i == null ? null : i.Name, s, host.PosNumber);
                        host.Stick(n);
                        // The capacity and partner checks run after host.Stick(n) but before the
                        // Catch call. Either one throws, and the exception message is shown by the
                        // catch below.
                        if (receiptsMaster.AddsFree < n.Imports.Capacity)
                        {
                            throw new Exception(Strings.List[254]);
                        }
                        if (n.Partner && host.User.Point.Sector.Partner == null)
                        {
                            throw new Exception(Strings.List[369]);
                        }
                        host.Kpos2.Catch(host.User.Point.Sector.Unit.Ptr, host.User.Ptr, host.User.Point.Sector.Unit.Lang, n.Target.Ptr, n.Stamp, host.PosNumber);
                        receiptsMaster.AddKpos2Stick(n);
                        // If the receipt did not keep the stick, the Catch call is paired with a
                        // Release. Otherwise import is disabled so a receipt takes only one stick.
                        if (receiptsMaster.Receipt.Kpos2.Stick == null)
                        {
                            host.Kpos2.Release(host.User.Point.Sector.Unit.Ptr, host.User.Ptr, host.User.Point.Sector.Unit.Lang, n.Target.Ptr, host.PosNumber);
                        }
                        else
                        {
                            buttonsController.GetButton(AdditionalButtonType.KposImport).Enabled = false;
                        }
                    }
                    catch (Exception exception)
                    {
                        Message.Show(this, Strings.List[0], Strings.List[328], exception.Message);
                    }
                }
                // The lowercase buffer field is set back to this form whether the dialog was
                // confirmed or not.
                buffer = this;
            }
        }

        public void buttonCashAccount_Clicked(object sender, EventArgs e)
        {
            SetBottomRightTags(null, "ID Kupca=");
        }
    }
}
