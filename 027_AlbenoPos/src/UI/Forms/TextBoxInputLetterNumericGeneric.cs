/*
 * A full-screen on-screen keyboard form that collects a series of text entries one at a time. Each
 * entry's header and stored text come from the dictionary of an ITextBoxInputUtil. The constructor
 * chooses the letter keyboard or the digit pad by InputKeyboardType and attaches it to the shared
 * input line whatSearch, and hardware key overrides forward keys to whichever pad is visible. Each
 * Enter in whatSearch stores the typed text in the current entry, advances IdHeader and repaints,
 * so OnPaint lists the entries filled so far. After the last entry, the combined buffer passes
 * through the ITextBoxBufferAddOn and the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    internal class TextBoxInputLetterNumericGeneric : Base
    {
        #region Private members
        /// <summary>
        /// The hosts.
        /// </summary>
        Host Host;

        /// <summary>
        /// Sve o rezultatu pretrage nakon izlaska iz forme.
        /// </summary>
        public Result               Result;

        /// <summary>
        /// Input line that receives characters from whichever pad has it as Owner; its EditsEnter
        /// event drives the move to the next entry.
        /// </summary>
        private WhatInput           whatSearch;

        private Letters             lettersWhats;


        private System.Windows.Forms.Panel panelWhats;

        private Albeno.Pos.UI.Controls.Button buttonEnd;

        private Albeno.Pos.UI.Controls.Digits digitsMaster;
        
        /// <summary>
        /// Index into GetDictionary of the entry being typed; starts at 0, rises on Enter and falls
        /// on the back button, and can reach Count after the last entry, which is why every indexed
        /// read checks it against Count first.
        /// </summary>
        private int                 IdHeader;
        private ITextBoxInputUtil textBoxInputUtil;
        private Albeno.Pos.UI.Controls.Button btnLeft;
        private Albeno.Pos.UI.Controls.ButtonText btnDash;
        private Albeno.Pos.UI.Controls.ButtonText btnSlash;
        private Albeno.Pos.UI.Controls.ButtonText btnSlashBack;
        private ITextBoxBufferAddOn textBoxBufferAddOn;
        private System.ComponentModel.Container components;
        #endregion
        /// <summary>
        /// Chains to the main constructor with a TextBoxBufferAddNone as the add-on.
        /// </summary>
        public TextBoxInputLetterNumericGeneric(ITextBoxInputUtil textBoxInputUtil) : this(textBoxInputUtil, new TextBoxBufferAddNone())
        {
        }

        #region Public members
        private bool _Records=true;
        public TextBoxInputLetterNumericGeneric(ITextBoxInputUtil textBoxInputUtil, ITextBoxBufferAddOn textBoxBufferAddOn)
        {
            // InitializeComponent sets whatSearch to MinLength 2 and MaxLength 30, so it must run
            // before the branches below override those to 0 and 65.
            this.InitializeComponent();

            // Configuration
            if (textBoxInputUtil.InputKeyboardType == TextBoxInputKeyboardType.AlphaNumericSpecial ||
                textBoxInputUtil.InputKeyboardType == TextBoxInputKeyboardType.AlphaNumeric)
            {
                digitsMaster.Visible = false;
                // Makes the letter keyboard type into whatSearch; the Numeric branch does the same
                // for the digit pad.
                lettersWhats.Owner = whatSearch;
                // Stepping back is disabled at the first entry because there is nothing before it.
                this.btnLeft.Enabled = false;
                whatSearch.MinLength = 0;
                whatSearch.MaxLength = 65;

                this.textBoxInputUtil = textBoxInputUtil;

                this.btnDash.FontDisplay = Albeno.Pos.UI.Graphics.Fonts.Bold14;
                this.btnSlash.FontDisplay = Albeno.Pos.UI.Graphics.Fonts.Bold14;
                this.btnSlashBack.FontDisplay = Albeno.Pos.UI.Graphics.Fonts.Bold14;
            }

            if (textBoxInputUtil.InputKeyboardType == TextBoxInputKeyboardType.Numeric)
            {
                lettersWhats.Visible = false;
                digitsMaster.Owner = whatSearch;
                this.btnLeft.Enabled = false;
                whatSearch.MinLength = 0;
                whatSearch.MaxLength = 65;

                this.textBoxInputUtil = textBoxInputUtil;
            }

            if (textBoxInputUtil.InputKeyboardType == TextBoxInputKeyboardType.AlphaNumeric ||
                textBoxInputUtil.InputKeyboardType == TextBoxInputKeyboardType.Numeric)
            {
                // The dash, slash and backslash buttons remain visible only for
                // AlphaNumericSpecial.
                this.btnDash.Visible = this.btnSlash.Visible = this.btnSlashBack.Visible = false;
            }


            this.textBoxBufferAddOn = textBoxBufferAddOn;
        }
        #endregion

        #region Initialize Components
        /// <summary>
        /// Initialize Components.
        /// </summary>
        private void InitializeComponent()
        {
            this.whatSearch = new WhatInput();
            this.lettersWhats = new Letters();
            this.panelWhats = new System.Windows.Forms.Panel();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.btnLeft = new Albeno.Pos.UI.Controls.Button();
            this.btnDash = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSlash = new Albeno.Pos.UI.Controls.ButtonText();
            this.btnSlashBack = new Albeno.Pos.UI.Controls.ButtonText();
            this.panelWhats.SuspendLayout();
            this.SuspendLayout();
            // 
            // whatSearch
            // 
            this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.whatSearch.Location = new System.Drawing.Point(1, 39);
            this.whatSearch.MarkerLength = 0;
            this.whatSearch.MaxLength = 30;
            this.whatSearch.MinLength = 2;
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(798, 40);
            this.whatSearch.TabIndex = 10;
            this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
            // 
            // lettersWhats
            // 
            this.lettersWhats.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
            this.lettersWhats.Location = new System.Drawing.Point(10, 11);
            this.lettersWhats.Name = "lettersWhats";
            this.lettersWhats.Size = new System.Drawing.Size(780, 240);
            this.lettersWhats.TabIndex = 0;
            // 
            // panelWhats
            // 
            this.panelWhats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelWhats.Controls.Add(this.digitsMaster);
            this.panelWhats.Controls.Add(this.lettersWhats);
            this.panelWhats.Location = new System.Drawing.Point(0, 348);
            this.panelWhats.Name = "panelWhats";
            this.panelWhats.Size = new System.Drawing.Size(800, 251);
            this.panelWhats.TabIndex = 12;
            // 
            // digitsMaster
            // 
            this.digitsMaster.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.digitsMaster.Location = new System.Drawing.Point(280, 11);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 12;
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(699, 1);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 130;
            this.buttonEnd.Size = new System.Drawing.Size(100, 37);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // btnLeft
            // 
            this.btnLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnLeft.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnLeft.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLeft.Location = new System.Drawing.Point(1, 1);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.btnLeft.Ptr = 590;
            this.btnLeft.Size = new System.Drawing.Size(56, 37);
            this.btnLeft.TabIndex = 13;
            this.btnLeft.Clicked += new System.EventHandler(this.btnLeft_Clicked);
            // 
            // btnDash
            // 
            this.btnDash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnDash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnDash.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnDash.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnDash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnDash.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnDash.Location = new System.Drawing.Point(10, 312);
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
            this.btnSlash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnSlash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSlash.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSlash.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSlash.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSlash.Location = new System.Drawing.Point(71, 312);
            this.btnSlash.Name = "btnSlash";
            this.btnSlash.PressedColor = System.Drawing.Color.DarkGray;
            this.btnSlash.Ptr = 590;
            this.btnSlash.Size = new System.Drawing.Size(59, 36);
            this.btnSlash.TabIndex = 15;
            this.btnSlash.TabStop = false;
            this.btnSlash.Text = "-";
            this.btnSlash.TextDisplay = "/";
            this.btnSlash.Clicked += new System.EventHandler(this.btnDash_Clicked);
            // 
            // btnSlashBack
            // 
            this.btnSlashBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.btnSlashBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnSlashBack.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.btnSlashBack.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.btnSlashBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSlashBack.FontDisplay = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnSlashBack.Location = new System.Drawing.Point(130, 312);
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
            // TextBoxInputLetterNumericGeneric
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnSlashBack);
            this.Controls.Add(this.btnSlash);
            this.Controls.Add(this.btnDash);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.panelWhats);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.whatSearch);
            this.Name = "TextBoxInputLetterNumericGeneric";
            this.panelWhats.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Poziva se prilikom iscrtavanja ponude.
        /// </summary>
        /// <param name="e">Argumenti dogadjaja.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Red header band across the top 37 pixels, level with the end and back buttons.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red,
                1, 
                1, 
                this.Width-1, 
                37);

            // Guards the header lookup because IdHeader equals Count once the last entry has been
            // taken.
            if (IdHeader < textBoxInputUtil.GetDictionary.Count)
            {
                e.Graphics.DrawString(textBoxInputUtil.GetDictionary[IdHeader].Header, 
                Albeno.Pos.UI.Graphics.Fonts.Bold14, 
                Albeno.Pos.UI.Graphics.Brushes.White,
                new RectangleF(this.Width/2f-60,7, this.Width-2, 35), 
                Albeno.Pos.UI.Graphics.Formats.TopLeftEllipsisWrap);
            }

            // Example: whatSearch at Y 39 with height 40 gives 80, less 35 gives 45, so the first
            // filled entry is drawn at 80, the next at 115, and so on.
            int location = whatSearch.Location.Y + whatSearch.Height + 1;
            location -= 35;
            foreach(var t in textBoxInputUtil.GetDictionary)
            {
                // Empty entries take no row, so the filled rows are packed together with no gaps.
                if (t.Buffer.Length > 0)
                {
                    location += 35;

                    e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Orange, 1, location, this.Width-1, 34);
                    e.Graphics.DrawString(t.Header + ":", 
                    Albeno.Pos.UI.Graphics.Fonts.Bold14, 
                    Albeno.Pos.UI.Graphics.Brushes.Black,
                    new RectangleF(100, location + 6, this.Width-2, 35), 
                    Albeno.Pos.UI.Graphics.Formats.TopLeftEllipsisWrap);

                    e.Graphics.DrawString(t.Buffer, 
                    Albeno.Pos.UI.Graphics.Fonts.Bold14, 
                    Albeno.Pos.UI.Graphics.Brushes.Black,
                    new RectangleF(300, location + 6, this.Width- 2, 35),
                    Albeno.Pos.UI.Graphics.Formats.TopLeftEllipsisWrap);

                    e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 1, location, this.Width - 1, 33);
                }
            }
        }

        /// <summary>
        /// Obrada zavrsetka unosa kataloskog broja.
        /// </summary>
        /// <param name="sender">Posiljaoc.</param>
        /// <param name="e">Argumenti dogadjaja.</param>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            // Buffer is emptied so a caller reading it after the form closes gets an empty string
            // rather than partial input.
            this.Close();
            this.Buffer = string.Empty;
        }


        private void whatSearch_EditsEnter(object sender, EventArgs e)
        {
            // Empty input is ignored apart from the repaint.
            if (whatSearch.Buffer.Length > 0)
            {
                if (IdHeader < textBoxInputUtil.GetDictionary.Count)
                {
                    textBoxInputUtil.GetDictionary[IdHeader].Buffer = whatSearch.Buffer;
                }
                else
                {
                    this.Close();
                }


                // Rebuilds the form's Buffer from all entries through GetBuffer after the current
                // one is stored.
                this.Buffer = textBoxInputUtil.GetBuffer();
                // Sends the visible pad the same delete call the Delete key forwards, before the
                // next entry starts.
                if (lettersWhats.Visible == true) lettersWhats.OnDelete();
                if (digitsMaster.Visible == true) digitsMaster.OnDelete();

                // Last entry reached: with Count 3 this fires when IdHeader is 2, wraps the
                // buffer, reports any error and closes; IdHeader still rises to 3 below.
                if (IdHeader == textBoxInputUtil.GetDictionary.Count - 1)
                {
                    
                    this.Buffer = textBoxBufferAddOn.WrapText(this.Buffer);

                    // An error is only shown; the form closes either way.
                    if (textBoxBufferAddOn.CheckErrors != null)
                    {
                        MessageAlert.Show(this, textBoxBufferAddOn.CheckErrors.Message);
                    }

                    this.Close();
                }

                IdHeader++;

                // Enables stepping back once the form is past the first entry.
                if (IdHeader > 0)
                {
                    this.btnLeft.Enabled = true;
                }
                else
                {
                    this.btnLeft.Enabled = false;
                }

            }
            this.Invalidate();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">If true this method disposes resources allocated inside.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are freed only on an explicit dispose, then the base form finishes
            // the work.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Map Key Events
        /// <summary>
        /// Identifikovanje obrade tastera za tastaturu.
        /// </summary>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnBoard()
        {
            // Forwarded only to the letter keyboard and without the Ptr check the other keys use.
            if (this.lettersWhats.Visible == true) this.lettersWhats.OnBoard();

            return true;
        }

        /// <summary>
        /// Identifikovanje obrade tastera za brisanje.
        /// </summary>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnDelete()
        {
            // Keys are forwarded to the pads only while Ptr is 0; otherwise they are still
            // reported as handled.
            if (Ptr == 0)
            {
                if (this.lettersWhats.Visible == true) this.lettersWhats.OnDelete();
                if (this.digitsMaster.Visible == true) this.digitsMaster.OnDelete();
            }

            return true;
        }

        /// <summary>
        /// Identifikovanje obrade cifara.
        /// </summary>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnDigit(char digit)
        {
            if (Ptr == 0)
            {
                if (this.lettersWhats.Visible == true) this.lettersWhats.OnDigit(digit); 
                if (this.digitsMaster.Visible == true) this.digitsMaster.OnDigit(digit);
            }

            return true;
        }

        /// <summary>
        /// Identifikovanje obrade tastera za potvrdu.
        /// </summary>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnEnter()
        {
            if (Ptr == 0)
            {
                if (this.lettersWhats.Visible == true) this.lettersWhats.OnEnter(); 
                if (this.digitsMaster.Visible == true) this.digitsMaster.OnEnter();
            }

            return true;
        }

        /// <summary>
        /// Identifikovanje obrade tastera za izlaz.
        /// </summary>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnEscape()
        {
            if (Ptr == 0)
            {
                // Escape behaves exactly like the end button, clearing Buffer and closing.
                buttonEnd_Clicked(null, null);
            }

            return true;
        }

        /// <summary>
        /// Identifikovanje obrade slova.
        /// </summary>
        /// <param name="letter">Slovo.</param>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnLetter(char letter)
        {
            if (Ptr == 0)
            {
                if (this.lettersWhats.Visible == true) this.lettersWhats.OnLetter(letter);
            }

            return true;
        }

        /// <summary>
        /// Prepoznavanje da je pritisnut specijalizovan znak.
        /// </summary>
        /// <param name="character">Specijalizovan znak.</param>
        /// <returns>Da li je znak bio obradjen.</returns>
        protected override bool OnSpecial(char character)
        {
            // Only dash, slash and backslash are passed on, and only when the letter keyboard is
            // showing.
            if ((Ptr == 0) && (this.lettersWhats.Visible) && (IsSpecialCharAllowed(character)))
            {
                this.lettersWhats.OnPacket(character.ToString());
            }
            return true;
        }

        private bool IsSpecialCharAllowed(char character)
        {
            if (character.ToString() == "-" || character.ToString() == "/" || character.ToString() == "\\")
                return true;

            return false;
        }

        /// <summary>
        /// Obrada strelice.
        /// </summary>
        /// <param name="keys">Taster.</param>
        /// <returns>Da li je ova forma obradila.</returns>
        protected override bool OnArrow(Keys keys)
        {
            // PageUp and Left both step back one entry; any other arrow returns false and is left
            // unhandled here.
            switch (keys)
            {
                case Keys.PageUp:
                case Keys.Left:
                    {
                        btnLeft_Clicked(null, null);

                        return true;
                    }
            }

            return false;
        }
        
        /// <summary>
        /// Identifikovanje obrade tastera za razmak.
        /// </summary>
        /// <returns>Da li je obradjena.</returns>
        protected override bool OnSpace()
        {
            if (Ptr == 0)
            {
                if (this.lettersWhats.Visible == true) this.lettersWhats.OnSpace(); 
            }

            return true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Result text for the caller: the GetBuffer output, wrapped by the add-on after the last
        /// entry, or empty after the end button.
        /// </summary>
        [Browsable(false)]
        public string Buffer { get; set; }
        #endregion

        private void btnLeft_Clicked(object sender, EventArgs e)
        {
            // Nothing to do at the first entry.
            if (this.IdHeader == 0) return;

            IdHeader--;

            // Clears the entry being returned to, so it must be typed again and drops out of the
            // painted list until then.
            if (IdHeader < textBoxInputUtil.GetDictionary.Count)
            {
                textBoxInputUtil.GetDictionary[IdHeader].Buffer = string.Empty;
            }

            this.Buffer = textBoxInputUtil.GetBuffer();
            if (lettersWhats.Visible == true) lettersWhats.OnDelete();
            if (digitsMaster.Visible == true) digitsMaster.OnDelete();

            // After stepping back the letter keyboard is shown and owns whatSearch, whatever
            // keyboard type the form was built with.
            lettersWhats.Visible = true;
            digitsMaster.Visible = false;

            lettersWhats.Owner = whatSearch;

            this.Invalidate();
        }

        /// <summary>
        /// Shared handler for the dash, slash and backslash buttons; it sends each button's
        /// TextDisplay, since their Text is "-" for all three.
        /// </summary>
        private void btnDash_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode )
                return;

            ButtonText spec = sender as ButtonText;
            
            if (spec != null)
                this.lettersWhats.OnPacket(spec.TextDisplay);
        }
    }
}
