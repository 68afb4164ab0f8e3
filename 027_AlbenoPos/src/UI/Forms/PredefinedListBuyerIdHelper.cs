/*
 * Form that lets the cashier either confirm a buyer PIB alone or add a JBKJS number to it. The two
 * choices are rows in resultsSearch whose first Tag says whether extra text is needed, and
 * changing the current row shows or hides the text field and on-screen keyboard. OnSelect runs
 * from buttonSales, Alt+F7 or Enter in the field; it builds a BuyerIdHelper only for a row that
 * needs input and then closes the form with OK. BuyerIdMergerId12 shows this form and joins the
 * result into "type:pib:extra" or "type:pib", while BuyerIdregular always gives "type:pib".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Forms
{
    internal class PredefinedListBuyerIdHelper : Base
    {
        private Albeno.Pos.UI.Controls.Results resultsSearch;
        private Albeno.Pos.UI.Controls.Letters lettersWhats;
        private Albeno.Pos.UI.Controls.Header header;
        private Albeno.Pos.UI.Controls.WhatInput whatSearch;
        private System.ComponentModel.IContainer components;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonSales;
        /// <summary>
        /// Stays null unless a row that needs input is chosen with non-empty text;
        /// BuyerIdMergerId12 reads null as "PIB only".
        /// </summary>
        private BuyerIdHelper buyerIdHelper;
        private ResultCollection results = new ResultCollection();

        public PredefinedListBuyerIdHelper(string buffer)
        {
            InitializeComponent();

            // Adds WS_EX_COMPOSITED to the window's extended style, so Windows paints the form and
            // its child controls double-buffered.
            Int32 exStyle = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
            exStyle |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, exStyle);

            if (!Base.Touch)
            {
                buttonEnd.Visible = false;
            }

            lettersWhats.Owner = whatSearch;
            lettersWhats.Visible = false;
            whatSearch.Visible = false;
            // These runtime limits override the designer values of 2 and 30, so empty text is
            // allowed and up to 65 characters fit.
            whatSearch.MinLength = 0;
            whatSearch.MaxLength = 65;
            header.Buffer = "PIB kupca: " + buffer;

            // Ptr 10 and 12 become PredefinedListBuyerIdType values in OnSelect, and Tags[0] says
            // whether the row needs extra text.
            results.Add(new Result(10, 10, "POTVRDITE SAMO PIB KUPCA", String.Empty, new Object[] { false }));
            results.Add(new Result(12, 12, "UNESITE JBKJS KUPCA", String.Empty, new Object[] { true }));


            buttonEnd.Visible = false;
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
            resultsSearch.List = results;
            resultsSearch.CurrentChanged += new EventHandler(resultsSearch_CurrentChanged);
            // Called directly once, so field visibility matches the first current row before any
            // change event fires.
            this.resultsSearch_CurrentChanged(null, null);
        }

        private void resultsSearch_CurrentChanged(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }

            // Clears text typed for the previous row, so it cannot be sent with the new choice.
            whatSearch.OnReset();

            // A row with Ptr 0 or less leaves visibility as it was.
            if (results[resultsSearch.Current].Ptr > 0)
            {
                Boolean needsInput = (Boolean)results[resultsSearch.Current].Tags[0];
                lettersWhats.Visible = needsInput;
                whatSearch.Visible = needsInput;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonSales = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
            this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
            this.header = new Albeno.Pos.UI.Controls.Header();
            this.SuspendLayout();
            // buttonEnd
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(400, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(240, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // buttonSales
            this.buttonSales.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonSales.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonSales.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonSales.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new System.Drawing.Point(280, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonSales.Ptr = 39;
            this.buttonSales.Size = new System.Drawing.Size(239, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += new System.EventHandler(this.buttonSales_Clicked);
            // resultsSearch
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(118, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(563, 223);
            this.resultsSearch.TabIndex = 13;
            // lettersWhats
            this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lettersWhats.Location = new System.Drawing.Point(10, 360);
            this.lettersWhats.Name = "lettersWhats";
            this.lettersWhats.Size = new System.Drawing.Size(780, 240);
            this.lettersWhats.TabIndex = 14;
            // whatSearch
            this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.whatSearch.Location = new System.Drawing.Point(1, 315);
            this.whatSearch.MarkerLength = 0;
            this.whatSearch.MaxLength = 30;
            this.whatSearch.MinLength = 2;
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(798, 40);
            this.whatSearch.TabIndex = 15;
            this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
            // header
            this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.header.Buffer = "PIB kupca:";
            this.header.Location = new System.Drawing.Point(0, 271);
            this.header.Name = "header";
            this.header.Ptr = 154;
            this.header.Size = new System.Drawing.Size(800, 40);
            this.header.TabIndex = 16;
            // PredefinedListBuyerIdHelper
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.header);
            this.Controls.Add(this.whatSearch);
            this.Controls.Add(this.lettersWhats);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.buttonEnd);
            this.Name = "PredefinedListBuyerIdHelper";
            this.Text = "PredefinedListBuyerIdHelper";
            this.ResumeLayout(false);

        }

        protected override Boolean OnBoard()
        {
            if (lettersWhats.Visible)
            {
                lettersWhats.OnBoard();
            }
            return true;
        }

        protected override Boolean OnDelete()
        {
            // Keys reach the on-screen letters only while Ptr is 0 and the text field is shown;
            // otherwise they are consumed and do nothing.
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnDelete();
                }
            }
            return true;
        }

        protected override Boolean OnDigit(Char digit)
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnDigit(digit);
                }
            }
            return true;
        }

        protected override Boolean OnEnter()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnEnter();
                }
            }
            return true;
        }

        protected override Boolean OnEscape()
        {
            if (Ptr == 0)
            {
                buttonEnd_Clicked(null, null);
            }
            return true;
        }

        protected override Boolean OnLetter(Char letter)
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnLetter(letter);
                }
            }
            return true;
        }

        protected override Boolean OnSpace()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible)
                {
                    lettersWhats.OnSpace();
                }
            }
            return true;
        }

        /// <summary>
        /// Arrow keys always go to the result list, whatever the value of Ptr.
        /// </summary>
        protected override Boolean OnArrow(Keys keys)
        {
            resultsSearch.OnArrow(keys);
            return true;
        }

        protected override Boolean OnAlt(Keys keys)
        {
            switch (keys)
            {
                // Alt+F7 selects in the same way as buttonSales; other Alt keys are ignored.
                case Keys.F7:
                    OnSelect();
                    break;
            }

            return true;
        }

        private void buttonEnd_Clicked(Object sender, EventArgs e)
        {
        }

        private void buttonSales_Clicked(Object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }
            OnSelect();
        }

        /// <summary>
        /// With a row that needs input, empty text shows an alert and keeps the form open. A row
        /// without input closes with OK and leaves buyerIdHelper null.
        /// </summary>
        private void OnSelect()
        {
            if (results[resultsSearch.Current].Ptr <= 0)
            {
                return;
            }

            Boolean needsInput = (Boolean)results[resultsSearch.Current].Tags[0];
            if (needsInput)
            {
                if (String.IsNullOrEmpty(whatSearch.Buffer))
                {
                    MessageAlert.Show(this, "NISTE UNELI PODATAK!" + Environment.NewLine + results[resultsSearch.Current].Name);
                    return;
                }
                // The row's Ptr becomes the id type, so the JBKJS row yields type 12.
                buyerIdHelper = new BuyerIdHelper((PredefinedListBuyerIdType)results[resultsSearch.Current].Ptr, whatSearch.Buffer);
            }

            // Setting DialogResult on a modal form closes it, which returns control from
            // ShowDialog in the merger.
            DialogResult = DialogResult.OK;
        }

        public BuyerIdHelper BuyerIdHelper
        {
            get { return buyerIdHelper; }
        }

        private void whatSearch_EditsEnter(object sender, EventArgs e)
        {
            // Enter with empty text does nothing; otherwise Close runs after OnSelect, even when
            // OnSelect returned early.
            if (whatSearch.Buffer.Length > 0)
            {
                OnSelect();
                Close();
            }

        }
    }

    /// <summary>
    /// Pairs the chosen id type with the extra text typed for it; both values are fixed at
    /// construction.
    /// </summary>
    internal class BuyerIdHelper
    {
        private PredefinedListBuyerIdType buyerIdType;
        private String buffer;

        internal BuyerIdHelper(PredefinedListBuyerIdType buyerIdType, String buffer)
        {
            this.buyerIdType = buyerIdType;
            this.buffer = buffer;
        }

        internal PredefinedListBuyerIdType BuyerIdType
        {
            get { return buyerIdType; }
        }

        internal String Buffer
        {
            get { return buffer; }
        }
    }

    internal class BuyerIdMergerId12 : IBuyerIdMerger
    {
        private IWin32Window owner;
        private PredefinedListBuyerIdType buyerIdType;

        internal BuyerIdMergerId12(IWin32Window owner, PredefinedListBuyerIdType buyerIdType)
        {
            this.owner = owner;
            this.buyerIdType = buyerIdType;
        }

        public string Merge(string buffer)
        {
            using (PredefinedListBuyerIdHelper form = new PredefinedListBuyerIdHelper(buffer))
            {
                form.ShowDialog(owner);
                BuyerIdHelper buyerIdHelper = form.BuyerIdHelper;
                if (buyerIdHelper != null)
                {
                    // For example, type 12, PIB 123456789 and entry 54321 give
                    // "12:123456789:54321".
                    return String.Format("{0}:{1}:{2}", (Int32)buyerIdHelper.BuyerIdType, buffer, buyerIdHelper.Buffer);
                }
            }
            // Used when the form closed without a helper; a type of 10 with PIB 123456789 gives
            // "10:123456789".
            return String.Format("{0}:{1}", (Int32)buyerIdType, buffer);
        }
    }

    /// <summary>
    /// Formats "type:buffer" without showing any dialog.
    /// </summary>
    internal class BuyerIdregular : IBuyerIdMerger
    {
        private PredefinedListBuyerIdType buyerIdType;

        internal BuyerIdregular(PredefinedListBuyerIdType buyerIdType)
        {
            this.buyerIdType = buyerIdType;
        }

        public string Merge(string buffer)
        {
            return String.Format("{0}:{1}", (Int32)buyerIdType, buffer);
        }
    }
}
