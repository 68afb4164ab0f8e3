/*
 * Shows a borderless, topmost warning that counts down from a given number of seconds and reports
 * whether the user responded before it ran out. The constructor stores the start value and builds
 * a one-second timer, but the timer only starts once the form is shown. Each tick lowers the count
 * and repaints until it reaches zero and the form closes. A click released inside the form, or the
 * Escape key, closes it early with UserWantsToContinue set to true. Everything is custom-drawn in
 * OnPaint.
 */
namespace Albeno.Pos.UI.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	internal class CountdownMessage : Form
	{
		#region Variables
		private Timer _timer;
		/// <summary>
		/// Current count drawn in large digits. It is set from the constructor argument and lowered
		/// by one on each timer tick.
		/// </summary>
		private int _secondsRemaining;
		private string _Footer;
		private string _Header;
		/// <summary>
		/// Set by a mouse press on the form, so a release only counts as a response when the press
		/// also began here.
		/// </summary>
		private bool _Hold;
		private string _Message = "ODJAVA KASIRA USLED NEAKTIVNOSTI ZA";
		private string label = " SEKUNDI";
		private Container components;
		#endregion
		#region Properties
		/// <summary>
		/// True when the user dismissed the form by click or Escape; it stays false when the
		/// countdown runs out.
		/// </summary>
		public bool UserWantsToContinue { get; private set; }
		#endregion
		#region Form Constructor
		internal CountdownMessage(int seconds)
		{
			// User painting with double buffering, together with the empty OnPaintBackground, lets
			// OnPaint redraw the whole surface each second without flicker.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			_Header = "Upozorenje o neaktivnosti u formi";
			// This overrides the Manual start position set in InitializeComponent, so it must
			// follow that call.
			StartPosition = FormStartPosition.CenterScreen;


			
			_secondsRemaining = seconds;
			// Picks the unit word for the start value before the first paint.
			UpdateMessage();
			_timer = new Timer();
			_timer.Interval = 1000;
			_timer.Tick += new EventHandler(Timer_Tick);
		}

		void InitializeComponent()
		{
			this.SuspendLayout();
			AutoScaleBaseSize = new Size(5, 13);
			this.BackColor = Color.FromArgb(195, 194, 184);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(640, 320);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CountdownMessage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		#endregion
		#region Methods

		#region Base overrides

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

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_Hold = true;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_Hold)
			{
				// A release outside the client area, for example after dragging away, does not
				// count as a response.
				if (ClientRectangle.Contains(e.X, e.Y))
				{
					UserWantsToContinue = true;
					Close();
				}
			}
			_Hold = false;
			base.OnMouseUp(e);
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			//header
			e.Graphics.Clear(Pos.UI.Graphics.Colors.KhakiLight);
			// Layout is fixed in pixels: a 32-pixel header band, then the message, counter and
			// unit word at y 97, 148 and 225 on the 640×320 form.
			e.Graphics.FillRectangle(Pos.UI.Graphics.Brushes.Blue, 0, 0, this.Width, 32);
			
		
			e.Graphics.DrawString(_Header, Pos.UI.Graphics.Fonts.Regular14, Pos.UI.Graphics.Brushes.KhakiLight, new RectangleF(1, 7, this.Width - 2, 20), Pos.UI.Graphics.Formats.Center);
			
			//poruka kupcu
			e.Graphics.DrawString(_Message, Pos.UI.Graphics.Fonts.Bold18, Pos.UI.Graphics.Brushes.Blue, new RectangleF(1, 97, this.Width - 2, 22), Pos.UI.Graphics.Formats.CenterEllipsisWrap);

			//brojac
			e.Graphics.DrawString(_secondsRemaining.ToString("N0"), Pos.UI.Graphics.Fonts.Bold48, Pos.UI.Graphics.Brushes.Blue, new RectangleF(1, 148, this.Width - 2, 40), Pos.UI.Graphics.Formats.CenterEllipsisWrap);

			//poruka o sekundama
			e.Graphics.DrawString(label, Pos.UI.Graphics.Fonts.Bold18, Pos.UI.Graphics.Brushes.Blue, new RectangleF(1, 225, this.Width - 2, 22), Pos.UI.Graphics.Formats.CenterEllipsisWrap);

			e.Graphics.DrawRectangle(Pos.UI.Graphics.Pens.DimGray3, 0, 0, this.Width - 1, this.Height - 1);

			
			

		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// Only a key-down of Escape is handled here; other keys go on to the base processing.
			if (message.Msg == 0x100 && keys == Keys.Escape)
			{
				UserWantsToContinue = true;
				Close();
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		#endregion

		private void Timer_Tick(object sender, EventArgs e)
		{
			_secondsRemaining--;
			// The form closes in the tick that reaches zero, before any repaint, so 0 is never
			// drawn. Starting at 3 shows 3, 2, 1 and then closes. A start value of zero or less
			// still waits for one tick.
			if (_secondsRemaining <= 0)
			{
				_timer.Stop();
				UserWantsToContinue = false;
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			UpdateMessage();
		}

		private void UpdateMessage()
		{
			// Chooses the unit word by count: one form for 1, another for 2 to 4, and the default
			// for everything else, including 5 and up.
			label = " SEKUNDI";
			if (_secondsRemaining == 1)
				label = " SEKUNDU";
			if (_secondsRemaining == 4 || _secondsRemaining == 3 || _secondsRemaining == 2)
				label = " SEKUNDE";
			this.Invalidate();

		}
		
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The countdown starts only here, so time before the form is displayed is not counted.
			_timer.Start();
		}


		#endregion


	}
}
