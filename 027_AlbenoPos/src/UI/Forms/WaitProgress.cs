/*
 * Shows the same borderless, topmost wait box as the plain wait form, with a
 * ProgressBarThreadBackGround bar added at y 82 inside the footer band. The full constructor
 * stores the range, timer settings, fonts and text positions in fields and also pushes them to the
 * bar. Activate later reapplies the stored values from those fields. Activate, StartUp,
 * AddPercent, SpeedUp and CloseTheForm each run a private On* method: directly on the form's
 * thread, or through a blocking Invoke from any other thread. Each On* method swallows every
 * exception.
 */
namespace Albeno.Pos.UI.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Albeno.Pos.UI.Controls;
	using Graphics = Albeno.Pos.UI.Graphics;

	/// <summary>
	/// Summary description for WaitProgress.
	/// </summary>
	internal class WaitProgress : Form
	{
		#region Designer Elements
		private ProgressBarThreadBackGround progressBarTimer;
		private Container components;	
		#endregion
		#region Locals
		string _Footer;
		/// <summary>
		/// These fields keep the constructor arguments so that OnActivate can apply them to the bar
		/// again.
		/// </summary>
		float MaxValue;
		float MinValue;
		int ActiveTime;
		Point TimerPosition;
		Point LabelPosition;
		Font FontTimer;
		Font FontLabel;
		#endregion
		#region Constructors
		public WaitProgress(string footer)
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();
			_Footer = footer;
		}	
		/// <summary>
		/// Chaining to this(footer) runs InitializeComponent first, which creates progressBarTimer
		/// before its properties are set here.
		/// </summary>
		public WaitProgress(string footer, Point point, float maxValue, float minValue, int activeTime, Point timerPosition, Point labelPosition, Font fontTimer, Font fontLabel) : this(footer)
		{
			Location = point;

			// The bar's percentage starts at 0.
			progressBarTimer.Visible = true;
			MaxValue = maxValue;
			MinValue = minValue;
			ActiveTime = activeTime;
			TimerPosition = timerPosition;
			LabelPosition = labelPosition;
			FontTimer = fontTimer;
			FontLabel  = fontLabel;;

			progressBarTimer.FontTimer = fontTimer;
			progressBarTimer.FontLabel = fontLabel;
			progressBarTimer.MaxValue = maxValue;
            progressBarTimer.MinValue = minValue; 
			progressBarTimer.Percentage = 0;
			progressBarTimer.TimerTextPosition = timerPosition;
			progressBarTimer.LabelTextPosition = labelPosition;
		}
		#endregion
		#region Methods
		#region InitializeComponent
		private void InitializeComponent()
		{
			this.progressBarTimer = new ProgressBarThreadBackGround();
			this.SuspendLayout();
			// 
			// progressBarTimer
			//      
			this.progressBarTimer.BackColor = System.Drawing.SystemColors.Window;
			this.progressBarTimer.ColorCodeBlue = System.Drawing.Color.FromArgb(255, 198, 107);
			this.progressBarTimer.ColorCodeRed = System.Drawing.Color.DarkSalmon;
			this.progressBarTimer.FontLabel = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.progressBarTimer.FontTimer = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.progressBarTimer.ForeColor = System.Drawing.SystemColors.Highlight;
			this.progressBarTimer.LabelTextPosition = new System.Drawing.Point(37, 5);
			this.progressBarTimer.Location = new System.Drawing.Point(1, 82);
			this.progressBarTimer.MaxValue = 0F;
			this.progressBarTimer.MinValue = 0F;
			this.progressBarTimer.Name = "progressBarTimer";
			this.progressBarTimer.Percentage = 0F;
			this.progressBarTimer.PercentStep = 1;
			this.progressBarTimer.ProcenatRedZone = 75;
			this.progressBarTimer.Size = new System.Drawing.Size(478, 22);
			this.progressBarTimer.SleepStep = 1000;
			this.progressBarTimer.TabIndex = 10;
			this.progressBarTimer.TabStop = false;
			this.progressBarTimer.TimerTextPosition = new System.Drawing.Point(300, 5);
			// 
			// WaitProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 140);
			this.Controls.Add(this.progressBarTimer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "WaitProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}
		/// <summary>
		/// Paints the same layout as the plain wait form. The footer text box starts at Height - 49
		/// (y 91), so the text sits lower in the white band that the bar also covers. The last step
		/// invalidates the bar so that it draws again over the freshly painted form.
		/// </summary>
		private void OnRepaints(PaintEventArgs e)
        {
			e.Graphics.Clear(Graphics.Colors.GrayLight);



			e.Graphics.FillRectangle(Graphics.Brushes.Red, 0, 0 , Width, 22);
			e.Graphics.DrawString(Strings.List[1] , Graphics.Fonts.Bold8, Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);

			if (_Footer != null)
			{
				e.Graphics.DrawString(Strings.List[8] , Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, Height - 82), Graphics.Formats.CenterEllipsisWrap);
				e.Graphics.FillRectangle(Graphics.Brushes.White, 0, Height - 58, Width, 58);
				e.Graphics.DrawString(_Footer, Graphics.Fonts.Bold8, Graphics.Brushes.Red, new RectangleF(1, Height - 49, Width - 2, 56), Graphics.Formats.CenterEllipsisWrap);
			}
			else
			{

				e.Graphics.DrawString(Strings.List[35] , Graphics.Fonts.Bold8, Graphics.Brushes.Black, new RectangleF(1, 23, Width - 2, Height - 82), Graphics.Formats.CenterEllipsisWrap);
			}

			e.Graphics.DrawRectangle(Graphics.Pens.GrayDark, 0, 0, Width - 1, Height - 1);
			progressBarTimer.Invalidate();
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			// If OnPaint runs on another thread, the drawing is moved to the form's thread through
			// Invoke.
			if (!this.InvokeRequired)
				OnRepaints(e);
			else
				this.Invoke(new Action<PaintEventArgs>(OnRepaints), e);
		}

		
		public static WaitProgress Show(string footer, Point point, float maxValue, float minValue, int activeTime, Point timerPosition, Point labelPosition, Font fontTimer, Font fontLabel)
		{
			WaitProgress w = new WaitProgress(footer, point, maxValue, minValue, activeTime, timerPosition, labelPosition, fontTimer, fontLabel);

			// The constructor has already set Location; BringToFront and Refresh then raise the
			// form and paint it at once.
			w.Location = point;

			w.Show();
			w.BringToFront();
			w.Refresh();

			return w;
		}

		private void OnCloseTheForm()
		{
			// The bar is deactivated before Close. Any failure in either step is ignored, so
			// calling this twice does not throw.
			try
			{
				if (progressBarTimer != null)
					progressBarTimer.DeActivate();

				Close();
			}
			catch
			{
			}
		}
		public void CloseTheForm()
		{
			if (!this.InvokeRequired)
				OnCloseTheForm();
			else
				this.Invoke(new Action(OnCloseTheForm));
		}
		private void OnActivate()
		{
			try
			{
				if (progressBarTimer != null)
				{
					progressBarTimer.FontTimer = FontTimer;
					progressBarTimer.FontLabel = FontLabel;
					// Gives the bar a tenth of the stored maximum: a MaxValue of 600 becomes 60.
					// This replaces the unscaled value the constructor set, and the percentage
					// goes back to 0.
					progressBarTimer.MaxValue = MaxValue / 10;
					progressBarTimer.MinValue = MinValue;
					progressBarTimer.Percentage = 0;
					progressBarTimer.TimerTextPosition = TimerPosition;
					progressBarTimer.LabelTextPosition = LabelPosition;
				}

			}
			catch
			{
			}
		}
		public void Activate()
		{
			if (!this.InvokeRequired)
				OnActivate();
			else
				this.Invoke(new Action(OnActivate));
		}

		private void OnStartUp()
		{
			try
			{
				progressBarTimer.Activate();
				progressBarTimer.BringToFront();
				progressBarTimer.Invalidate();
			}
			catch
			{
			}
		}
		public void StartUp()
		{
			if (!this.InvokeRequired)
				OnStartUp();
			else
				this.Invoke(new Action(OnStartUp));
		}

		private void OnSpeedUp()
		{
			try
			{
				progressBarTimer.FinishedOnTime(1);
			}
			catch
			{
			}
		}
		public void SpeedUp()
		{
			if (!this.InvokeRequired)
				OnSpeedUp();
			else
				this.Invoke(new Action(OnSpeedUp));
		}

		private void OnAddPercent(float addPercentage, string footer)
		{
			try
			{
				// The check is made before adding, so the value can pass the maximum by one step:
				// with a maximum of 60 and 59 reached, adding 5 gives 64.
				if (progressBarTimer.Percentage < progressBarTimer.MaxValue)
					progressBarTimer.Percentage += addPercentage;
				// An empty footer keeps the current one. The new footer is only stored here and
				// shows up on the form's next repaint, because only the bar is invalidated.
				if (footer.Length >0)
					_Footer = footer;
				progressBarTimer.Invalidate();
			}
			catch
			{
			}
		}
		public void AddPercent(float addPercentage, string footer)
		{
			if (!this.InvokeRequired)
				OnAddPercent(addPercentage, footer);
			else
				this.Invoke(new Action<float, string>(OnAddPercent), new object[] { addPercentage, footer });
		}

		#region Extended
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// WM_KEYDOWN (0x100) is reported as handled, so typed keys do not reach the form or
			// the bar.
			if (message.Msg == 0x100)
			{
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}
		#endregion		
		#endregion
		#region Properties
		[DefaultValue(null), Browsable(false)]
		public string Footer
		{
			set
			{
				_Footer = value;
				// Invalidate followed by Refresh repaints at once, and OnRepaints then invalidates
				// the bar as well.
				Invalidate();
				Refresh();
			}
		}		
		#endregion
	}
}
