/*
 * A dialog that collects extra search conditions before a POS transaction log is fetched or a
 * close-day log is printed for one buffer date. The constructor fills a TID list from the host
 * and, in transaction mode, a card-type list and an optional amount field. Keyboard overrides send
 * keys to the numeric pad or to whichever list the scope field marks active. The OK path reads the
 * selected TID and either prints a close-day slip or queries the host with TID, card ECR mode and
 * amount, then shows the matches in a child dialog.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Hardware key handlers (OnDigit, OnTab, OnArrow and the rest) override Base hooks, so the
    /// form works both with and without touch input.
    /// </summary>
    internal class PosTransactionPrintLogOptional : Base
    {
        /// <summary>
        /// Picks which list receives arrow keys; Tab toggles between the two values.
        /// </summary>
        enum ScopeType
        {
            Cards,
            Tid,
        }

        private Albeno.Pos.UI.Controls.Button buttonOK;
        private Albeno.Pos.UI.Controls.Button buttonEnd;

        private Container components;
        private TextInput textAmount;
        private Results resultsSearch;
        private Albeno.Pos.UI.Controls.Digits digitsMaster;
        private IFormatDater formatDater;
        /// <summary>
        /// Starts as Cards (the enum default) and is set to Tid in close-day mode, where the card
        /// list is hidden.
        /// </summary>
        private ScopeType scope;
        /// <summary>
        /// Card-type rows; the row index chosen in resultsSearch is used directly as an index into
        /// this collection.
        /// </summary>
        private ResultCollection results = new ResultCollection();
        private Hosts.PaymentMethodDictionary PaymentMethodDictionary;
        private readonly string header;
        /// <summary>
        /// TID rows; index 0 is always a blank row, so a TID counts as chosen only when the
        /// selection has moved past it.
        /// </summary>
        private ResultCollection resultsTid = new ResultCollection();
        private Results resultsSearchTid;
        private Panel pResultsSearch;
        private Panel pResultsSearchTid;
        private readonly string info2;
        private readonly DateTime bufferDate;
        private readonly Host host;
        private readonly IFiscal fiscal;
        private readonly PosTransactionArchiveChoiseType result;

        public PosTransactionPrintLogOptional(Hosts.Host host, DateTime bufferDate, Devices.IFiscal fiscal, PosTransactionArchiveChoiseType result)
        {
            InitializeComponent();

            Hosts.Sector sector = host.User.Point.Sector;

            this.host = host;
            this.fiscal = fiscal;

            // Without touch input the on-screen buttons and keypad are hidden and the hardware key
            // overrides take over.
            if (!Touch)
            {
                this.buttonOK.Visible =
                this.buttonEnd.Visible =
                this.digitsMaster.Visible = false;
            }

            this.textAmount.Title = "Unesite iznos kartice kao dodatni uslov pretrage";
            this.textAmount.Message = "Iznos sa transakcije";

            this.bufferDate = bufferDate;

            this.header = "Unos dodatnih uslova pretrage";
            this.info2 = string.Format("Datum: {0}", bufferDate.ToString("dd.MM.yyyy"));
            this.result = result;

            // Overrides the designer minimum of 3 so an empty amount is accepted and the amount
            // stays an optional condition.
            this.textAmount.MinimalLength = 0;

            // Only transaction lookup uses the card list and amount entry; every other choice
            // takes the close-day layout below.
            if (result == PosTransactionArchiveChoiseType.PosTransaction)
            {
                this.digitsMaster.Owner = this.textAmount;
                this.textAmount.EditsEnter += new EventHandler(this.textAmount_EditsEnter);
                this.resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.Short;

                // Leading row is built with -1 in the position that later rows fill with a payment
                // method Id, so it matches no ECR method and yields an empty card filter.
                results.Add(new Result(1, -1, "SVI TIPOVI KARTICE", "[...]"));

                // Starts at index 1, so the first entry of PaymentMethodsECR never becomes a row.
                for (int i = 1; i < sector.PaymentMethodsECR.Count; i++)
                {
                    // Keeps only methods with a non-empty ECR mode that does not contain the
                    // "#~PWCB" marker.
                    if (sector.PaymentMethodsECR[i].ECRmode != null && sector.PaymentMethodsECR[i].ECRmode != string.Empty && !sector.PaymentMethodsECR[i].ECRmode.Contains("#~PWCB"))
                    {
                        string sss = this.GetFullDescription(sector, sector.PaymentMethodsECR[i].Id);

                        // A method whose submethod name cannot be found gets an empty description
                        // and is left out of the list.
                        if (!string.IsNullOrEmpty(sss))
                            results.Add(new Result(i + 1, sector.PaymentMethodsECR[i].Id, sss, string.Empty));
                    }
                }

                // Kept so OnCardTypeSelection can turn the selected row back into an ECR mode
                // string.
                this.PaymentMethodDictionary = sector.PaymentMethodsECR;
                this.resultsSearch.List = results;
            }
            else
            {
                this.resultsSearch.Visible =
                this.pResultsSearch.Visible =
                this.pResultsSearchTid.Visible =
                this.textAmount.Visible =
                this.digitsMaster.Visible = false;

                #region Ravnanje (razmestanje kontrola)
                // With the card list and amount entry hidden, the TID list and its frame panel are
                // stretched across the form width.
                this.pResultsSearchTid.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom);
                this.pResultsSearchTid.Location = new Point(2, 78);
                this.pResultsSearch.Size = new Size(798, 522);             

                this.resultsSearchTid.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom);
                this.resultsSearchTid.Location = new Point(3, 81);
                this.resultsSearchTid.Size = new Size(795, 517);
                #endregion

                this.scope = ScopeType.Tid;
            }

            this.resultsSearchTid.ResultExtendedPreviewModel = ResultExtendedPreviewModel.ShortCenter;

            // Blank first row, added before the host call, so the list always has something to
            // select even when the host returns no TIDs.
            int itr = 0;
            resultsTid.Add(new Result(itr, itr, string.Empty));

            List<string> list = new List<string>();

            // The host fills the list with TID strings for the date and sector; on error an alert
            // is shown but any lines already added are still listed.
            Errors err = host.GetPosTransactionTidLog(
                new PosTransactionPrintLogParameters(string.Empty, bufferDate, (int)sector.Ptr), list);

            if (err != null)
                MessageAlert.Show(this, err.Message);

            foreach (string printableText in list)
            {
                itr++;
                resultsTid.Add(new Result(itr, itr, printableText));
            }

            resultsSearchTid.List = resultsTid;
        }

        /// <summary>
        /// Enter in the amount field behaves like pressing OK.
        /// </summary>
        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            this.buttonOK_Clicked(this, null);
        }

        /// <summary>
        /// Linear search of the sector's card submethods by Id, returning the first match's name;
        /// no match or any exception yields an empty string.
        /// </summary>
        private string GetFullDescription(Hosts.Sector sector, int id)
        {
            string eftPosMode = string.Empty;

            try
            {
                foreach (Albeno.Pos.PaymentSubmethod paymentSubmethod in sector.Cards.PaymentSubethods)
                {
                    if (paymentSubmethod.Id == id)
                    {
                        eftPosMode = paymentSubmethod.Name;
                        break;
                    }
                }
            }
            catch
            {
                eftPosMode = string.Empty;
            }

            return eftPosMode;
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonOK = new Albeno.Pos.UI.Controls.Button();
            this.textAmount = new Albeno.Pos.UI.Controls.TextInput();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.resultsSearchTid = new Albeno.Pos.UI.Controls.Results();
            this.pResultsSearch = new System.Windows.Forms.Panel();
            this.pResultsSearchTid = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(648, 4);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(149, 32);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOK.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOK.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonOK.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOK.Location = new System.Drawing.Point(3, 4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOK.Ptr = 39;
            this.buttonOK.Size = new System.Drawing.Size(149, 32);
            this.buttonOK.TabIndex = 22;
            this.buttonOK.Clicked += new System.EventHandler(this.buttonOK_Clicked);
            // 
            // textAmount
            // 
            this.textAmount.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.textAmount.Keyboard = Albeno.Pos.UI.KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 198);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 8;
            this.textAmount.MinimalLength = 3;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new System.Drawing.Size(480, 140);
            this.textAmount.TabIndex = 23;
            this.textAmount.UseDecimalNumber = true;
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.resultsSearch.Location = new System.Drawing.Point(2, 81);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(150, 517);
            this.resultsSearch.TabIndex = 24;
            // 
            // digitsMaster
            // 
            this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsMaster.Location = new System.Drawing.Point(280, 358);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 25;
            // 
            // resultsSearchTid
            // 
            this.resultsSearchTid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearchTid.Location = new System.Drawing.Point(648, 81);
            this.resultsSearchTid.Name = "resultsSearchTid";
            this.resultsSearchTid.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearchTid.Size = new System.Drawing.Size(150, 517);
            this.resultsSearchTid.TabIndex = 26;
            // 
            // pResultsSearch
            // 
            this.pResultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pResultsSearch.BackColor = System.Drawing.Color.Black;
            this.pResultsSearch.Location = new System.Drawing.Point(0, 78);
            this.pResultsSearch.Name = "pResultsSearch";
            this.pResultsSearch.Size = new System.Drawing.Size(155, 522);
            this.pResultsSearch.TabIndex = 27;
            // 
            // pResultsSearchTid
            // 
            this.pResultsSearchTid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pResultsSearchTid.BackColor = System.Drawing.Color.Black;
            this.pResultsSearchTid.Location = new System.Drawing.Point(645, 78);
            this.pResultsSearchTid.Name = "pResultsSearchTid";
            this.pResultsSearchTid.Size = new System.Drawing.Size(155, 522);
            this.pResultsSearchTid.TabIndex = 28;
            this.pResultsSearchTid.Visible = false;
            // 
            // PosTransactionPrintLogOptional
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.resultsSearchTid);
            this.Controls.Add(this.digitsMaster);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.pResultsSearch);
            this.Controls.Add(this.pResultsSearchTid);
            this.Name = "PosTransactionPrintLogOptional";
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Draws a red title bar 37 pixels high with the header, then a blue band from y 40, 40
        /// pixels high, holding the date line.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, Width - 1, 36 + 1);
            e.Graphics.DrawString(this.header, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 42), Albeno.Pos.UI.Graphics.Formats.Center);

            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.BlueCustom, 3, 36 + 1 + 3, Width - 5, 20 * 2);
            e.Graphics.DrawString(this.info2, Albeno.Pos.UI.Graphics.Fonts.Bold10, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 36 + 2 + 1, Width - 2, 21 * 2), Albeno.Pos.UI.Graphics.Formats.Center);
        }
        /// <summary>
        /// Closing needs confirmation; if the prompt is declined the form stays open.
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            if (!Permit.Show(this, "Odustajete od unosa dodatnih uslova pretrage.", "Nastaviti?"))
                return;

            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Delete, digit and decimal keys are forwarded to the keypad, which edits the amount field
        /// it owns in transaction mode.
        /// </summary>
        protected override bool OnDelete()
        {
            this.digitsMaster.OnDelete();
            return true;
        }
        protected override bool OnDigit(char digit)
        {
            this.digitsMaster.OnDigit(digit);
            return true;
        }
        protected override bool OnDecimal()
        {
            this.digitsMaster.OnDecimal();
            return true;
        }
        protected override bool OnEnter()
        {
            // Submits only if an amount was typed or a non-blank TID row is selected; otherwise
            // returns false and does nothing.
            if (!String.IsNullOrEmpty(this.textAmount.Buffer) || !String.IsNullOrEmpty(this.resultsTid[this.resultsSearchTid.Current].Name))
            {
                this.buttonOK_Clicked(this, null);
                return true;
            }

            return false;
        }
        protected override bool OnEscape()
        {
            this.buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }
        /// <summary>
        /// The black panels sit behind the lists as frames; only the one around the active list is
        /// shown.
        /// </summary>
        protected override bool OnTab()
        {
            this.scope = this.scope == ScopeType.Cards ? ScopeType.Tid : ScopeType.Cards;

            this.pResultsSearch.Visible = this.scope == ScopeType.Cards;
            this.pResultsSearchTid.Visible = this.scope == ScopeType.Tid;

            return false;
        }
        /// <summary>
        /// Arrow keys move the selection in the list chosen by scope.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            if (this.scope == ScopeType.Cards)
                this.resultsSearch.OnArrow(keys);
            else
                this.resultsSearchTid.OnArrow(keys);

            return false;
        }
        /// <summary>
        /// Alt+F7 acts as OK and Alt+F8 as End; every other Alt combination is still reported as
        /// handled.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7:
                    this.buttonOK_Clicked(this, null);
                    break;
                case Keys.F8:
                    this.buttonEnd_Clicked(this, null);
                    break;
            }

            return true;
        }
        private void buttonOK_Clicked(object sender, EventArgs e)
        {
            // Selecting row 0 gives the blank name, which stops the request with an alert.
            string tid = resultsTid[resultsSearchTid.Current].Name;

            if (string.IsNullOrEmpty(tid))
            {
                MessageAlert.Show(this, "Niste izabrali TID.");
                return;
            }

            // Close-day mode prints straight away with only TID, date and sector, ignoring amount
            // and card type.
            if (this.result == PosTransactionArchiveChoiseType.CloseDay)
            {
                PrintSlipCloseDayLog printSlipCloseDayLog = new PrintSlipCloseDayLog(host, fiscal, this,
                    new PosTransactionPrintLogParameters(tid, bufferDate, (int)host.User.Point.Sector.Ptr));

                Errors err = printSlipCloseDayLog.Print();
                if (err != null)
                    MessageAlert.Show(this, err.Message);

                return;
            }

            // Amount defaults to 0; an empty or unparsable buffer, for example "" or "12,3x", also
            // ends as 0 through the catch.
            decimal amount = 0M;
            // Empty when the card list is hidden or the "all card types" row is chosen.
            string asd = OnCardTypeSelection();

            try
            {
                amount = Convert.ToDecimal(this.textAmount.Buffer, Albeno.Pos.Formats.Digits.Local);
            }
            catch
            {
                amount = 0M;
            }

            PosTransactionPrintLogParameters p = new PosTransactionPrintLogParameters(tid,
                this.bufferDate, asd, amount, (int)host.User.Point.Sector.Ptr);

            List<AuthorizationReponse> list = new List<AuthorizationReponse>();
            Errors errors = this.host.GetPosTransactionLog(p, list);

            if (errors != null)
            {
                MessageAlert.Show(this, errors.Message);
                return;
            }

            // The results dialog is modal and disposed when closed, after which this form remains
            // open for another search.
            using (PosTransactionPrintLogList f = new PosTransactionPrintLogList(this.host, list, p, this.fiscal))
                f.ShowDialog(this);
        }
        /// <summary>
        /// Maps the selected card row to its ECR mode by comparing the row's Id with each payment
        /// method Id; if nothing matches, the result is an empty string.
        /// </summary>
        private string OnCardTypeSelection()
        {
            string caption = string.Empty;

            if (!this.resultsSearch.Visible)
                return caption;

            for (int i = 0; i < this.PaymentMethodDictionary.Count; i++)
            {
                if (this.PaymentMethodDictionary[i].Id == this.results[this.resultsSearch.Current].Id)
                {
                    caption = this.PaymentMethodDictionary[i].ECRmode;
                    break;
                }
            }

            return caption;
        }
    }
}
