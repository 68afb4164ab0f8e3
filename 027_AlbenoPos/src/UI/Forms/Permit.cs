/*
 * Modal confirmation dialogs for the POS screen, each painted by hand in OnPaint with a red title
 * strip, a message area and an optional white footer band. Permit returns a three-way result (Ok,
 * Cancel, Special) chosen by its buttons or by the F11, F12 and Alt+M keys. Its static Show
 * methods build it, place it, run it with ShowDialog and report whether Ok was picked; when the
 * SCO configuration flag is set they report Ok at once without showing anything.
 * PermitCheckoutScaleDifference shows original, actual and difference values. Ok closes it with
 * Result true, while leaving through Cancel first needs an authorization check against the host
 * user's rights.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Borderless, top-most dialog whose outcome is kept in result and read by Show, or through
	/// Result, after the form closes.
	/// </summary>
	internal class Permit : Form
	{
		// Fields
		private Albeno.Pos.UI.Controls.Button buttonCancel;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Button buttonSpecial;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set only by EnableSpecial; while false, the special button and Alt+M do nothing.
		/// </summary>
		private bool useSpecial;
        private ThreeStateResultType result;
        /// <summary>
        /// Set only by the StringCollection constructor, and switches the message in OnPaint from
        /// centered to left-aligned wrapping.
        /// </summary>
        private bool LineMessageLeft;
		/// <summary>
		/// When null, OnPaint gives the whole area below the title to the message and draws no
		/// footer band.
		/// </summary>
		private readonly string footer;
		private readonly string message;
		/// <summary>
		/// When true, the buttons stay visible even without touch input, and EnableSpecial also
		/// shows the special button.
		/// </summary>
		private readonly bool alwaysShowButtons;

        public Permit(string message, string footer, bool alwaysShowButtons)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // Without touch input and without alwaysShowButtons, the dialog is driven only from
            // the keyboard through ProcessCmdKey and OnKeyDown.
            if (!alwaysShowButtons && !Base.Touch)
            {
                this.buttonCancel.Visible = this.buttonOk.Visible = this.buttonSpecial.Visible = false;
            }

            this.footer = footer;
            this.alwaysShowButtons = alwaysShowButtons;
            this.message = message;
        }

        public Permit(StringCollection message, string footer, bool alwaysShowButtons)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            if (!alwaysShowButtons && !Base.Touch)
            {
                this.buttonCancel.Visible = this.buttonOk.Visible = this.buttonSpecial.Visible = false;
            }

            this.footer = footer;
            this.alwaysShowButtons = alwaysShowButtons;

            LineMessageLeft = true;

            // Each message line adds 15 pixels. Three lines add 45, so the client area grows from
            // 480x140 to 480x185 and the buttons move down from y 90 to y 135, which keeps them
            // inside the footer band that OnPaint draws at the bottom.
            int height = 15 * message.Count;
            this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height + height);
            // The X positions are set back to their designer values; only Y is shifted.
            buttonCancel.Location = new System.Drawing.Point(370, this.buttonCancel.Location.Y + height);
            buttonOk.Location = new System.Drawing.Point(10, this.buttonOk.Location.Y + height);
            buttonSpecial.Location = new System.Drawing.Point(190, this.buttonSpecial.Location.Y + height);
            
            // message starts out null, and concatenating null with a string gives the string, so
            // the first line needs no special case. Every line, the last one included, ends with a
            // newline.
            foreach (string line in message)
            {
                this.message = this.message + line + Environment.NewLine;
            }
        }

        /// <summary>
        /// Sets an Ok result and closes during construction, so Show can read result without ever
        /// displaying the form; the isSCO argument is not read.
        /// </summary>
        public Permit(bool isSCO)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();

            buttonOk_Clicked(null,null);
        }

        public Permit(string message, string footer)
            : this(message, footer, false)
        {
        }

        /// <summary>
        /// buttonTextPtr is assigned to the button's Ptr, the same way as in CustomButtonText.
        /// Calling this before ShowDialog is what lets the special button and Alt+M close the
        /// dialog with Special; the button itself only appears when alwaysShowButtons was set.
        /// </summary>
        public void EnableSpecial(int buttonTextPtr)
        {
            useSpecial = true;
            buttonSpecial.Ptr = buttonTextPtr;
            if (alwaysShowButtons)
            {
                buttonSpecial.Visible = true;
            }
        }

		private void buttonCancel_Clicked(object sender, EventArgs e)
		{
            result = ThreeStateResultType.Cancel;
			this.Close();
		}

		/// <summary>
		/// Ignored unless EnableSpecial ran, so an Alt+M press leaves the dialog open.
		/// </summary>
		private void buttonSpecial_Clicked(object sender, EventArgs e)
		{
			if (!useSpecial)
			{
				return;
			}

            result = ThreeStateResultType.Special;
			this.Close();
		}
        
        private void buttonOk_Clicked(object sender, EventArgs e)
		{
            result = ThreeStateResultType.Ok;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if ((disposing && (this.components != null)))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The style is double buffered and OnPaintBackground is empty, so this paints everything:
		/// a 22-pixel red title showing Strings.List[3], the message, the footer band and a dark
		/// border.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
            e.Graphics.Clear(Colors.GrayLight);
            e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 22);
			e.Graphics.DrawString(Strings.List[3], Fonts.Bold8, Brushes.White, new System.Drawing.RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);

			// With a footer, the message box stops 82 pixels above the bottom, and a white
			// 58-pixel band is filled behind the buttons for the footer text. At the default
			// height of 140, the message gets 58 pixels.
			if(footer!=null)
			{
                e.Graphics.DrawString(message, Fonts.Bold8, Brushes.Black, new System.Drawing.RectangleF(1, 23, Width - 2, Height - 82), LineMessageLeft ? Graphics.Formats.LeftEllipsisWrap : Graphics.Formats.CenterEllipsisWrap);
                e.Graphics.FillRectangle(Brushes.White, 0, Height - 58, Width, 58);
                e.Graphics.DrawString(footer, Fonts.Bold8, Brushes.Red, new System.Drawing.RectangleF(1, Height - 56, Width - 2, 56), Graphics.Formats.CenterEllipsisWrap);
            }
            else
            {
                e.Graphics.DrawString(message, Fonts.Bold8, Brushes.Black, new System.Drawing.RectangleF(1, 23, Width - 2, Height - 24), LineMessageLeft ? Graphics.Formats.LeftEllipsisWrap : Graphics.Formats.CenterEllipsisWrap);
			}

            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		/// <summary>
		/// Left empty because OnPaint clears the whole surface itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, System.Windows.Forms.Keys keys)
        {
            // 0x100 is WM_KEYDOWN. Every plain key press is consumed here, with F12 cancelling and
            // F11 confirming. Alt combinations arrive as WM_SYSKEYDOWN, fall through to the base
            // and reach OnKeyDown because KeyPreview is on.
            if (message.Msg == 0x100)
            {
                switch (keys)
                {
                    case System.Windows.Forms.Keys.F12: buttonCancel_Clicked(null, null);
                        break;
                    case System.Windows.Forms.Keys.F11: buttonOk_Clicked(null, null);
                        break;
                }
                return true;
            }

            return base.ProcessCmdKey(ref message, keys);
        }

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Alt+M picks the special result, which only takes effect after EnableSpecial.
            if (e.Alt && e.KeyCode == System.Windows.Forms.Keys.M)
            {
                buttonSpecial_Clicked(null, null);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

		/// <summary>
		/// Lets a caller that builds the form itself read the outcome after ShowDialog returns.
		/// </summary>
		public ThreeStateResultType Result
		{
            get { return this.result; }
            set { this.result = value; }
		}

        public static bool Show(IWin32Window owner, string message, string footer)
        {
            // With this configuration flag set, no dialog is shown and the answer is true, because
            // the SCO constructor sets an Ok result.
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
            {
                return new Permit(true).result == ThreeStateResultType.Ok;
            }

            Permit permit = new Permit(message, footer);
            // Centers on the primary screen; for example, a 480x140 dialog on a 1024x768 screen
            // lands at (272, 314).
            permit.Location = new System.Drawing.Point((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - permit.Width) / 2, (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - permit.Height) / 2);
            permit.ShowDialog(owner);

            return permit.result == ThreeStateResultType.Ok;
        }

        /// <summary>
        /// Same as the centering overload, but puts the top-left corner at point; this works
        /// because StartPosition is Manual.
        /// </summary>
        public static bool Show(IWin32Window owner, string message, string footer, System.Drawing.Point point)
        {
            if (Albeno.Pos.SCO.Configuration.JE_SCO)
            {
                return new Permit(true).result == ThreeStateResultType.Ok;
            }

            Permit permit = new Permit(message, footer);
            permit.Location = point;
            permit.ShowDialog(owner);

            return permit.result == ThreeStateResultType.Ok;
        }

		/// <summary>
		/// Both values go straight to the buttons' Ptr, replacing the designer values.
		/// </summary>
		public void CustomButtonText(int buttonCancelText, int buttonOkText)
		{
			buttonCancel.Ptr = buttonCancelText;
			buttonOk.Ptr = buttonOkText;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonSpecial = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(370, 90);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Ptr = 7;
            this.buttonCancel.Size = new System.Drawing.Size(100, 40);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);
            // 
            // buttonSpecial
            // 
            this.buttonSpecial.Location = new System.Drawing.Point(190, 90);
            this.buttonSpecial.Name = "buttonSpecial";
            this.buttonSpecial.Size = new System.Drawing.Size(100, 40);
            this.buttonSpecial.TabIndex = 1;
            this.buttonSpecial.Visible = false;
            this.buttonSpecial.Clicked += new System.EventHandler(this.buttonSpecial_Clicked);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(10, 90);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 6;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // Permit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 140);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonSpecial);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "Permit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

		}
		#endregion
    }

    /// <summary>
    /// Displays original, actual and difference values. Confirming returns true, while closing
    /// without confirming is allowed only after an authorization check.
    /// </summary>
    internal class PermitCheckoutScaleDifference : Form
    {
        // Fields
        private Albeno.Pos.UI.Controls.Button buttonCancel;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private System.ComponentModel.Container components;

        private string _Footer;
        
        private Decimal _original;
        private Decimal _actual;
        private Decimal _difference;

        /// <summary>
        /// Stays false unless buttonOk_Clicked runs; Show returns it.
        /// </summary>
        public bool Result;


        /// <summary>
        /// Supplies the user whose rights are checked before the dialog may be cancelled.
        /// </summary>
        private readonly Albeno.Pos.Hosts.Host host;

        private PermitCheckoutScaleDifference(Decimal original, Decimal actual, Decimal difference, string footer, Albeno.Pos.Hosts.Host host)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // Without touch input, both buttons are hidden and only the keys in ProcessCmdKey
            // work.
            if (!Base.Touch)
            {
                this.buttonCancel.Visible = this.buttonOk.Visible = false;
            }

            this._Footer = footer;
            this._original = original;
            this._actual = actual;
            this._difference = difference;
            this.host = host;
        }

        private void InitializeComponent()
        {
            this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(330, 130);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Ptr = 419;
            this.buttonCancel.Size = new System.Drawing.Size(140, 40);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);
            this.buttonOk.Location = new System.Drawing.Point(10, 130);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 418;
            this.buttonOk.Size = new System.Drawing.Size(140, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 180);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Permit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private int Rights(int right, string name)
        {
            // Modal over this form, so the check completes before buttonCancel_Clicked continues.
            Rights form = new Rights(host, right, name);
            form.ShowDialog(this);

            return form.Result;
        }

        /// <summary>
        /// Returns 0 when the user's Rights do not contain the right at all. When the entry is
        /// false, a Rights dialog is shown and its Result is returned. Otherwise the current user's
        /// Ptr is returned. buttonCancel_Clicked treats any nonzero value as granted.
        /// </summary>
        private int RightsUser(int right, string name)
        {
            if (!host.User.Rights.Contains(right))
            {
                return 0;
            }
            
            if ((bool)host.User.Rights[right] == false)
            {
                return Rights(right, name);
            }

            return host.User.Ptr;
        }

        /// <summary>
        /// Cancelling needs right 30. On 0, the refusal is logged and shown and the dialog stays
        /// open. Otherwise the returned value is logged and the form closes with Result still
        /// false.
        /// </summary>
        private void buttonCancel_Clicked(object sender, EventArgs e)
        {
            int result = RightsUser(30, "Autorizacija - Prihvatanje težine sa etikete nakon kontrolnog merenja");

            if (result == 0)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Autorizacija - Prihvatanje težine sa etikete nakon kontrolnog merenja - NEMATE PRAVO");
                }
                MessageAlert.Show(this,
                    string.Format("Autorizacija - Prihvatanje težine sa etikete nakon kontrolnog merenja{0}NEMATE PRAVO", Environment.NewLine));
                return;
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Autorizacija - Prihvatanje težine sa etikete nakon kontrolnog merenja - korisnik: {0}", result);
            }

            this.Close();
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            Result = true;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.GrayLight);
            e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 22);
            e.Graphics.DrawString(Strings.List[3], Fonts.Bold8, Brushes.White, new System.Drawing.RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);

            // The three rows share one rectangle, as wide as the widest label-plus-value text plus
            // 20 pixels and centered horizontally. Its top is set so the middle row sits at the
            // vertical center of the area between the title and the footer band. With Height 180
            // that center is 23 + 49 = 72, and the first row starts one and a half font heights
            // above it.
            System.Drawing.SizeF size = GetSize(e.Graphics);
            System.Drawing.RectangleF content = new System.Drawing.RectangleF((Width - size.Width) / 2, 23 + (Height - 82f) / 2 - Fonts.Bold14.Height / 2 - Fonts.Bold14.Height, size.Width, size.Height);

            e.Graphics.DrawString(Strings.List[412], Fonts.Bold14, Brushes.Black, content, Graphics.Formats.LeftEllipsisWrap);
            // "###0.000" always prints three decimals, so 1.5 shows as 1.500 and -0.02 as -0.020.
            // Label and value share the rectangle: the label is aligned left and the value right.
            e.Graphics.DrawString(_original.ToString("###0.000"), Fonts.Bold14, Brushes.Black, content, Graphics.Formats.RightEllipsisWrap);

            content.Offset(0, Fonts.Bold14.Height);

            e.Graphics.DrawString(Strings.List[413], Fonts.Bold14, Brushes.Black, content, Graphics.Formats.LeftEllipsisWrap);
            e.Graphics.DrawString(_actual.ToString("###0.000"), Fonts.Bold14, Brushes.Black, content, Graphics.Formats.RightEllipsisWrap);

            content.Offset(0, Fonts.Bold14.Height);

            e.Graphics.DrawString(Strings.List[414], Fonts.Bold14, Brushes.Black, content, Graphics.Formats.LeftEllipsisWrap);
            // A negative difference is drawn red; zero or a positive difference is drawn green.
            System.Drawing.Brush B = _difference < 0 ? Brushes.Red : Brushes.GreenReal;
            e.Graphics.DrawString(_difference.ToString("###0.000"), Fonts.Bold14, B, content, Graphics.Formats.RightEllipsisWrap);


            e.Graphics.FillRectangle(Brushes.White, 0, Height - 58, Width, 58);
            e.Graphics.DrawString(_Footer, Fonts.Bold8, Brushes.Red, new System.Drawing.RectangleF(1, Height - 56, Width - 2, 56), Graphics.Formats.CenterEllipsisWrap);

            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Measures the same label-plus-value strings that OnPaint draws, so the rectangle fits the
        /// longest one; the height is that of the widest line alone.
        /// </summary>
        private System.Drawing.SizeF GetSize(System.Drawing.Graphics graphics)
        {
            System.Drawing.SizeF result = new System.Drawing.SizeF(0, 0);
            result = GetWider(graphics, result, Strings.List[412] + _original.ToString("###0.000"));
            result = GetWider(graphics, result, Strings.List[413] + _actual.ToString("###0.000"));
            result = GetWider(graphics, result, Strings.List[414] + _difference.ToString("###0.000"));
            result.Width += 20;

            return result;
        }

        /// <summary>
        /// On a tie the earlier size is kept, because only a strictly greater width replaces it.
        /// </summary>
        private System.Drawing.SizeF GetWider(System.Drawing.Graphics graphics, System.Drawing.SizeF size, string text)
        {
            System.Drawing.SizeF now = GetSize(graphics, text);

            if (CompareWidth(size, now))
            {
                return now;
            }

            return size;
        }

        private System.Drawing.SizeF GetSize(System.Drawing.Graphics graphics, string text)
        {
            return graphics.MeasureString(text, Albeno.Pos.UI.Graphics.Fonts.Bold14);
        }

        private bool CompareWidth(System.Drawing.SizeF compare, System.Drawing.SizeF compareTo)
        {
            return compareTo.Width > compare.Width;
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, System.Windows.Forms.Keys keys)
        {
            // 0x100 is WM_KEYDOWN. Escape and F12 go to the authorized cancel path, Return and F11
            // confirm, and every other plain key is consumed.
            if (message.Msg == 0x100)
            {
                switch (keys)
                {
                    case System.Windows.Forms.Keys.Escape: 
                    case System.Windows.Forms.Keys.F12: buttonCancel_Clicked(null, null);
                        break;
                    case System.Windows.Forms.Keys.Return:
                    case System.Windows.Forms.Keys.F11: buttonOk_Clicked(null, null);
                        break;
                }
                return true;
            }

            return base.ProcessCmdKey(ref message, keys);
        }

        /// <summary>
        /// Centers the dialog on the primary screen, shows it modally and returns true only if the
        /// Ok button, Return or F11 was used.
        /// </summary>
        public static bool Show(IWin32Window owner, Decimal original, Decimal actual, Decimal difference, string footer, Albeno.Pos.Hosts.Host host)
        {
            PermitCheckoutScaleDifference permit = new PermitCheckoutScaleDifference(original, actual, difference, footer, host);
            permit.Location = new System.Drawing.Point((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - permit.Width) / 2, (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - permit.Height) / 2);
            permit.ShowDialog(owner);

            return permit.Result;
        }
    }
}
