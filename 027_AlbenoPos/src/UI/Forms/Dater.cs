/*
 * Collects a date for the caller and leaves it in Buffer when the form closes. Digits, Delete and
 * Enter keys go to digitsMaster while it is visible. When dateStart reports EditsEnter,
 * formatDater checks the entry and supplies a corrected date, the user confirms it, and the form
 * closes. buttonEnd and Escape instead ask the user to confirm message and store the current date
 * and time. FormatDateAddTime refuses dates after today and adds the current time of day to the
 * accepted date.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI.Forms
{
    class Dater : Base
    {
        private Albeno.Pos.UI.Controls.WhatInput whatSearch;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Digits digitsMaster;
        private Albeno.Pos.UI.Controls.Date dateStart;

        private System.ComponentModel.Container components = null;
	    private IFormatDater formatDater;

        private string
            message,
            header;

        /// <summary>
        /// The constructor replaces two designer values: whatSearch's MinLength and MaxLength
        /// become 0 and 20 instead of 2 and 30. It also links digitsMaster to dateStart through
        /// Owner.
        /// </summary>
        public Dater(IFormatDater formatDater, string message, string header)	
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.digitsMaster.Visible                  	= true;

            this.whatSearch.MinLength		   			= 0;
            this.whatSearch.MaxLength        			= 20;

            this.dateStart.Master            			= true;
            this.digitsMaster.Owner          			= dateStart;

            this.formatDater                            = formatDater;
            this.message                           	    = message;
            this.header                                 = header;
        }

        #region Code generated from Windows Form Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
            this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
            this.dateStart = new Albeno.Pos.UI.Controls.Date();
            
            this.SuspendLayout();
            ////
            //// whatSearch
            //// 
            this.whatSearch.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.whatSearch.Location = new System.Drawing.Point(1, 39);
            this.whatSearch.MarkerLength = 0;
            this.whatSearch.MaxLength = 30;
            this.whatSearch.MinLength = 2;
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new System.Drawing.Size(799, 40);
            this.whatSearch.TabIndex = 10;
            //// 
            //// digitsMaster
            //// 
            this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsMaster.Location = new System.Drawing.Point(280, 359);
            this.digitsMaster.Name = "digitsMaster";
            this.digitsMaster.Size = new System.Drawing.Size(240, 240);
            this.digitsMaster.TabIndex = 12;
            //// 
            //// buttonEnd
            //// 
            this.buttonEnd.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(647, 3);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(149, 33);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            //// 
            //// dateStart
            //// 
            this.dateStart.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.dateStart.Location = new System.Drawing.Point(0, 39);
            this.dateStart.Name = "dateStart";
            this.dateStart.Ptr = 136;
            this.dateStart.Size = new System.Drawing.Size(800, 40);
            this.dateStart.TabIndex = 18;
            this.dateStart.EditsEnter += new System.EventHandler(this.dateStart_EditsEnter);

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.digitsMaster);
            this.Controls.Add(this.dateStart);
            this.Controls.Add(this.buttonEnd);
            this.Controls.Add(this.whatSearch);
            this.Name = "Dater";
            this.ResumeLayout(false);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// In the designer this handler returns at once. Validator has to run before
        /// formatDater.Buffer is read, because Validator is what fills that buffer.
        /// </summary>
        private void dateStart_EditsEnter(object sender, EventArgs e)
        {			
            if (this.DesignMode) return;
			
            /// <summary>
            /// 1.Provjera i ispravka datuma
            /// </summary>
            Errors errors = this.formatDater.Validator(this.dateStart.Buffer);
            // A non-null Errors means the date is rejected. The message is shown, Buffer keeps its
            // old value and the form stays open.
            if (errors != null)
            {
                MessageAlert.Show(this, errors.Message);
                return;
            } // if

            /// <summary>
            /// 3.Ispravljeni datetume za vracanje na poziv
            /// </summary>
            this.Buffer = this.formatDater.Buffer;

            // The confirmation shows the header and the corrected date as dd.MM.yyyy. Buffer has
            // already been set at this point, so declining does not restore its old value.
            if (!Permit.Show(this, header + Environment.NewLine + Converter.Convert2DatumShort(Buffer).ToString("dd.MM.yyyy"), "Nastaviti?"))
            {
                /// <summary>
                /// 4.Reset unesenog i nastavak petlje
                /// </summary>
                this.dateStart.OnDelete();
                // OnDelete clears dateStart, so the user can enter another date without the form
                // closing.
                return;
            } // if

            /// <summary>
            /// 5.Daje se na raspolaganje ispravljeni datetime kao povrat radnje koja se obavlja
            /// </summary>
            this.Close();
        }
        #endregion

        #region Functions

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // This draws a red strip 37 pixels high across the top of the form, with the header
            // centred on it in white.
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, this.Width - 1, 37);
            e.Graphics.DrawString(this.header, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, this.Width - 2, 42), Albeno.Pos.UI.Graphics.Formats.Center);
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) return;

            if (!Permit.Show(this, this.message, "Nastaviti?"))
            {
                return;
            } // if

			// This path stores the current date and time, whatever the user typed into dateStart.
			this.Buffer = DateTime.Now;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            } // if

            base.Dispose(disposing);
        }

        /// <summary>
        /// The keypad handlers forward a key only while digitsMaster is visible, and each one
        /// returns true.
        /// </summary>
        protected override bool OnDelete()
        {
            if (this.digitsMaster.Visible)
            {
                this.digitsMaster.OnDelete();
            } // if

            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if (this.digitsMaster.Visible)
            {
                this.digitsMaster.OnDigit(digit);
            } // if

            return true;
        }

        protected override bool OnEnter()
        {
            if (this.digitsMaster.Visible)
            {
                this.digitsMaster.OnEnter();
            } // if

            return true;
        }

        protected override bool OnEscape()
        {
            // Escape runs the same confirmation as buttonEnd, so the form can only close after the
            // user agrees.
            this.buttonEnd_Clicked(null, null);

            return true;
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public DateTime Buffer
        {
            // The caller reads Buffer after Close. Only dateStart_EditsEnter and buttonEnd_Clicked
            // set it.
            get;
            set;
        }
        #endregion

    } // ~

    class FormatDateAddTime : IFormatDater
    {
        public Errors Validator(DateTime input)
        {
            DateTime now = DateTime.Now;

            if (input > Converter.Convert2DatumShort(now))
            {
                return new Errors("Datum ne može biti u budućnosti.");
            } // if

            // Only whole hours, minutes and seconds are used, so milliseconds are dropped. For
            // example, a midnight input checked at 14:25:07.300 gives a buffer of that date at
            // 14:25:07.
            TimeSpan ts = new TimeSpan(0, now.Hour, now.Minute, now.Second);
            this.buffer = input.Add(ts);

            return null;
        }

        /// <summary>
        /// When Validator returns an error, buffer keeps the value from the last successful call.
        /// </summary>
        private DateTime buffer;
        public DateTime Buffer
        {
            get
            {
                return this.buffer;
            }
        }
    }

} // ~
