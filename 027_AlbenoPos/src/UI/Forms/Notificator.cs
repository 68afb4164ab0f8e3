/*
 * Shows a borderless, top-most notice that centres itself on the primary screen's working area and
 * closes itself when its timer fires. The display time and the two texts are read from fields at
 * load and paint time, so callers set the properties before showing the form. OnPaint draws the
 * whole surface itself: a red title strip, the heading, an optional white message band and a
 * border.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Albeno.Pos.UI.Forms
{
	using Albeno.Pos.UI.Graphics;

	internal class Notificator : TransDialog
	{
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The timer only gets this value in Notification_Load, so a change made after the form has
        /// loaded does not affect the running timer.
        /// </summary>
        private int kolikoMiliSekundiPrikazDialoga = 3000;

        private string textZaglavlje = "Obaveštenje";
        private string textPoruka =    "Štampanje je preuzeo servis za štampu !";
        private int porukaTextAlign = 2;

		public Notificator() : base(true)
		{
			InitializeComponent();
		}

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Notificator
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.DimGray;
            this.ClientSize = new System.Drawing.Size(480, 140);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Notificator";
            this.Text = "...";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Notification_Load);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       
        private void Notification_Load(object sender, EventArgs e)
        {
            int w, h;
            Rectangle r;
            // Worked example: for a 1920x1040 working area and the 480x140 form, Left = 960 - 240
            // = 720 and Top = 520 - 70 = 450.
            r = Screen.PrimaryScreen.WorkingArea;
            w = r.Width / 2;
            h = Screen.PrimaryScreen.WorkingArea.Height / 2;

            this.Left = w - (this.Width/2);
            this.Top = h - (this.Height/2);

            // The interval is set before the timer is enabled, so the first tick already uses the
            // configured delay instead of the designer's 3000.
            timer1.Interval = KolikoMiliSekundiPrikazDialoga;
            timer1.Enabled = true;
        }

        public int KolikoMiliSekundiPrikazDialoga
        {
            get { return kolikoMiliSekundiPrikazDialoga; }
            set { kolikoMiliSekundiPrikazDialoga = value; }
        }

        public string TextZaglavlje
        {
            get
            {
                return textZaglavlje;
            }
            set { textZaglavlje = value; }
        }

        public string TextPoruka
        {
            get { return textPoruka; }
            set { textPoruka = value; }
        }

        public int PorukaTextAlign
        {
            get { return porukaTextAlign; }
            set { porukaTextAlign = value; }
        }

		/// <summary>
		/// The first tick closes the form, so the notice is shown once for one interval.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Colors.GrayLight);

			// Red 22-pixel strip across the top; its caption is drawn inside the 1..21 band so it
			// stays within the strip.
			e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 22);
			e.Graphics.DrawString(Strings.List[3], Fonts.Bold8, Brushes.White, new RectangleF(1, 1, Width-2, 20), Formats.Center);

		   //prikazuje tekst 

            if (textPoruka != null)
            {
            
                    // The heading gets the space between the strip and the 58-pixel message band
                    // (Height - 24 - 58); at the designer height of 140 that is 58 pixels.
                    e.Graphics.DrawString(textZaglavlje, Fonts.Bold8, Brushes.Black, new RectangleF(1, 1 + 22, Width - 2, Height - 24 - 58), Formats.CenterEllipsisWrap);
                    e.Graphics.FillRectangle(Brushes.White, 0, Height - 58, Width, 58);
                    e.Graphics.DrawString(textPoruka, Fonts.Bold8, Brushes.Red, new RectangleF(1, 0 + Height - 56, Width - 2, 56), Formats.CenterEllipsisWrap);
            }
            else
            {
                // With no message text, the heading may use the whole area below the strip.
                e.Graphics.DrawString(textZaglavlje, Fonts.Bold8, Brushes.Black, new RectangleF(1, 1 + 22, Width - 2, Height - 24), Formats.CenterEllipsisWrap);
            }

			// The border is drawn last so no fill covers it; Width-1 and Height-1 keep the right
			// and bottom edges inside the client area.
			e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width-1, Height-1);
		}
	}
}
