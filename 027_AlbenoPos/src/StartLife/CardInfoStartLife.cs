/*
 * Shows a borderless, top-most dialog with the result of a Life Start card lookup: the card
 * number, the maximum insurance payment, the insurance years and the card status. ShowCardForm is
 * the entry point; it hands off to Show, which builds the form, centres it and runs it modally.
 * The constructor copies the response and the card code into fields, then OnDisplay decides
 * whether the confirm button is offered. OnPaint draws everything from those fields. The button
 * handlers write the shared static result that Show returns once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;
using Albeno.Pos.Devices;
using Point = System.Drawing.Point;
using RectangleF = System.Drawing.RectangleF;

namespace Albeno.Pos.StartLife
{
    using Formats = Albeno.Pos.UI.Graphics.Formats;

    internal class CardInfoStartLife : Form
    {
        #region Constants
        /// <summary>
        /// Gap in pixels between the form edge and the coloured blocks; OnPaint also uses it to
        /// size the two middle columns.
        /// </summary>
        private const int border = 4;
        private const int padding = 2;

        private const string LifeStartPregledHeader = "LIFE START - PREGLED";

        private const string LifeStartLabelBrojKartice = "Broj kartice";
        private const string LifeStartLabelNemaPodataka = "NEMA PODATAKA";
        private const string LifeStartLabelMaximalniIznos = "Maksimalni iznos za uplatu osiguranja";
        private const string LifeStartLabelBrojGodinaOsiguranja = "Broj godina osiguranja";
        private const string LifeStartLabelStatusKartice = "Status kartice";
        private const string LifeStartLabelAktivnaKartica = "KARTICA AKTIVNA";
        private const string LifeStartLabelNijeAktivnaKartica = "KARTICA NIJE AKTIVNA";
        #endregion

        #region Instances
        /// <summary>
        /// Static, so every instance shares this value. Show resets it to Cancel before each
        /// dialog and returns the last button press set in that dialog.
        /// </summary>
        private static DialogResult drResult = DialogResult.OK;
        /// <summary>
        /// Lookup response; OnDisplay, KarticaValidna and OnPaint each handle it being null.
        /// </summary>
        private LifeStartResponse results;
        /// <summary>
        /// Card code taken from results.CodeNo; it is drawn large in the top block and quoted in
        /// every validation message.
        /// </summary>
        private string buffer;
        private IFiscal fiscal;
        #endregion

        #region Components
        private IContainer components = null;
        private Button buttonCancel;
        private Button buttonOk;
        private Button buttonPrint;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonCancel.Location = new System.Drawing.Point(16, 394);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 40);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Odjavi";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Clicked);
            // 
            // buttonOk
            // 
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(603, 394);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "POTVRDI";
            this.buttonOk.UseVisualStyleBackColor = false;
            this.buttonOk.Visible = false;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // buttonPrint
            // 
            this.buttonPrint.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.buttonPrint.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonPrint.Location = new System.Drawing.Point(307, 392);
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.Size = new System.Drawing.Size(100, 40);
            this.buttonPrint.TabIndex = 2;
            this.buttonPrint.Text = "Štampa statusa kartice";
            this.buttonPrint.UseVisualStyleBackColor = false;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Clicked);
            // 
            // CardInfoStartLife
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(720, 444);
            this.Controls.Add(this.buttonPrint);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CardInfoStartLife";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "CardInfoStartLife";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion

        #region Ctor
        internal CardInfoStartLife(LifeStartResponse results, IFiscal fiscal)
        {
            // All drawing happens in OnPaint, so double buffering with painting only in WM_PAINT
            // keeps the redraw of the full-form blocks from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();

            this.results = results;
            // The constructor reads CodeNo straight from results, so results must be non-null here
            // even though later code checks for null.
            this.buffer = results.CodeNo;
            // Centres the print button horizontally: for a 720-pixel width and a 100-pixel button,
            // x = 360 - 50 = 310.
            buttonPrint.Location = new Point(Width / 2 - buttonPrint.Width / 2, 394);
            this.fiscal = fiscal;
            OnDisplay();
        }
        #endregion

        private int paperWidth = 32;

        #region Event handling
        /// <summary>
        /// Shows POTVRDI only when the response exists and its status is Ok. Otherwise it keeps the
        /// button hidden and relabels cancel as "Izlaz", so the only ways out are leaving or
        /// printing.
        /// </summary>
        private void OnDisplay()
        {
            if (results != null && results.LifeStartStatus == ApiResponseStatusType.Ok)
            {
                buttonOk.Visible = true;
                return;
            }

            buttonOk.Visible = false;
            buttonCancel.Text = "Izlaz";
        }
        #endregion

        #region Validation
        /// <summary>
        /// Returns null when the card may be confirmed, or an Errors carrying a user message
        /// otherwise. Checks run in order: missing response or Error status, then inactive card,
        /// then AmountMax not above zero. A status other than Error passes the first check. Any
        /// exception is logged and turned into the generic error at the end.
        /// </summary>
        private Errors KarticaValidna()
        {
            try
            {
                // Read once so the repeated checks below do not query the logger again; every
                // outcome, including success, is logged at Warn level.
                bool logEnable = Logger.Log.IsWarnEnabled;
                if (logEnable)
                {
                    Logger.Log.Warn(string.Format("CardInfoStartLife validation. Buffer >> {0}", buffer));
                }
                
                if (results == null || results.LifeStartStatus == ApiResponseStatusType.Error)
                {
                    if (logEnable)
                    {
                        Logger.Log.Warn("CardInfoStartLife validation. Card does not exists.");
                    }
                    return new Errors(string.Format("Broj kartice nije definisan: {0}", buffer));
                }
                if (!results.Active)
                {
                    if (logEnable)
                    {
                        Logger.Log.Warn("CardInfoStartLife validation. Card has to be active.");
                    }
                    return new Errors(string.Format("Status kartice nije aktivan: {0}", buffer));
                }
                if (results.AmountMax <= 0)
                {
                    if (logEnable)
                    {
                        Logger.Log.Warn("CardInfoStartLife validation. AmountMax value is zero.");
                    }
                    return new Errors(string.Format("Dozvoljeni godišnji limit ne nula: {0}", buffer));
                }

                if (logEnable)
                {
                    Logger.Log.Warn("CardInfoStartLife validation. Status validated [OK]");
                }

                return null;
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.Error("CardInfoStartLife validation Exception:", ex);
                }
            }

            return new Errors(string.Format("Generička greška provere kartice: {0}", buffer));
        }
        #endregion

        #region Custom Rendering
        protected override void OnPaint(PaintEventArgs e)
        {
            // Splits the inner width into two equal columns. With Width 720: (720 - (8 + 4)) / 2 =
            // 354, so block 3 spans x 4..358 and block 2 spans x 362..716, ending 4 pixels from
            // the right edge.
            int column2Width = (Width - (2 * border + 2 * padding)) / 2;

            e.Graphics.Clear(Colors.GrayLight);

            // Red header
            e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 20);
            e.Graphics.DrawString(LifeStartPregledHeader, Fonts.Bold8, Brushes.White, new RectangleF(2, 1, Width - 2 * padding, 20), Formats.Center);



            //*********************************//
            // Broj u bar kodu                 //
            // 04A22C8F41 8FF0D1AC             //
            //*********************************//
            // Blok 1                          //
            e.Graphics.FillRectangle(Brushes.White, border, 23, Width - 2 * border, 120);
            e.Graphics.DrawString(LifeStartLabelBrojKartice, Fonts.Bold10, Brushes.GrayDark, new RectangleF(6,     30, Width - padding, 40), Formats.Center);
            e.Graphics.DrawString(buffer,                    Fonts.Bold18, Brushes.Black,    new RectangleF(6,     65, Width - padding, 75), Formats.Center);




            // Without a response, only the header and card number are drawn under a "no data"
            // label, and the footer and frame are skipped.
            if (results == null)
            {
                e.Graphics.DrawString(LifeStartLabelNemaPodataka, Fonts.Bold12, Brushes.GreenLight, new RectangleF(6, 181, Width - padding, 75), Formats.Center);
                return;
            }





            //************************************************************************//
            // Maksimalni iznos za uplatu osiguranja --- "MAXIMUM CHARGE"             //
            // Broj godina osiguranja --- "MAXIMUM NUMBER OF INSURANCE YEARS"         //
            //*************************************//**********************************//
            // Blok 2            ///               //  Blok 3                          //
            e.Graphics.FillRectangle((results.AmountMax == 0) ? Brushes.GreenLight : Brushes.Orange, column2Width + 8, 147, column2Width, 105);
            // A zero AmountMax switches block 2 to a light green fill with white text; the fill,
            // label and value use the same test so they stay consistent.
            e.Graphics.DrawString(LifeStartLabelMaximalniIznos, Fonts.Bold10, (results.AmountMax == 0) ? Brushes.White : Brushes.GrayDark, new RectangleF(       12 + column2Width, 150, column2Width - 2 * padding, 25), Formats.Center);
            e.Graphics.DrawString(results.AmountMax.ToString("N2", Digits.LocalFull), Fonts.Bold24, (results.AmountMax == 0) ? Brushes.White : Brushes.Black, new RectangleF(  12 + column2Width, 181, column2Width - 2 * padding, 54), Formats.Center);



            e.Graphics.FillRectangle(Brushes.Yellow, border, 147, column2Width, 105);
            e.Graphics.DrawString(LifeStartLabelBrojGodinaOsiguranja, Fonts.Bold10, Brushes.GrayDark, new RectangleF(       6, 150, column2Width - 2 * padding, 25), Formats.Center);
            e.Graphics.DrawString(results.YearsInsurance.ToString("N0", Digits.LocalFull), Fonts.Bold24, Brushes.Black, new RectangleF(     6, 181, column2Width - 2 * padding, 54), Formats.Center);





            //***************************************//
            // Status kartice                        //
            //***************************************//
            // Blok 4                                //
            e.Graphics.FillRectangle(Brushes.OrangeLight, border, 256, Width - 2 * border, 120);
            e.Graphics.DrawString(LifeStartLabelStatusKartice, Fonts.Bold10, Brushes.GrayDark, new RectangleF(6,     272, Width - padding, 25), Formats.Center);

            // When the status is not Ok, the active or inactive text moves up to y 277 to leave
            // room for the response Description at y 315; when Ok, it is drawn alone at y 315.
            if (results.LifeStartStatus != ApiResponseStatusType.Ok)
            {
                e.Graphics.DrawString(results.Active ? LifeStartLabelAktivnaKartica : LifeStartLabelNijeAktivnaKartica, Fonts.Bold18, results.Active ? Brushes.GreenReal : Brushes.GreenLight, new RectangleF(         6, 277, Width - padding, 75), Formats.Center);
                e.Graphics.DrawString(results.Description,  Fonts.Bold10, Brushes.Blue,     new RectangleF(6,     315, Width - padding, 75), Formats.Center);
            }
            else
            {
                e.Graphics.DrawString(results.Active ? LifeStartLabelAktivnaKartica : LifeStartLabelNijeAktivnaKartica, Fonts.Bold18, results.Active ? Brushes.GreenReal : Brushes.GreenLight, new RectangleF(         6, 315, Width - padding, 75), Formats.Center);
            }
                











            // Gray footer

            e.Graphics.FillRectangle(Brushes.GrayLight, 0, Height - 58, Width, 58);

            // Border
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }
        #endregion

        #region Show
        /// <summary>
        /// Returns Cancel without opening the form when the response has no card code.
        /// </summary>
        public static DialogResult ShowCardForm(IWin32Window owner, LifeStartResponse results, IFiscal fiscal)
        {
            if (string.IsNullOrEmpty(results.CodeNo))
            {
                return DialogResult.Cancel;
            }

            return CardInfoStartLife.Show(owner, results, fiscal);
        }

        private static DialogResult Show(IWin32Window owner, LifeStartResponse results, IFiscal fiscal)
        {
            CardInfoStartLife form = new CardInfoStartLife(results, fiscal);
            // StartPosition is Manual, so the form is centred on the primary screen here; the
            // owner's position is not used.
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
            CardInfoStartLife.drResult = DialogResult.Cancel;
            // Blocks until a handler calls Close; drResult then holds whatever the last button
            // press wrote.
            form.ShowDialog(owner);

            return CardInfoStartLife.drResult;
        }
        #endregion

        private void buttonCancel_Clicked(object sender, EventArgs e)
        {
            OnCancelClose();
        }
        private void OnCancelClose()
        {
            // Cancel always closes with Cancel, even if a print was done earlier.
            drResult = DialogResult.Cancel;
            Close();
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            // Confirm closes only after validation passes; on failure the alert is shown and the
            // dialog stays open.
            Errors errors = KarticaValidna();
            if (errors != null)
            {
                Albeno.Pos.UI.Forms.MessageAlert.Show(this, errors.Message);
                return;
            }

            drResult = DialogResult.OK;
            Close();
        }
        private void buttonPrint_Clicked(object sender, EventArgs e)
        {
            // Sets Yes but leaves the dialog open, so a later confirm or cancel press replaces
            // this value before Show returns it.
            drResult = DialogResult.Yes;
            // Formats the response and card code with paperWidth, then sends the lines to the
            // fiscal device as a non-fiscal receipt.
            IStringCollectionFormatPrint data = new LifeStartFormatPrintGet(results, buffer, paperWidth);
            fiscal.PrintNonFiscalReceipt(null, data.Print());
        }
    }
}
