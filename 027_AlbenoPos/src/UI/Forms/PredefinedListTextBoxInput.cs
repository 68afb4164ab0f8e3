/*
 * Modal keyboard-and-touch dialog that lets the operator pick one entry from a predefined list,
 * type a value for it, and read back a formatted string through Buffer. The constructor fills the
 * results control from an IPredefinedListInput, takes its mandatory flag and format string, and
 * builds a validator for the same list. Key handlers forward input to the on-screen letters
 * control, which writes into the text field. The sales button, Alt+F7 or Enter in the text field
 * runs CashBack, which validates, formats and sets DialogResult.OK. The end button, Alt+F8 or
 * Escape (when Ptr is 0) clears Buffer and cancels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    internal class PredefinedListTextBoxInput : Base
    {
        #region Fields

        private Controls.Results resultsSearch;
        private Controls.Letters lettersWhats;
        private Controls.WhatInput whatSearch;
        /// <summary>
        /// Holds one Result per dictionary entry; resultsSearch.Current indexes into it when the
        /// value is checked and formatted.
        /// </summary>
        private ResultCollection results = new ResultCollection();
        private Albeno.Pos.UI.Controls.ButtonText btnDash;
        private Albeno.Pos.UI.Controls.ButtonText btnSlash;
        private Albeno.Pos.UI.Controls.ButtonText btnSlashBack;
        private Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonSales;
        /// <summary>
        /// Overwritten from the list input in the constructor, and again by the two-argument
        /// constructor.
        /// </summary>
        private bool mandatory = true;
        /// <summary>
        /// Placeholder 0 receives the selected key and placeholder 1 the typed text, so the default
        /// keeps only the text.
        /// </summary>
        private string formatString = "{1}";
        private ICheckSubListInput checkSubListInput;
        #endregion
        private IContainer components;
        /// <summary>
        /// The value the caller reads after the dialog; it stays empty on cancel or when an
        /// optional value is left blank.
        /// </summary>
        private string buffer = string.Empty;

        public PredefinedListTextBoxInput(IPredefinedListInput predefinedListInput)
        {
            InitializeComponent();

            btnDash.FontDisplay = Fonts.Bold14;
            btnSlash.FontDisplay = Fonts.Bold14;
            btnSlashBack.FontDisplay = Fonts.Bold14;

            // Adds WS_EX_COMPOSITED to the window's extended style so child controls are painted
            // together; reading Handle here forces the window handle to be created.
            int exStyle = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
            exStyle |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, exStyle);

            if (!Touch)
            {
                this.buttonEnd.Visible = false;
            }

            lettersWhats.Owner = this.whatSearch;

            // These replace the designer's limits of 2 and 30, so an empty value is allowed and up
            // to 65 characters fit.
            this.whatSearch.MinLength = 0;
            this.whatSearch.MaxLength = 65;

            foreach (var predefinedList in predefinedListInput.GetPRedefinedList)
            {
                // Each dictionary key serves as both the id and the Ptr of its result, and the
                // dictionary value is the label shown.
                results.Add(new Result(predefinedList.Key, predefinedList.Key, predefinedList.Value, string.Empty, new object[1]));
            }
            this.mandatory = predefinedListInput.Mandatory;
            this.formatString = predefinedListInput.FormatString;
            resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
            resultsSearch.List = results;
            resultsSearch.CurrentChanged += new EventHandler(resultsSearch_CurrentChanged);
            resultsSearch_CurrentChanged(null, null);

            // The validator is built from the same list input, and CashBack passes it the typed
            // text and the selected key.
            checkSubListInput = new CheckSubListInputFactory().Create(predefinedListInput);
        }

        public PredefinedListTextBoxInput(IPredefinedListInput predefinedListInput, bool forceMandatory)
            : this(predefinedListInput)
        {
            // Runs after the main constructor, so forceMandatory takes precedence over the list's
            // own Mandatory.
            this.mandatory = forceMandatory;
        }
        #region Methods
        private void resultsSearch_CurrentChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;
        }
        #endregion

        #region construction

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Windows Form Designer
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.buttonSales = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
            this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
            this.btnDash = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSlash = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSlashBack = new Albeno.Pos.UI.Controls.ButtonText();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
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
            // 
            // buttonSales
            // 
            this.buttonSales.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonSales.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonSales.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonSales.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new System.Drawing.Point(160, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonSales.Ptr = 39;
            this.buttonSales.Size = new System.Drawing.Size(239, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += new System.EventHandler(this.buttonSales_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(118, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(563, 266);
            this.resultsSearch.TabIndex = 13;
            // 
            // lettersWhats
            // 
            this.lettersWhats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.lettersWhats.Location = new System.Drawing.Point(10, 360);
            this.lettersWhats.Name = "lettersWhats";
            this.lettersWhats.Size = new System.Drawing.Size(780, 240);
            this.lettersWhats.TabIndex = 14;
            // 
            // whatSearch
            // 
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
            // 
            // btnDash
            // 
            this.btnDash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.btnDash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnDash.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnDash.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnDash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnDash.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnDash.Location = new System.Drawing.Point(10, 202);
            this.btnDash.Name = "btnDash";
            this.btnDash.PressedColor = System.Drawing.Color.DarkGray;
            this.btnDash.Ptr = 590;
            this.btnDash.Size = new System.Drawing.Size(61, 36);
            this.btnDash.TabIndex = 14;
            this.btnDash.TabStop = false;
            this.btnDash.Text = "-";
            this.btnDash.TextDisplay = "-";
            this.btnDash.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // btnSlash
            // 
            this.btnSlash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.btnSlash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSlash.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSlash.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSlash.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSlash.Location = new System.Drawing.Point(10, 238);
            this.btnSlash.Name = "btnSlash";
            this.btnSlash.PressedColor = System.Drawing.Color.DarkGray;
            this.btnSlash.Ptr = 590;
            this.btnSlash.Size = new System.Drawing.Size(61, 36);
            this.btnSlash.TabIndex = 15;
            this.btnSlash.TabStop = false;
            this.btnSlash.Text = "-";
            this.btnSlash.TextDisplay = "/";
            this.btnSlash.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // btnSlashBack
            // 
            this.btnSlashBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.btnSlashBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSlashBack.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSlashBack.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSlashBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSlashBack.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSlashBack.Location = new System.Drawing.Point(10, 274);
            this.btnSlashBack.Name = "btnSlashBack";
            this.btnSlashBack.PressedColor = System.Drawing.Color.DarkGray;
            this.btnSlashBack.Ptr = 590;
            this.btnSlashBack.Size = new System.Drawing.Size(61, 36);
            this.btnSlashBack.TabIndex = 16;
            this.btnSlashBack.TabStop = false;
            this.btnSlashBack.Text = "-";
            this.btnSlashBack.TextDisplay = "\\";
            this.btnSlashBack.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // PredefinedListTextBoxInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnSlashBack);
            this.Controls.Add(this.btnSlash);
            this.Controls.Add(this.btnDash);
            this.Controls.Add(this.whatSearch);
            this.Controls.Add(this.lettersWhats);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.buttonEnd);
            this.Name = "PredefinedListTextBoxInput";
            this.Text = "PredefinedListTextBoxInput";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Unlike the other key handlers, this one does not check Ptr.
        /// </summary>
        protected override bool OnBoard()
        {

            if (lettersWhats.Visible)
                lettersWhats.OnBoard();
            return true;
        }

        protected override bool OnDelete()
        {

            // Keys are forwarded only when Ptr is 0 and the letters control is visible; every
            // handler returns true whether or not it forwarded the key.
            if (Ptr == 0 && lettersWhats.Visible)
                lettersWhats.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if (Ptr == 0 && lettersWhats.Visible)
                lettersWhats.OnDigit(digit);
            return true;
        }

        protected override bool OnEnter()
        {
            if (Ptr == 0 && lettersWhats.Visible)
                lettersWhats.OnEnter();
            return true;
        }

        protected override bool OnEscape()
        {
            if (Ptr == 0)
                buttonEnd_Clicked(null, null);
            return true;
        }

        protected override bool OnLetter(char letter)
        {
            if (Ptr == 0 && lettersWhats.Visible)
                lettersWhats.OnLetter(letter);
            return true;
        }

        protected override bool OnSpace()
        {
            if (Ptr == 0 && lettersWhats.Visible)
                lettersWhats.OnSpace();
            return true;
        }

        protected override bool OnSpecial(char character)
        {
            // Only dash, slash and backslash are passed on, each sent as a text packet.
            if (Ptr == 0 && lettersWhats.Visible && IsSpecialCharAllowed(character))
                lettersWhats.OnPacket(character.ToString());
            return true;
        }

        private bool IsSpecialCharAllowed(char character)
        {
            if (character.ToString() == "-" || character.ToString() == "/" || character.ToString() == "\\")
            {
                return true;
            }
            return false;
        }

        protected override bool OnArrow(Keys keys)
        {
            // Arrow keys always move the selection in the results list, whatever Ptr is.
            resultsSearch.OnArrow(keys);
            return true;
        }

        protected override bool OnAlt(Keys keys)
        {
            // Alt+F8 cancels and Alt+F7 confirms; other Alt keys are ignored.
            switch (keys)
            {
                case Keys.F8:
                    OnClose();
                    break;
                case Keys.F7:
                    CashBack();

                    break;
            }

            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            OnClose();
        }

        private void buttonSales_Clicked(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            CashBack();
        }

        private void OnClose()
        {
            if (DesignMode)
                return;

            buffer = string.Empty;

            // Setting DialogResult closes a modal form, and Buffer is cleared first so the caller
            // reads an empty string.
            DialogResult = DialogResult.Cancel;
        }

        private void CashBack()
        {
            // An empty value blocks confirmation only when the input is mandatory.
            if (mandatory && string.IsNullOrEmpty(whatSearch.Buffer))
            {
                MessageAlert.Show(this, "NISTE UNELI PODATAK!");
                return;
            }

            Errors error = checkSubListInput.Validated(whatSearch.Buffer, results[resultsSearch.Current].Ptr);

            if (error != null)
            {
                MessageAlert.Show(this, "PODATAK NIJE U KOREKTNOM FORMATU!" + Environment.NewLine + error.Message);
                return;
            }

            if (mandatory)
            {
                // Selected key 10, typed text 123456789 and the format "{0}:{1}" give
                // "10:123456789".
                buffer = string.Format(this.formatString, results[resultsSearch.Current].Ptr, whatSearch.Buffer);
            }
            else
            {
                // For optional input, a blank value yields an empty Buffer rather than a string
                // such as "10:".
                buffer = string.IsNullOrEmpty(whatSearch.Buffer) ? string.Empty : string.Format(this.formatString, results[resultsSearch.Current].Ptr, whatSearch.Buffer);
            }

            // The form closes only here; after either alert above, DialogResult is left as it was
            // and the form stays open.
            DialogResult = DialogResult.OK;
        }

        public string Buffer
        {
            get
            {
                return buffer;
            }
        }

        private void whatSearch_EditsEnter(object sender, EventArgs e)
        {
            // Enter in an empty field does nothing, so the mandatory alert appears only through
            // the sales button or Alt+F7.
            if (whatSearch.Buffer.Length > 0)
            {
                CashBack();
                // Close runs only when CashBack accepted the input.
                if (DialogResult == DialogResult.OK)
                    this.Close();
            }
        }

        private void btnDash_Clicked(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            // All three symbol buttons share this handler and insert their TextDisplay, because
            // their Text is "-" on every one of them.
            ButtonText button = sender as ButtonText;
            if (button != null)
            {
                lettersWhats.OnPacket(button.TextDisplay);
            }
        }
    }
}
