/*
 * Shows a borderless, topmost modal window before the program starts. It reports either a security
 * element certificate problem or the count and earliest date of unsent receipts. ShowCardForm runs
 * a validator over the fiscal device and picks a helper that supplies the texts and the result. It
 * hands that helper to Show, which places the form and opens it modally. OnPaint draws everything
 * except the exit button, and the button, Escape or F11 store the helper's result in a static
 * field that Show returns once the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Logger = Albeno.Pos.Logger;
using Colors = Albeno.Pos.UI.Graphics.Colors;
using Brushes = Albeno.Pos.UI.Graphics.Brushes;
using Pens = Albeno.Pos.UI.Graphics.Pens;
using Fonts = Albeno.Pos.UI.Graphics.Fonts;
using Albeno.Pos.Configuration;
using ESIR_API;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms {
    using Formats = Albeno.Pos.UI.Graphics.Formats;
    /// <summary>
    /// Prikaz informacija za LPFR pre ulaska u program
    /// </summary>
    internal class LpfrInfoInit : Form {
        #region Konstante za labele

        /// <summary>
        /// Insets for the painted bands and the text rectangles.
        /// </summary>
        private const int border = 4;
        private const int padding = 2;
        private const string LifeStartPregledHeader = "LPFR - PREGLED PRENETIH RAČUNA";
        private const string LifeStartLabelBrojNeposlatihRacuna = "BROJ NEPOSLATIH RAČUNA";
        private const string LifeStartLabelDatumPrvogNeposlatog = "DATUM I VREME PRVOG NEPOSLATOG RAČUNA";
        #endregion

        /// <summary>
        /// Read by OnPaint and the button handler, so the form is only opened through the
        /// constructor that sets it.
        /// </summary>
        private ILpfrInfoInitHelper helps;
        /// <summary>
        /// Static, so it is shared by every instance and keeps the last stored result between
        /// calls; it starts as OK.
        /// </summary>
        private static DialogResult drResult = DialogResult.OK;

        #region Konstruktori

        internal LpfrInfoInit() {
            // All drawing happens in OnPaint, background erasing is skipped and drawing goes to a
            // buffer, which avoids flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.InitializeComponent();
            // Centers the button horizontally. For example, with a width of 480: 480/2 - 100/2 =
            // 190. At y=248 it lies inside the dark bottom bar, which spans 238 to 300.
            this.buttonOk.Location = new Point(this.Width / 2 - this.buttonOk.Width / 2, 248);
        }

        internal LpfrInfoInit(ILpfrInfoInitHelper helps)
            : this() {
            this.helps = helps;
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Certificate checked: ERROR >>> CertificateCheck: {0}, NumberOfUnsentDocuments: {1}, EarliestFiscalisationDate: {2}, FormDialogResult: {3}", helps.MessageCertificateCheck, helps.NumberOfUnsentDocuments, helps.EarliestFiscalisationDate, helps.Resulter);
        }
        #endregion

        #region Procesiranje poruka

        #region OnPaint metoda

        /// <summary>
        /// Draws a red header band 35 pixels high, then one of two layouts. A non-empty certificate
        /// message fills the orange band and adds a white panel forbidding work; otherwise the
        /// orange band shows the unsent count and the white panel the earliest date. Text
        /// rectangles overlap the bands and rely on centered formatting. For example, y=65 with
        /// height 235 centers the text near y=182, inside the white panel at 120 to 236.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            e.Graphics.Clear(Colors.GrayLight);
            e.Graphics.FillRectangle(Brushes.Red, 0, 0, this.Width, 35);
            e.Graphics.DrawString(LpfrInfoInit.LifeStartPregledHeader, Fonts.Bold8, Brushes.White, new RectangleF(padding, 1, this.Width - border, 35), Formats.Center);
            if (!string.IsNullOrEmpty(this.helps.MessageCertificateCheck)) {
                e.Graphics.FillRectangle(Brushes.OrangeLight, border, 37, this.Width - border, 80);
                // The match is case-insensitive because of ToLower, and any message containing
                // "revoke" is replaced by a fixed two-line notice.
                if (this.helps.MessageCertificateCheck.ToLower().Contains("revoke")) {
                e.Graphics.DrawString("Sertifikat bezbednosnog elementa", Fonts.Bold10, Brushes.Red, new RectangleF(padding + 4, 30, this.Width - 2, 44), Formats.Center);
                e.Graphics.DrawString("OPOZVAN!!!", Fonts.Bold24, Brushes.Red, new RectangleF(padding + 4, 55, this.Width - 2, 73), Formats.Center);
                } else {
                e.Graphics.DrawString(this.helps.MessageCertificateCheck, Fonts.Bold10, Brushes.Red, new RectangleF(padding + 4, 55, this.Width - 2, 73), Formats.Center);
                }
                e.Graphics.FillRectangle(Brushes.White, border, 120, this.Width - border, 116);
                e.Graphics.DrawString("RAD U KASI NIJE DOZVOLJEN!!!", Fonts.Bold14, Brushes.GrayDark, new RectangleF(padding + 4, 65, this.Width - 2, 235), Formats.Center);
            }
            else {
                e.Graphics.FillRectangle(Brushes.OrangeLight, border, 37, this.Width - border, 80);
                e.Graphics.DrawString(LpfrInfoInit.LifeStartLabelBrojNeposlatihRacuna, Fonts.Bold10, Brushes.Red, new RectangleF(padding + 4, 30, this.Width - 2, 44), Formats.Center);

                //Broj neposlatih dokumenata
                e.Graphics.DrawString(this.helps.NumberOfUnsentDocuments, Fonts.Bold24, Brushes.Red, new RectangleF(padding + 4, 55, this.Width - 2, 73), Formats.Center);

                e.Graphics.FillRectangle(Brushes.White, border, 120, this.Width - border, 116);
                e.Graphics.DrawString(LpfrInfoInit.LifeStartLabelDatumPrvogNeposlatog, Fonts.Bold8, Brushes.GrayDark, new RectangleF(padding + 4, 30, this.Width - 2, 215), Formats.Center);

                //Datum i vreme najranijeg racuna u bazi
                e.Graphics.DrawString(this.helps.EarliestFiscalisationDate, Fonts.Bold14, Brushes.GrayDark, new RectangleF(padding + 4, 65, this.Width - 2, 235), Formats.Center);
            }
            // Dark bar behind the exit button, then a one-pixel outline; Width-1 keeps its right
            // and bottom edges inside the form.
            e.Graphics.FillRectangle(Brushes.GrayDarker, 0, this.Height - 62, this.Width, 62);
            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
        }
        #endregion

        #endregion

        #region Pomocne metode

        #region ShowCardForm metoda

        /// <summary>
        /// A revoked certificate takes precedence. Otherwise the unsent-receipt view is shown only
        /// when Validated is true, and the method returns OK without showing anything.
        /// </summary>
        internal static DialogResult ShowCardForm(IWin32Window owner, int bottomPosition, IFiscal fiscal) {
            var myCheck = new LpfrInfoForEsirValidator(fiscal);
            if (myCheck.RevokeCertificateChecked()) {
                return Show(owner, new LpfrInfoInitCertificateCheck(ESIR_API.Configuration.GetLPFRInfo.CertificateCheck), bottomPosition);
            }
            return myCheck.Validated() ? Show(owner, new LpfrInfoInitUnsent(ESIR_API.Configuration.GetLPFRInfo), bottomPosition) : DialogResult.OK;
        }
        #endregion 

        #region Show metoda

        private static DialogResult Show(IWin32Window owner, ILpfrInfoInitHelper helps, int bottomPosition) {
            var form = new LpfrInfoInit(helps);

            // Centers horizontally on the primary screen with the bottom edge at bottomPosition.
            // For example, a 1024-wide screen gives x=(1024-480)/2=272, and bottomPosition 700
            // gives y=400.
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, bottomPosition - form.Height);
            form.ShowDialog(owner);
            return drResult;
        }
        #endregion

        #region buttonOk_Clicked metoda

        /// <summary>
        /// Stores the result before closing, so Show can return it after ShowDialog ends.
        /// </summary>
        private void buttonOk_Clicked(object sender, EventArgs e) {
            drResult = this.helps.Resulter;
            this.Close();
        }
        #endregion

        #region ProcessCmdKey metoda

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys) {
            // Returns true for every key-down (0x100), consuming all keys; only Escape and F11
            // close the form.
            if (message.Msg == 0x100) {
                switch (keys) {
                    case Keys.Escape:
                    case Keys.F11:
                        this.buttonOk_Clicked(null, null);
                        break;
                }
                return true;
            }
            return base.ProcessCmdKey(ref message, keys);
        }
        #endregion

        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonOk;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The Manual start position lets the Location set in Show take effect.
        /// </summary>
        private void InitializeComponent() {
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(203, 248);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "Izlaz";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // LpfrInfoInit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 300);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LpfrInfoInit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "CardInfo";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
