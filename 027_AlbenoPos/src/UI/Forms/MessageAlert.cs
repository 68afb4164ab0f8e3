/*
 * Shows a borderless, always-on-top modal alert: a framed label covering the whole form with the
 * message label on top of it. The base constructor sizes the form from the message length,
 * stretches the frame over it and wires clicks on both labels to close the form. The richer
 * constructors run that first and then override the font, size, alignment or inset. Each static
 * Show overload returns at once when SCO.Configuration.JE_SCO is true. Otherwise it builds the
 * form, centres it on the primary screen and blocks in ShowDialog until a click or Escape closes
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// 	Summary description for MessageAlert.
	/// </summary>
	internal class MessageAlert : Form
	{
        /// <summary>
        /// Set by a mouse press on the form itself and cleared on every release, so only a
        /// press-and-release pair that both land on the form can close it.
        /// </summary>
        private bool _Hold;
        private string _Message;
        private LabelAlert statusFrame;
        private Label statusMessage;
		/// <summary>
		/// 	Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary>
		/// Requires a non-null message, because its Length is read. Sizing runs before the labels
		/// are laid out, and the labels copy the resulting Size, so the frame and message always
		/// match the form.
		/// </summary>
		public MessageAlert(string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut)
		{
			// Prevent flicker - (OPTIONAL)
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// Required for Windows Form Designer support
			InitializeComponent();
			// Apply fonts
			statusFrame.Font = Fonts.Bold8;
			statusMessage.Font = Fonts.Bold8;
			// Size the form and message based on message length - This sets a good
			// minimum size but does not compensate if you set the form size yourself.
			if (message.Length > 0)
			{
				int maxSentenceLength = 150;
				bool isMessageLong = false;
				// Integer division: 300 characters gives 2, so the long branch runs, while 120
				// characters gives 0.
				int sentences = message.Length / maxSentenceLength;
				if (sentences > 0)
				{
					isMessageLong = true;
					// Extra 35-character lines beyond the first 150: for 300 characters
					// (300-150)/35 = 4, giving a height of 140 + 20*5 = 240. Exactly 150
					// characters gives 0 extra lines, so the height is 160.
					sentences = (message.Length - maxSentenceLength)/35;
					Size = new Size(480, 140 + 20 * (sentences+1));
				}
				// Messages of 101 to 149 characters keep the current height and are only forced to
				// width 480.
				if (message.Length > 100 && !isMessageLong)
				{
					Size = new Size(480, Size.Height);
				}
			}
			// The frame starts at the origin and fills the form. OnMouseUp relies on this, because
			// it tests form coordinates against the frame's client rectangle.
			statusFrame.Size = Size;
			statusFrame.Location = new Point(0, 0);
			statusFrame.StatusLabele = LabelAlert.Status.Aktivna;
			statusFrame.BojaFadeIn = bojaFadeOut;
			statusFrame.BojaFadeOut = bojaFadeIn;
			statusFrame.BojaStatic = bojaStatic;
			// Wire a click to the label
			statusFrame.MouseUp += (sender, args) => MouseUp_click(this, new EventArgs());
			// Set the message
			statusMessage.Text = message;
			// Insets the message 10 pixels on every side inside the frame.
			statusMessage.Size = new Size(Size.Width - 20, Size.Height - 20);
			statusMessage.Location = new Point(10, 10);
			// Wire a click to the label
            statusMessage.MouseUp += (sender, args) => MouseUp_click(this, new EventArgs());
		}

        /// <summary>
        /// Runs the base constructor first, then replaces the font on both labels.
        /// </summary>
        public MessageAlert(string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font)
            : this(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut)
        {
            // Apply fonts
            this.statusFrame.Font = font;
            this.statusMessage.Font = font;
        }

        /// <summary>
        /// The explicit messageSize replaces the length-based size. The frame is resized to match,
        /// and the message keeps its 10-pixel inset at (10,10). The frame keeps the base
        /// constructor's font.
        /// </summary>
        public MessageAlert(string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font, Size messageSize, ContentAlignment contentAlignment)
            : this(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut)
        {
            this.statusMessage.TextAlign = contentAlignment;
            // Apply fonts
            this.statusMessage.Font = font;
            this.Size = messageSize;
            this.statusFrame.Size = this.Size;
            this.statusMessage.Size = new Size(this.Size.Width - 20, this.Size.Height - 20);
        }

        /// <summary>
        /// Same as the previous overload, but the inset is frameWidth on each side. For example,
        /// 480x200 with frameWidth 5 gives a 470x190 message at (5,5).
        /// </summary>
        public MessageAlert(string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font, Size messageSize, ContentAlignment contentAlignment, int frameWidth)
            : this(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut)
        {
            this.statusMessage.TextAlign = contentAlignment;
            // Apply fonts
            this.statusMessage.Font = font;
            this.Size = messageSize;
            this.statusFrame.Size = this.Size;
            this.statusMessage.Size = new Size(this.Size.Width - 2 * frameWidth, this.Size.Height - 2 * frameWidth);
            this.statusMessage.Location = new Point(frameWidth, frameWidth);
        }

		/// <summary>
		/// Does nothing in the designer, so clicking the labels while editing the form does not
		/// close it.
		/// </summary>
		private void MouseUp_click(MessageAlert messageAlert, EventArgs eventArgs)
		{
			{
				if (DesignMode) return;
				Close();
			}
		}

		/// <summary>
		/// The sizes, positions and colours set here are placeholders that the constructors
		/// overwrite. Adding statusMessage first puts it in front of statusFrame in the z-order, so
		/// the text is drawn over the frame.
		/// </summary>
		private void InitializeComponent()
		{
            this.statusFrame = new Albeno.Pos.UI.Forms.LabelAlert();
            this.statusMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // statusFrame
            // 
            this.statusFrame.BojaFadeIn = System.Drawing.Color.Crimson;
            this.statusFrame.BojaFadeOut = System.Drawing.Color.WhiteSmoke;
            this.statusFrame.BojaStatic = System.Drawing.Color.Black;
            this.statusFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.statusFrame.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusFrame.Location = new System.Drawing.Point(7, 42);
            this.statusFrame.Name = "label1";
            this.statusFrame.Size = new System.Drawing.Size(466, 39);
            this.statusFrame.TabIndex = 12;
            this.statusFrame.Text = "!!!   Prekoračenje boniteta...";
            this.statusFrame.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // statusMessage
            // 
            this.statusMessage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.statusMessage.Location = new System.Drawing.Point(182, 67);
            this.statusMessage.Name = "label2";
            this.statusMessage.Size = new System.Drawing.Size(100, 23);
            this.statusMessage.TabIndex = 13;
            this.statusMessage.Text = "label2";
            this.statusMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MessageAlert
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 140);
            this.Controls.Add(this.statusMessage);
            this.Controls.Add(this.statusFrame);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MessageAlert";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);
		}

		/// <summary>
		/// 	Clean up any resources being used.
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

		/// <summary>
		/// 	This method is a placeholder you could use to wire the events
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// Raise the parent event
			base.OnClosed(e);
		}

		/// <summary>
		/// 	Marks the start of a click on the form
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Records that the press began on the form and not on a child label.
			_Hold = true;
			base.OnMouseDown(e);
		}

		/// <summary>
		/// 	Closes the form when a click started on the form ends inside the frame
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A release with no matching press on the form is ignored.
			if (_Hold)
			{
				// Sure validation isn't needed but good practice 
				if (statusFrame.ClientRectangle.Contains(e.X, e.Y))
				{
					Close();
				}
			}
			// Cleared on every release, so the next close needs a fresh press.
			_Hold = false;
			base.OnMouseUp(e);
		}

		/// <summary>
		/// 	In case you want to close the form on your terms
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 256 is WM_KEYDOWN, so only the key press of Escape closes the form. Returning true
			// marks the key as handled and stops further processing.
			if (message.Msg == 256 && keys == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}


		/// <summary>
		/// 	Show the form with the passed text as a message
		/// </summary>
		public static void Show(IWin32Window owner, string message)
		{
			// Skips the alert entirely when SCO.Configuration.JE_SCO is set.
			if (SCO.Configuration.JE_SCO) return;
			// Uses fixed default colours. Centring uses the form's final size, for example
			// (1920-480)/2 = 720 across on a 1920-wide screen.
			MessageAlert form = new MessageAlert(message, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
			// Center the Alert on the screen
			form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
			// Show form
			form.ShowDialog(owner);
		}

        /// <summary>
        /// Same as the default overload, but the caller supplies the colours.
        /// </summary>
        public static void Show(IWin32Window owner, string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut)
        {
            if (SCO.Configuration.JE_SCO) return;
            MessageAlert form = new MessageAlert(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut);
            // Center the Alert on the screen
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
            // Show form
            form.ShowDialog(owner);
        }

        /// <summary>
        /// Adds a caller-supplied font on both labels.
        /// </summary>
        public static void Show(IWin32Window owner, string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font)
        {
            if (SCO.Configuration.JE_SCO) return;
            MessageAlert form = new MessageAlert(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut, font);
            // Center the Alert on the screen
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
            // Show form
            form.ShowDialog(owner);
        }

        /// <summary>
        /// The caller also fixes the form size and the text alignment, bypassing the length-based
        /// sizing.
        /// </summary>
        public static void Show(IWin32Window owner, string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font, Size messageSize, ContentAlignment contentAlignment)
        {
            if (SCO.Configuration.JE_SCO) return;
            MessageAlert form = new MessageAlert(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut, font, messageSize, contentAlignment);
            // Center the Alert on the screen
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
            // Show form
            form.ShowDialog(owner);
        }

        /// <summary>
        /// Like the previous overload, but the message is inset by frameWidth instead of 10 pixels.
        /// </summary>
        public static void Show(IWin32Window owner, string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font, Size messageSize, ContentAlignment contentAlignment, int frameWidth)
        {
            if (SCO.Configuration.JE_SCO) return;
            MessageAlert form = new MessageAlert(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut, font, messageSize, contentAlignment, frameWidth);
            // Center the Alert on the screen
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
            // Show form
            form.ShowDialog(owner);
        }

        /// <summary>
        /// The TopMost parameter hides the form property of the same name. It is assigned
        /// explicitly after construction, so it overrides the designer's true.
        /// </summary>
        public static void Show(IWin32Window owner, string message, Color bojaBackDefault, Color bojaStatic, Color bojaFadeIn, Color bojaFadeOut, Font font, Size messageSize, ContentAlignment contentAlignment, bool TopMost)
        {
            if (SCO.Configuration.JE_SCO) return;
            MessageAlert form = new MessageAlert(message, bojaBackDefault, bojaStatic, bojaFadeIn, bojaFadeOut, font, messageSize, contentAlignment);
            // Center the Alert on the screen
            form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
            form.TopLevel = true;
            form.TopMost = TopMost;
            // Called before ShowDialog, because ShowDialog blocks until the alert is closed.
            SCO.Configuration.CloseWaitWindowsIfAny();
            // Show form
            form.ShowDialog(owner);
        }
	}
}
