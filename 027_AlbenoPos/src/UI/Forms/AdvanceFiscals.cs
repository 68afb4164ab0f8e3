/*
 * Shows a modal list of one partner's advance payments and, one row at a time, either registers or
 * voids each advance with the fiscal service, as chosen by the ProcessAdvancesType given at
 * construction. Each row of the ResultCollection keeps its data in Tags, and Tags[1] is the
 * processed flag that gates the selector button and feeds the running total. btnSelector_Clicked
 * does the work: it confirms with the user and builds an InvoiceFiscalizationRequestAll. It then
 * loads the advance's items from host.Server, registers those items and one payment on
 * invoiceRegister, calls ESIR_API.Configuration.Fiscalize and reports the outcome back through
 * AdvancesFiscalsFinish. Selected then rebuilds the advances collection, whose Total is painted at
 * the bottom and quoted on exit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.SCO;
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

using ESIR_API;
using ESIR_API.Fiscals;
using ESIR_API.Hosts;
using Host = Albeno.Pos.Hosts.Host;
using IServer = ESIR_API.Hosts.IServer;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceFiscals : Albeno.Pos.UI.Forms.Base
    {
        private Host host;
        /// <summary>
        /// Built in the constructor over server and shared by every selector action; each action
        /// resets it first, so a request never carries items or payments from an earlier row.
        /// </summary>
        private IInvoiceRegister invoiceRegister;
        /// <summary>
        /// Fixed for the form's lifetime; it picks the header text, the confirmation wording, Sale
        /// or Refund in the request, and is passed on to AdvancesFiscalsFinish.
        /// </summary>
        private ProcessAdvancesType type;
        private IServer server;

        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Results resultsSearch;
        private Albeno.Pos.UI.Controls.Button btnSelector;

        private System.ComponentModel.Container components = null;
        private string header = string.Empty;
        /// <summary>
        /// Holds the collection the caller passed in, and rows are changed in place (Tags[1],
        /// Tags[7]) after a successful action, so the caller's collection object sees those changes
        /// too.
        /// </summary>
        private ResultCollection results = new ResultCollection();
        /// <summary>
        /// Only the processed rows, rebuilt by Selected after each selector action; its Total is
        /// what OnPaint draws and what the exit prompt quotes.
        /// </summary>
        private AdvanceCollection advances = new AdvanceCollection();

        public AdvanceFiscals(ResultCollection result, Host host, ProcessAdvancesType type, IServer server)
        {
            InitializeComponent();

            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.SelectedItemsPreviewShort;
            resultsSearch.CurrentChanged += new EventHandler(resultsSearch_CurrentChanged);

            // results must be assigned before FillData, which binds it to resultsSearch.
            results = result;
            this.host = host;
            this.type = type;

            FillData();

            this.server = server;
            invoiceRegister = new InvoiceRegister(this.server, new InvoiceRegisterControlNull());

            // The selector starts with the type's numeric value; DoInvalidate later switches it
            // between 910 for processed rows and this value.
            btnSelector.Ptr = (int)this.type;
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.btnSelector = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(647, 7);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 631;
            this.buttonEnd.Size = new System.Drawing.Size(149, 29);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(4, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(792, 504);
            this.resultsSearch.TabIndex = 62;
            // 
            // btnSelector
            // 
            this.btnSelector.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.btnSelector.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSelector.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSelector.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelector.Location = new System.Drawing.Point(4, 7);
            this.btnSelector.Name = "btnSelector";
            this.btnSelector.PressedColor = System.Drawing.Color.White;
            this.btnSelector.Ptr = 915;
            this.btnSelector.Size = new System.Drawing.Size(201, 29);
            this.btnSelector.TabIndex = 63;
            this.btnSelector.TabStop = false;
            this.btnSelector.Clicked += new System.EventHandler(this.btnSelector_Clicked);
            // 
            // AdvanceFiscals
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnSelector);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonEnd);
            this.Name = "AdvanceFiscals";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Draws a red band 37 pixels high with the centered header across the top, and a dark band
        /// 48 pixels high at the bottom with the right-aligned total of processed advances;
        /// invalidation from FillData and DoInvalidate brings both up to date.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, this.Width - 1, 37);
            e.Graphics.DrawString(header, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White,
                new RectangleF(1F, 10F, this.Width - 2F, 20F), Albeno.Pos.UI.Graphics.Formats.Center);

            // Line totals.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.GrayDarker, 1F, this.Height - 50F, this.Width - 2, 48F);
            e.Graphics.DrawString(string.Format("Total: {0}", advances.Total.ToString("0.00", Digits.Local)),
                Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Orange,
                new RectangleF(1F, this.Height - 42F, this.Width - 80F, 40F), Albeno.Pos.UI.Graphics.Formats.RightEllipsisWrap);
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            string message = string.Empty;
            // The total is only quoted once at least one advance has been processed; otherwise the
            // prompt's second line is empty.
            if (advances != null && advances.Count > 0)
                message = string.Format("Ukupan iznos {2} avansa{0}{1}", Environment.NewLine, advances.Total.ToString("0.00", Digits.Local), type == ProcessAdvancesType.Fiscalize ? "fiskalizovanih" : "storniranih");

            // The form closes only on a yes; a no leaves it open with all row state as it was.
            if (!Albeno.Pos.UI.Forms.Permit.Show(this, "Da li želite da izađete iz forme?", message))
                return;

            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) { components.Dispose(); }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Escape goes through the same confirmation as the End button and always reports the key
        /// as handled.
        /// </summary>
        protected override bool OnEscape()
        {
            buttonEnd_Clicked(null, null);
            return true;
        }

        /// <summary>
        /// Alt+F7 runs the selector action and Alt+F8 the exit confirmation; true is returned for
        /// every key, including ones that do nothing here.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7: btnSelector_Clicked(this, null); break;
                case Keys.F8: OnEscape(); break;
            }

            return true;
        }

        protected override bool OnArrow(Keys keys)
        {
            // The list owns row navigation; false is returned for every arrow key.
            resultsSearch.OnArrow(keys);
            return false;
        }

        /// <summary>
        /// It is performed when changing the selection.
        /// </summary>
        private void resultsSearch_CurrentChanged(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            DoInvalidate();
        }

        private void DoInvalidate()
        {
            // Rows whose Ptr is 0 or less are ignored and leave the button as it was. Example: a
            // row with Tags[1] true sets the selector to 910; an unprocessed row under Void sets
            // it to (int)ProcessAdvancesType.Void.
            if (results[resultsSearch.Current].Ptr > 0)
            {
                bool fiscalized = (bool)results[resultsSearch.Current].Tags[1];

                btnSelector.Ptr = fiscalized ? 910 : (int)type;
                resultsSearch.Invalidate();
                this.Invalidate();
            }
        }

        private void FillData()
        {
            // Exceptions from building the header or binding the list are shown in a message box
            // rather than escaping the constructor.
            try
            {
                header = "Lista avansnih računa za " + (type == ProcessAdvancesType.Fiscalize ? "fiskalizaciju" : "storniranje");
                resultsSearch.List = results;
                this.Invalidate();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        private void btnSelector_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            // Rows with Ptr of 0 or less skip straight to Selected and DoInvalidate without
            // contacting any service.
            if (results[resultsSearch.Current].Ptr > 0)
            {
                // An already processed row is refused with a warning and returns before any
                // recalculation.
                if ((bool)results[resultsSearch.Current].Tags[1])
                {
                    MessageAlert.Show(this, string.Format("Avans je već {0} prema poreskoj upravi.", type == ProcessAdvancesType.Fiscalize ? "fiskalizovan" : "storniran"));
                    return;
                }
                else
                {
                    string message = string.Format("Izabrani avans biće {0} prema poreskoj upravi.\nDa li ste sigurni?", type == ProcessAdvancesType.Fiscalize ? "fiskalizovan" : "storniran");

                    // The confirmation quotes the row amount from Tags[2]; declining returns
                    // before the register is reset or anything is sent.
                    if (!Albeno.Pos.UI.Forms.Permit.Show(this, message, string.Format("Total: {0}", SCO.Converter.Convert2Decimal(results[resultsSearch.Current].Tags[2]).ToString("0.00", Digits.Local))))
                        return;

                    // One id per action: it goes into the fiscal request and, on success, is
                    // stored in Tags[7], from which Selected copies it.
                    Guid transId = Guid.NewGuid();

                    invoiceRegister.ResetInvoice();

                    // Izdvajanje JMB Partnera iz naziva.
                    string jmbPartner = results[resultsSearch.Current].Name.Replace(" ", "");
                    // Spaces are removed, the text is cut after the first ')' inclusive, then
                    // limited to 30 characters. Example: "Firma DOO (12345) Grad" becomes
                    // "FirmaDOO(12345)Grad" and then "FirmaDOO(12345)".
                    int i = jmbPartner.ToLower().IndexOf(')');
                    if (i != -1)
                    {
                        jmbPartner = jmbPartner.Substring(0, i + 1);
                    }
                    if (jmbPartner.Length > 30)
                    {
                        jmbPartner = jmbPartner.Substring(0, 30);
                    }

                    // Datum uplate
                    DateTime? dateDeposit = null;

                    ESIR_API.InvoiceFiscalizationRequestAll invoiceRequest;
                    // Registering sends a Sale with a deposit date; voiding sends a Refund with no
                    // deposit date but with the reference text from Tags[4] and the date from
                    // Tags[5].
                    if (type == ProcessAdvancesType.Fiscalize)
                    {
                        // Defaultni datum je juce
                        dateDeposit = DateTime.Now.AddDays(-1);

                        // Yesterday is offered as the deposit date; any answer other than Ok opens
                        // a Dater, and its Buffer replaces that date.
                        Permit permit = new Permit(string.Format("Datum uplate avansa na jučerašnji dan?{0}{1}", Environment.NewLine, dateDeposit.Value.ToString("dd.MM.yyyy")), "Nastaviti?", true);
                        permit.CustomButtonText(941, 3);
                        permit.StartPosition = FormStartPosition.CenterScreen;
                        permit.ShowDialog(this);

                        if (permit.Result != ThreeStateResultType.Ok)
                        {
                            using (Dater dater = new Dater(new FormatDateAddTime(),
                                        "Odustali ste od unosa, proslediće se današnji datum",
                                        "DATUM UPLATE AVANSA"))
                            {
                                dater.ShowDialog(this);
                                // This date is also passed to AdvancesFiscalsFinish after
                                // fiscalization.
                                dateDeposit = dater.Buffer;
                            }
                        }

                        invoiceRequest = new InvoiceFiscalizationRequestAll(
                            null,
                            results[resultsSearch.Current].Tags[8].ToString(),
                            dateDeposit,
                            jmbPartner,
                            Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance,
                            Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.TransactionTypeEnum.Sale,
                            null,
                            null,
                            transId,
                            host.User.Name,
                            null,
                            null,
                            null
                            );
                        // Tags[10] holds comma-separated text, and each piece becomes one line of
                        // NonFiscalText; empty text leaves NonFiscalText unset.
                        if (!string.IsNullOrEmpty(results[resultsSearch.Current].Tags[10].ToString()))
                        {
                            string[] customerInfo = results[resultsSearch.Current].Tags[10].ToString().Split(',');

                            invoiceRequest.NonFiscalText = customerInfo;
                        }
                    }
                    else
                    {
                        invoiceRequest = new InvoiceFiscalizationRequestAll(
                            null,
                            results[resultsSearch.Current].Tags[8].ToString(),
                            null,
                            jmbPartner,
                            Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance,
                            Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.TransactionTypeEnum.Refund,
                            results[resultsSearch.Current].Tags[4].ToString(),
                            (DateTime)results[resultsSearch.Current].Tags[5],
                            transId,
                            host.User.Name,
                            null,
                            null,
                            null
                            );
                    }

                    // From here each failure closes the wait window before showing its message and
                    // returning, so the row's flags stay unchanged on those paths.
                    Wait wait = Wait.Show("FISKALIZACIJA U TOKU...");
                    AdvanceItemCollection collection = new AdvanceItemCollection();
                    // Loads the advance's items by the row id in Tags[6] and the date converted
                    // from Tags[9].
                    Errors error = host.Server.AdvanceFiscalsItems(collection, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, (long)results[resultsSearch.Current].Tags[6], SCO.Converter.Convert2Datum(results[resultsSearch.Current].Tags[9]));
                    if (error != null)
                    {
                        wait.Close();
                        MessageAlert.Show(this, error.Message);
                        return;
                    }

                    string invoiceItemsError = string.Empty;
                    // Every item is tried; messages from all failing items are joined one per
                    // line, and the action stops after the loop if any failed.
                    foreach (AdvanceItem item in collection)
                    {
                        var e5 = invoiceRegister.RegisterReceiptItem(
                            new TradeItemNameMeasureUnitParse(item.Naziv, item.Jme),
                            item.Kolicina, item.Cena, 0,
                            item.PdvLabel,
                            new GtinParseNull());
                        if (e5 != null)
                            invoiceItemsError += e5.Message + Environment.NewLine;
                    }

                    if (!string.IsNullOrEmpty(invoiceItemsError))
                    {
                        wait.Close();
                        MessageAlert.Show(this, invoiceItemsError);
                        return;
                    }

                    // The payment type is looked up from the sector's PartnerAdvance id.
                    var paymentMethod = ESIR_API.Configuration.GetPuPaymentMethod(host.User.Point.Sector.PartnerAdvance.Id);
                    if (paymentMethod.Error != null)
                    {
                        wait.Close();
                        MessageAlert.Show(this, paymentMethod.Error.Message);
                        return;
                    }

                    // One payment for the whole row amount from Tags[2].
                    var e6 = invoiceRegister.RegisterPayment(paymentMethod.PaymentType, (decimal)results[resultsSearch.Current].Tags[2]);
                    if (e6 != null)
                    {
                        wait.Close();
                        MessageAlert.Show(this, e6.Message);
                        return;
                    }

                    var fiscalizationResponse = ESIR_API.Configuration.Fiscalize(invoiceRequest, invoiceRegister);

                    ESIR_API.Errors fiscalError = fiscalizationResponse.Error;
                    // The wait window is closed before the error is examined, so any message
                    // appears over this form.
                    wait.Close();

                    if (fiscalError != null)
                    {
                        // BadRequest, NoServiceResponse and DBInsert do not stop the action:
                        // DBInsert shows a notice and the other two go on silently to the finish
                        // step. Any other error type is logged and aborts with no server update.
                        if (fiscalError.ErrorType != ErrorType.BadRequest &&
                            fiscalError.ErrorType != ErrorType.NoServiceResponse &&
                            fiscalError.ErrorType != ErrorType.DBInsert
                            )
                        {
                            if (Logger.Log.IsErrorEnabled)
                            {
                                Logger.Log.ErrorFormat("/ESIR_API.Errors/ Service error response message >> {0}", fiscalError.Message);
                            }
                            MessageAlert.Show(this, "Avans nije storniran prema poreskoj upravi. Opcija nije moguća." + Environment.NewLine + fiscalError.Message);
                            return;
                        }
                        else if (fiscalError.ErrorType == ErrorType.DBInsert)
                        {
                            // Napred samo obavesti korisnika, da se obavesti admin ako moze. Export u TXT ne uspostaviti!
                            MessageAlert.Show(this, "Greška prilikom upisa podataka u bazu, obavestite administratora, nastavite sa radom");
                        }
                    }

                    // error still holds null from AdvanceFiscalsItems at this point, so the check
                    // below only sees a failure from AdvancesFiscalsFinish, and none at all when
                    // this block is skipped.
                    if (host.Server != null && (long)results[resultsSearch.Current].Tags[6] > 0)
                    {
                        Logger.Log.Warn("host.Server.AdvancesFiscalsFinish id: " + results[resultsSearch.Current].Tags[6].ToString());

                        // Sends the response's reference number, verification URL, journal and
                        // payload with the row id and amount, the type and the deposit date (null
                        // when voiding).
                        IAdvancesFiscalsFinish advancesFiscalsFinish = new AdvancesFiscalsFinishRS(
                            (int)host.User.Point.Sector.Unit.Ptr,
                            host.User.Point.Sector.Unit.Lang,
                            host.User.Ptr,
                            host.PosNumber,
                            (long)results[resultsSearch.Current].Tags[6],
                            "AVANS",
                            ESIR_API.Configuration.AttributesDictionary["Verzija"],
                            fiscalizationResponse.InvoiceResponse.ReferenceInvoiceNumber,
                            fiscalizationResponse.InvoiceResponse.VerificationUrl,
                            7372,
                            SCO.Converter.Convert2Decimal(results[resultsSearch.Current].Tags[2]),
                            fiscalizationResponse.InvoiceResponse.Journal,
                            fiscalizationResponse.InvoiceResponse.PayLoadJSon,
                            string.Empty,
                            string.Empty,
                            type,
                            dateDeposit);

                        error = host.Server.AdvancesFiscalsFinish(advancesFiscalsFinish);
                    }
                    if (error != null)
                    {
                        Logger.Log.Warn("host.Server.AdvancesFiscalsFinish ERROR: " + error.Message);
                        MessageAlert.Show(this, error.Message);
                        return;
                    }

                    // Reached only for rows whose Tags[1] was false, so the toggle marks the row
                    // as processed.
                    results[resultsSearch.Current].Tags[1] = !(bool)results[resultsSearch.Current].Tags[1];
                    results[resultsSearch.Current].Tags[7] = transId;
                }
            }

            Selected();
            DoInvalidate();
        }

        private void Selected()
        {
            // Rebuilds from scratch from every row with Tags[1] true, copying its id, both
            // amounts, reference, date, name, Ptr and transaction id, then Calculate refreshes
            // Total. Because it runs after each selector action, the bottom total and the exit
            // prompt follow the current flags.
            advances.Clear();
            for (int i = 0; i < results.Count; i++)
                if ((bool)results[i].Tags[1])
                {
                    advances.Add(new Advance((long)results[i].Tags[6],
                        SCO.Converter.Convert2Decimal(results[i].Tags[2]),
                        SCO.Converter.Convert2Decimal(results[i].Tags[3]),
                        results[i].Tags[4].ToString(),
                        (DateTime)results[i].Tags[5],
                        results[i].Name,
                        true,
                        results[i].Ptr,
                        results[i].Tags[7].ToString()));
                }
            advances.Calculate();
        }
    }
}
