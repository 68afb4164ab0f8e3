/*
 * Collects four free-text values one after another through an on-screen keyboard and hands them
 * back joined by commas. The form steps IdHeader from 586 through 589. That number picks the
 * header string from Strings.List, the field the next Enter in whatSearch fills, and the orange
 * summary row OnPaint draws under the input. Each accepted entry rebuilds the public Buffer,
 * clears the keyboard pad and advances the step, and the form closes after the fourth. The back
 * button or Left/PageUp steps back and clears the field being returned to, while the end button or
 * Escape closes with Buffer emptied.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using System.Collections.Generic;
using System.Drawing;

namespace Albeno.Pos.UI.Forms
{
    internal class TextBoxInputLetterNumeric : Albeno.Pos.UI.Forms.Base
    {
        private Albeno.Pos.Hosts.Host Host;
        public Albeno.Pos.Search.Result Result;
        private bool _Records = true;
        /// <summary>
        /// Current step, 586 to 589 while entering; it doubles as the Strings.List index for the
        /// header and the row labels, and reaches 590 after the last entry, when no header is
        /// drawn.
        /// </summary>
        private int IdHeader = 586;
        private Albeno.Pos.UI.Controls.WhatInput whatSearch;
        private Albeno.Pos.UI.Controls.Letters lettersWhats;
        private System.Windows.Forms.Panel panelWhats;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Digits digitsMaster;
        private Albeno.Pos.UI.Controls.Button btnLeft;
        /// <summary>
        /// The four captured values must stay non-null because OnPaint reads their Length and the
        /// Buffer join uses them directly; string.Empty marks a step not yet filled.
        /// </summary>
        private string imePrezime = string.Empty;
        private string adresa = string.Empty;
        private string grad = string.Empty;
        private string komentar = string.Empty;
        /// <summary>
        /// Starts on the letters pad bound to whatSearch with back disabled, and replaces the
        /// designer's length limits of 2 to 30 with 0 to 65.
        /// </summary>
        public TextBoxInputLetterNumeric()
        {
            InitializeComponent();
            this.digitsMaster.Visible = false;
            this.lettersWhats.Owner = whatSearch;

            btnLeft.Enabled = false;
            whatSearch.MinLength = 0;

            whatSearch.MaxLength = 65;
        }


        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
            this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
            this.panelWhats = new System.Windows.Forms.Panel();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.btnLeft = new Albeno.Pos.UI.Controls.Button();
            this.panelWhats.SuspendLayout();
            this.SuspendLayout();
            // 
            // whatSearch
            // 
            this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.whatSearch.Location = new System.Drawing.Point(1, 39);
            this.whatSearch.MaxLength = 30;
            this.whatSearch.MinLength = 2;
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(798, 40);
            this.whatSearch.TabIndex = 10;
            this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
            // 
            // lettersWhats
            // 
            this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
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
            this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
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
            this.btnLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLeft.Location = new System.Drawing.Point(1, 1);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.btnLeft.Ptr = 590;
            this.btnLeft.Size = new System.Drawing.Size(56, 37);
            this.btnLeft.TabIndex = 13;
            this.btnLeft.Clicked += new System.EventHandler(this.btnLeft_Clicked);
            // 
            // TextBoxInputLetterNumeric
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.panelWhats);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.whatSearch);
            this.Name = "TextBoxInputLetterNumeric";
            this.panelWhats.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        protected override void OnPaint(PaintEventArgs e)
        {
            // Red header band over the top 37 px, the same height as the two buttons placed at y
            // 1.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, this.Width - 1, 37);

            // Only the left offset differs per step; at 800 px wide the header text starts at x
            // 340, 365, 365 or 380.
            if (IdHeader == 586)
                e.Graphics.DrawString(Strings.List[IdHeader], Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(this.Width / 2f - 60, 7, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
            else if (IdHeader == 587)
                e.Graphics.DrawString(Strings.List[IdHeader], Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(this.Width / 2f - 35, 7, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
            else if (IdHeader == 588)
                e.Graphics.DrawString(Strings.List[IdHeader], Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(this.Width / 2f - 35, 7, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
            else if (IdHeader == 589)
                e.Graphics.DrawString(Strings.List[IdHeader], Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(this.Width / 2f - 20, 7, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);

            // Summary rows start just under the input box: with the designer's location 39 and
            // height 40, y is 80, and each later non-empty field moves down 35, so three filled
            // fields sit at 80, 115 and 150.
            int y = whatSearch.Location.Y + whatSearch.Height + 1;
            if (imePrezime.Length > 0)
            {
                e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Orange, 1, y, this.Width - 1, 34);
                e.Graphics.DrawString(Strings.List[586] + ":", Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(100, y + 6, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawString(imePrezime, Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(300, y + 6, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 1, y, this.Width - 1, 33);
            }
            if (adresa.Length > 0)
            {
                y = y + 35;
                e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Orange, 1, y, this.Width - 1, 34);
                e.Graphics.DrawString(Strings.List[587] + ":", Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(100, y + 6, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawString(adresa, Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(300, y + 6, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 1, y, this.Width - 1, 33);
            }
            if (grad.Length > 0)
            {

                y = y + 35;
                e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Orange, 1, y, this.Width - 1, 34);
                e.Graphics.DrawString(Strings.List[588] + ":", Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(100, y + 6, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawString(grad, Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(300, y + 6, this.Width - 2, 35), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 1, y, this.Width - 1, 33);
            }

            if (komentar.Length > 0)
            {
                y = y + 35;
                e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Orange, 1, y, this.Width - 1, 34);
                // The comment row gets a 220 px high layout box so longer text can wrap, though
                // the filled band is still 34 px.
                e.Graphics.DrawString(Strings.List[589] + ":", Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(100, y + 6, this.Width - 100, 220), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawString(komentar, Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(300, y + 6, this.Width - 100, 220), Graphics.Formats.TopLeftEllipsisWrap);
                e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 1, y, this.Width - 1, 33);
            }
        }


        private void buttonEnd_Clicked(object sender, System.EventArgs e)
        {
            // Buffer is cleared after Close, so a caller reading it once the form is gone gets an
            // empty string rather than the partial join.
            Close();
            Buffer = string.Empty;
        }

        private void whatSearch_EditsEnter(object sender, System.EventArgs e)
        {
            // An empty entry stores nothing and only repaints, so the step does not advance.
            if (whatSearch.Buffer.Length > 0)
            {
                if (IdHeader == 586) imePrezime = whatSearch.Buffer;
                else if (IdHeader == 587) adresa = whatSearch.Buffer;
                else if (IdHeader == 588) grad = whatSearch.Buffer;
                else if (IdHeader == 589) komentar = whatSearch.Buffer;
                else Close();
                // Rebuilt on every accepted entry with all four slots; after the first step with
                // input A it reads "A,,,".
                Buffer = imePrezime + "," + adresa + "," + grad + "," + komentar;
                if (lettersWhats.Visible) lettersWhats.OnDelete();
                if (digitsMaster.Visible) digitsMaster.OnDelete();
                // After the fourth value the form closes, but IdHeader still increments to 590 on
                // the next line.
                if (IdHeader == 589) Close();
                IdHeader++;
                // The back button becomes usable from the second step onward.
                if (IdHeader > 586) btnLeft.Enabled = true;
                else btnLeft.Enabled = false;
            }
            this.Invalidate();

        }

        /// <summary>
        /// Disposes the component container when called from code, then defers to the base Dispose.
        /// </summary>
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


        #endregion

        #region Protected & private methods
        private System.ComponentModel.Container components = null;




        /// <summary>
        /// Forwarded only to the letters pad; the digits pad gets no board call here.
        /// </summary>
        protected override bool OnBoard()
        {
            if (lettersWhats.Visible) lettersWhats.OnBoard();
            return true;
        }



        protected override bool OnDelete()
        {
            // Key input reaches the pads only while Ptr is 0, yet every handler here reports the
            // key as handled either way.
            if (Ptr == 0)
            {
                if (lettersWhats.Visible) lettersWhats.OnDelete();
                if (digitsMaster.Visible) digitsMaster.OnDelete();
            }
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible) lettersWhats.OnDigit(digit);
                if (digitsMaster.Visible) digitsMaster.OnDigit(digit);
            }

            return true;
        }

        protected override bool OnEnter()
        {
            if (Ptr == 0)
            {
                if (lettersWhats.Visible) lettersWhats.OnEnter();
                if (digitsMaster.Visible) digitsMaster.OnEnter();
            }
            return true;
        }

        protected override bool OnEscape()
        {
            // Escape ends the form the same way as the end button, leaving Buffer empty.
            if (Ptr == 0) buttonEnd_Clicked(null, null);
            return true;
        }

        protected override bool OnLetter(char letter)
        {
            if (Ptr == 0)
                if (lettersWhats.Visible)
                    lettersWhats.OnLetter(letter);
            return true;
        }

        protected override bool OnArrow(Keys keys)
        {

            // Left and PageUp both act as the back button; every other key returns false.
            switch (keys)
            {
                case Keys.Left: btnLeft_Clicked(null, null); return true;
                case Keys.PageUp: btnLeft_Clicked(null, null); return true;
            }
            return false;
        }

        protected override bool OnSpace()
        {
            // Space goes only to the letters pad.
            if (Ptr == 0)
                if (lettersWhats.Visible)
                    lettersWhats.OnSpace();

            return true;
        }


        #endregion


        #region Properties
        /// <summary>
        /// Result of the form: the four fields joined with commas, or empty after the end button or
        /// Escape; it stays null until one of those paths sets it.
        /// </summary>
        [Browsable(false)]
        public string Buffer { get; set; }
        #endregion

        private void btnLeft_Clicked(object sender, System.EventArgs e)
        {
            // On the first step there is nothing to go back to.
            if (IdHeader == 586) return;
            IdHeader--;
            // Only the field of the step being returned to is cleared; Buffer is not rebuilt here,
            // so it keeps that value until the next accepted entry.
            if (IdHeader == 586) imePrezime = string.Empty;
            if (IdHeader == 587) adresa = string.Empty;
            if (IdHeader == 588) grad = string.Empty;
            if (IdHeader == 589) komentar = string.Empty;

            // Clears whatever is typed on the pad before switching pads.
            if (lettersWhats.Visible) lettersWhats.OnDelete();
            if (digitsMaster.Visible) digitsMaster.OnDelete();

            // Always returns to the letters pad bound to whatSearch, whichever pad was showing.
            lettersWhats.Visible = true;
            digitsMaster.Visible = false;
            this.lettersWhats.Owner = whatSearch;
            this.Invalidate();
        }





    }
}
