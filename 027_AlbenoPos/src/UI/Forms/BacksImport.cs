/*
 * Shows the item and payment lines of a goods return, with the item total in a bottom label and a
 * header supplied by the caller, and closes with DialogResult Yes or No. The constructor chains to
 * this() so the designer controls exist, then fills the two result lists and the total in one
 * pass. Keys and buttons route to OnYes or OnNo as on the document screen. Here the confirmation
 * text is fixed in code rather than taken from Strings.List.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    class BacksImport : Base
    {
        Panel panelPaids;
        Results resultsSearch;
        Albeno.Pos.UI.Controls.Button buttonEnd;
        Panel panel1;
        Label labelAmount;
        Label labelHeader;
        Label labelItemsCount;
        Albeno.Pos.UI.Controls.Button buttonOk;
        
        bool proceed;

        Results resultsSearchPays;

        System.ComponentModel.Container components;

        Albeno.Pos.Search.ResultCollection results = new Albeno.Pos.Search.ResultCollection();
        Albeno.Pos.Search.ResultCollection resultsPays = new Albeno.Pos.Search.ResultCollection();

        public BacksImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The header argument replaces the designer's default heading text.
        /// </summary>
        public BacksImport(BackCollection backs, System.Collections.Generic.IList<PaymentInfo> payment, string header)
            : this()
        {
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.BillPreview;
            resultsSearchPays.ResultExtendedPreviewModel = ResultExtendedPreviewModel.Short;

            int position = 0;
            labelHeader.Text = header;
            decimal total = 0;

            foreach (Back back in backs)
            {
                position++;
                // The total sums unrounded products while each row shows its own rounded amount,
                // so the label can differ from the sum of the rows. For example, two rows of 0.125
                // each show 0.12, but the label shows 0.25.
                total += back.Count * back.PriceOff;
                results.Add(new Albeno.Pos.Search.Result(
                    0,
                    position,
                    back.Name,
                    decimal.Round(back.Count * back.PriceOff, 2).ToString("N2", Formats.Digits.LocalFull),
                    new object[]
                    {
                        " x " + back.Count.ToString("N3", Formats.Digits.LocalFull),
                        back.PriceOff.ToString("N2", Formats.Digits.LocalFull),
                        null,
                        null,
                        null
                    }));
            }

            // Set after the loop, so an empty backs collection shows 0 formatted with two
            // decimals.
            this.labelAmount.Text = total.ToString("N2", Formats.Digits.LocalFull);

            int paymentPosition = 0;

            // Payment rows carry only a position, name and amount, with no extra columns.
            foreach (PaymentInfo paymentLine in payment)
            {
                paymentPosition++;
                resultsPays.Add(new Albeno.Pos.Search.Result
                    (
                        0,
                        paymentPosition,
                        paymentLine.Name,
                        paymentLine.Payment.Total.ToString("N2", Formats.Digits.LocalFull)
                    ));
            }

            // Assigned after filling so each control receives its complete list.
            resultsSearch.List = results;
            resultsSearchPays.List = resultsPays;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelAmount = new System.Windows.Forms.Label();
            this.labelItemsCount = new System.Windows.Forms.Label();
            this.panelPaids = new System.Windows.Forms.Panel();
            this.resultsSearchPays = new Albeno.Pos.UI.Controls.Results();
            this.labelHeader = new System.Windows.Forms.Label();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.panel1.SuspendLayout();
            this.panelPaids.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(28)))), ((int)(((byte)(28)))));
            this.panel1.Controls.Add(this.labelAmount);
            this.panel1.Controls.Add(this.labelItemsCount);
            this.panel1.Location = new System.Drawing.Point(2, 595);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(796, 43);
            this.panel1.TabIndex = 5;
            // 
            // labelAmount
            // 
            this.labelAmount.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.labelAmount.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.labelAmount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelAmount.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold);
            this.labelAmount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
            this.labelAmount.Location = new System.Drawing.Point(518, 0);
            this.labelAmount.Name = "labelAmount";
            this.labelAmount.Size = new System.Drawing.Size(278, 43);
            this.labelAmount.TabIndex = 5;
            this.labelAmount.Text = "...";
            this.labelAmount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelItemsCount
            // 
            this.labelItemsCount.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.labelItemsCount.BackColor = System.Drawing.Color.White;
            this.labelItemsCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelItemsCount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelItemsCount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.labelItemsCount.Location = new System.Drawing.Point(518, 0);
            this.labelItemsCount.Name = "labelItemsCount";
            this.labelItemsCount.Size = new System.Drawing.Size(124, 43);
            this.labelItemsCount.TabIndex = 6;
            this.labelItemsCount.Text = "...";
            this.labelItemsCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelItemsCount.Visible = false;
            // 
            // panelPaids
            // 
            this.panelPaids.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.panelPaids.Controls.Add(this.resultsSearchPays);
            this.panelPaids.Controls.Add(this.labelHeader);
            this.panelPaids.Controls.Add(this.buttonOk);
            this.panelPaids.Controls.Add(this.buttonEnd);
            this.panelPaids.Controls.Add(this.resultsSearch);
            this.panelPaids.Location = new System.Drawing.Point(2, 1);
            this.panelPaids.Name = "panelPaids";
            this.panelPaids.Size = new System.Drawing.Size(796, 593);
            this.panelPaids.TabIndex = 1;
            // 
            // resultsSearchPays
            // 
            this.resultsSearchPays.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right)));
            this.resultsSearchPays.Location = new System.Drawing.Point(518, 42);
            this.resultsSearchPays.Name = "resultsSearchPays";
            this.resultsSearchPays.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearchPays.Size = new System.Drawing.Size(275, 551);
            this.resultsSearchPays.TabIndex = 8;
            // 
            // labelHeader
            // 
            this.labelHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.labelHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(28)))), ((int)(((byte)(28)))));
            this.labelHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelHeader.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelHeader.ForeColor = System.Drawing.Color.White;
            this.labelHeader.Location = new System.Drawing.Point(107, 1);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(580, 40);
            this.labelHeader.TabIndex = 5;
            this.labelHeader.Text = "Pregled računa sa primenjenim popustima";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.ButtonKeysArgs = Keys.None;
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(688, 1);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 3;
            this.buttonOk.Size = new System.Drawing.Size(106, 40);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.TabStop = false;
            this.buttonOk.Clicked += new System.EventHandler(this.button1_Clicked);
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(1, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(106, 40);
            this.buttonEnd.TabIndex = 3;
            this.buttonEnd.TabStop = false;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(0, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(517, 551);
            this.resultsSearch.TabIndex = 4;
            // 
            // BacksImport
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(39)))), ((int)(((byte)(39)))));
            this.ClientSize = new System.Drawing.Size(800, 640);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelPaids);
            this.MinimumSize = new System.Drawing.Size(640, 640);
            this.Name = "BacksImport";
            this.panel1.ResumeLayout(false);
            this.panelPaids.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Only the item list responds to arrow keys.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            this.resultsSearch.OnArrow(keys);
            return true;
        }

        protected override bool OnEnter()
        {
            return this.OnYes();
        }

        protected override bool OnEscape()
        {
            return this.OnNo();
        }

        protected override bool OnTab()
        {
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            this.OnNo();
        }

        protected override bool OnNo()
        {
            this.DialogResult = DialogResult.No;
            this.Close();
            return true;
        }

        /// <summary>
        /// Declining the prompt leaves the form open; the method reports true in both cases.
        /// </summary>
        protected override bool OnYes()
        {
            if (Permit.Show(this, "Da li želite da nastavite ?", "Povrat robe sa back-office"))
            {
                this.DialogResult = DialogResult.Yes;
                this.Close();
            }
            return true;
        }

        private void button1_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            this.OnYes();
        }

        /// <summary>
        /// F11 and F12 duplicate the OK and end buttons; any other Alt combination is swallowed.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F11:
                    this.OnYes();
                    break;

                case Keys.F12:
                    this.OnNo();
                    break;
            }
            return true;
        }       
    }

}
