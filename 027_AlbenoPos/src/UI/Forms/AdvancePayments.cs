using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

using ESIR_API;
using ESIR_API.Fiscals;
using Host = Albeno.Pos.Hosts.Host;
using IServer = ESIR_API.Hosts.IServer;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Modal list of the partner's advances (IServer.Advances) for the receipt being closed
    /// (AdvanceFiscalManagerRs): the cashier marks the advances the receipt closes (Tags[1]); on
    /// confirm each marked advance is voided at the tax authority (an advance refund that points to
    /// the advance invoice, Tags[4] and Tags[5]) and recorded on the server, and the receipt then
    /// points to the last advance refund. Escape or the end button aborts the receipt.
    /// </summary>
    internal class AdvancePayments : Albeno.Pos.UI.Forms.Base
    {
        private Host host;
        private IInvoiceRegister invoiceRegister;
        private IServer server;

        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Results resultsSearch;
        private Albeno.Pos.UI.Controls.Button btnSelector;

        private System.ComponentModel.Container components = null;
        private string header = "Lista avansa partnera za zatvaranje računom";
        private ResultCollection results = new ResultCollection();
        private AdvanceCollection advances = new AdvanceCollection();
        private bool abort = false;
        private string lastReferenceDocumentVoided = string.Empty;
        private DateTime lastReferenceDocumentDateVoided = DateTime.MinValue;

        public AdvancePayments(ResultCollection result, IDraftTaxCalculator taxCalculator, Host host, IServer server)
        {
            InitializeComponent();

            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.SelectedItemsPreviewShort;
            resultsSearch.CurrentChanged += new EventHandler(resultsSearch_CurrentChanged);

            results = result;
            this.host = host;
            this.server = server;
            invoiceRegister = new InvoiceRegister(this.server, new InvoiceRegisterControlNull());

            resultsSearch.List = results;
        }

        /// <summary>
        /// The advances the receipt closes (those voided on confirm); empty when none was chosen.
        /// </summary>
        public AdvanceCollection Advances
        {
            get { return advances; }
        }

        /// <summary>
        /// Set when the cashier gave up the receipt.
        /// </summary>
        public bool Abort
        {
            get { return abort; }
        }

        /// <summary>
        /// Fiscal number of the last advance refund, the receipt's reference document.
        /// </summary>
        public string LastReferenceDocumentVoided
        {
            get { return lastReferenceDocumentVoided; }
        }

        public DateTime LastReferenceDocumentDateVoided
        {
            get { return lastReferenceDocumentDateVoided; }
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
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
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(149, 29);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(492, 7);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.White;
            this.buttonOk.Ptr = 3;
            this.buttonOk.Size = new System.Drawing.Size(149, 29);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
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
            this.btnSelector.Ptr = 39;
            this.btnSelector.Size = new System.Drawing.Size(201, 29);
            this.btnSelector.TabIndex = 63;
            this.btnSelector.TabStop = false;
            this.btnSelector.Clicked += new System.EventHandler(this.btnSelector_Clicked);
            // 
            // AdvancePayments
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnSelector);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonEnd);
            this.Name = "AdvancePayments";
            this.ResumeLayout(false);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, this.Width - 1, 37);
            e.Graphics.DrawString(header, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White,
                new RectangleF(1F, 10F, this.Width - 2F, 20F), Albeno.Pos.UI.Graphics.Formats.Center);

            // Total of the marked advances.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.GrayDarker, 1F, this.Height - 50F, this.Width - 2, 48F);
            e.Graphics.DrawString(string.Format("Total: {0}", SelectedTotal().ToString("0.00", Digits.Local)),
                Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Orange,
                new RectangleF(1F, this.Height - 42F, this.Width - 80F, 40F), Albeno.Pos.UI.Graphics.Formats.RightEllipsisWrap);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) { components.Dispose(); }

            base.Dispose(disposing);
        }

        protected override bool OnEscape()
        {
            buttonEnd_Clicked(null, null);
            return true;
        }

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
            resultsSearch.OnArrow(keys);
            return false;
        }

        private void resultsSearch_CurrentChanged(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            resultsSearch.Invalidate();
            this.Invalidate();
        }

        /// <summary>
        /// Gives up the receipt. Advances already voided stay voided (they are on the server).
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            if (!Albeno.Pos.UI.Forms.Permit.Show(this, "Da li želite da odustanete od kreiranja računa?", string.Empty))
                return;

            abort = true;
            this.Close();
        }

        /// <summary>
        /// Marks or unmarks the current advance; an advance already voided stays marked.
        /// </summary>
        private void btnSelector_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            if (results[resultsSearch.Current].Ptr > 0)
            {
                if (Voided(results[resultsSearch.Current]))
                {
                    MessageAlert.Show(this, "Avans je već storniran prema poreskoj upravi.");
                    return;
                }
                results[resultsSearch.Current].Tags[1] = !(bool)results[resultsSearch.Current].Tags[1];
            }

            resultsSearch.Invalidate();
            this.Invalidate();
        }

        /// <summary>
        /// Voids every marked advance not voided yet and closes with them; a failure leaves the list
        /// open (the advances voided so far stay so and are not sent again).
        /// </summary>
        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }

            if (SelectedTotal() > 0)
            {
                string message = "Izabrani avansi biće stornirani prema poreskoj upravi i zatvoreni ovim računom.\nDa li ste sigurni?";
                if (!Albeno.Pos.UI.Forms.Permit.Show(this, message, string.Format("Total: {0}", SelectedTotal().ToString("0.00", Digits.Local))))
                    return;

                for (int i = 0; i < results.Count; i++)
                {
                    if ((bool)results[i].Tags[1] && !Voided(results[i]))
                    {
                        if (!VoidAdvance(results[i]))
                            return;
                    }
                }
            }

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
                        results[i].Tags[6].ToString()));
                }
            advances.Calculate();

            this.Close();
        }

        /// <summary>
        /// An advance voided here carries the refund's request id in Tags[7].
        /// </summary>
        private bool Voided(Result result)
        {
            return result.Tags[7] != null && result.Tags[7].ToString().Length > 0;
        }

        private decimal SelectedTotal()
        {
            decimal total = 0;
            for (int i = 0; i < results.Count; i++)
                if ((bool)results[i].Tags[1])
                    total += SCO.Converter.Convert2Decimal(results[i].Tags[2]);
            return total;
        }

        /// <summary>
        /// Sends the advance refund (the advance's items and its amount on the advance partner's
        /// payment method) and records it on the server; keeps its fiscal number and time as the
        /// receipt's reference document.
        /// </summary>
        private bool VoidAdvance(Result advance)
        {
            Guid transId = Guid.NewGuid();

            invoiceRegister.ResetInvoice();

            // The partner's JMB is cut from the name the same way as on AdvanceFiscals.
            string jmbPartner = advance.Name.Replace(" ", "");
            int j = jmbPartner.ToLower().IndexOf(')');
            if (j != -1)
            {
                jmbPartner = jmbPartner.Substring(0, j + 1);
            }
            if (jmbPartner.Length > 30)
            {
                jmbPartner = jmbPartner.Substring(0, 30);
            }

            ESIR_API.InvoiceFiscalizationRequestAll invoiceRequest = new InvoiceFiscalizationRequestAll(
                null,
                advance.Tags[8].ToString(),
                null,
                jmbPartner,
                Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Advance,
                Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.TransactionTypeEnum.Refund,
                advance.Tags[4].ToString(),
                (DateTime)advance.Tags[5],
                transId,
                host.User.Name,
                null,
                null,
                null
                );

            Wait wait = Wait.Show("FISKALIZACIJA U TOKU...");
            AdvanceItemCollection collection = new AdvanceItemCollection();
            Errors error = host.Server.AdvanceFiscalsItems(collection, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, (long)advance.Tags[6], SCO.Converter.Convert2Datum(advance.Tags[5]));
            if (error != null)
            {
                wait.Close();
                MessageAlert.Show(this, error.Message);
                return false;
            }

            string invoiceItemsError = string.Empty;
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
                return false;
            }

            var paymentMethod = ESIR_API.Configuration.GetPuPaymentMethod(host.User.Point.Sector.PartnerAdvance.Id);
            if (paymentMethod.Error != null)
            {
                wait.Close();
                MessageAlert.Show(this, paymentMethod.Error.Message);
                return false;
            }

            var e6 = invoiceRegister.RegisterPayment(paymentMethod.PaymentType, SCO.Converter.Convert2Decimal(advance.Tags[2]));
            if (e6 != null)
            {
                wait.Close();
                MessageAlert.Show(this, e6.Message);
                return false;
            }

            var fiscalizationResponse = ESIR_API.Configuration.Fiscalize(invoiceRequest, invoiceRegister);
            ESIR_API.Errors fiscalError = fiscalizationResponse.Error;
            wait.Close();

            if (fiscalError != null)
            {
                // A refund the tax authority signed but the database did not take still stands;
                // any other error means the advance is not voided.
                if (fiscalError.ErrorType != ESIR_API.ErrorType.DBInsert)
                {
                    if (Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.ErrorFormat("/ESIR_API.Errors/ Service error response message >> {0}", fiscalError.Message);
                    }
                    MessageAlert.Show(this, "Avans nije storniran prema poreskoj upravi." + Environment.NewLine + fiscalError.Message);
                    return false;
                }
                MessageAlert.Show(this, "Greška prilikom upisa podataka u bazu, obavestite administratora, nastavite sa radom");
            }

            lastReferenceDocumentVoided = fiscalizationResponse.InvoiceResponse.ReferenceInvoiceNumber;
            lastReferenceDocumentDateVoided = fiscalizationResponse.InvoiceResponse.ReferenceDateTime;
            advance.Tags[7] = transId;

            if (host.Server != null && (long)advance.Tags[6] > 0)
            {
                IAdvancesFiscalsFinish advancesFiscalsFinish = new AdvancesFiscalsFinishRS(
                    (int)host.User.Point.Sector.Unit.Ptr,
                    host.User.Point.Sector.Unit.Lang,
                    host.User.Ptr,
                    host.PosNumber,
                    (long)advance.Tags[6],
                    "AVANS",
                    ESIR_API.Configuration.AttributesDictionary["Verzija"],
                    fiscalizationResponse.InvoiceResponse.ReferenceInvoiceNumber,
                    fiscalizationResponse.InvoiceResponse.VerificationUrl,
                    7372,
                    SCO.Converter.Convert2Decimal(advance.Tags[2]),
                    fiscalizationResponse.InvoiceResponse.Journal,
                    fiscalizationResponse.InvoiceResponse.PayLoadJSon,
                    string.Empty,
                    string.Empty,
                    ProcessAdvancesType.VoidedAdvance,
                    null);

                error = host.Server.AdvancesFiscalsFinish(advancesFiscalsFinish);
                if (error != null)
                {
                    Logger.Log.Warn("host.Server.AdvancesFiscalsFinish ERROR: " + error.Message);
                    MessageAlert.Show(this, error.Message);
                }
            }

            return true;
        }
    }
}
