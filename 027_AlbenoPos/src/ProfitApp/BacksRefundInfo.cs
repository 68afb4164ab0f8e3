/*
 * Shows a borderless, always-on-top 480x320 dialog whose whole surface is drawn by a painter
 * picked by the constructor. Two totals give a ProfitAppBacksRefundInfoPainter, and a message
 * string gives a StartLifeBacksRefundInfoPainter. Enter closes the dialog with OK. Escape or a
 * mouse click closes it with Cancel, and every other key is swallowed.
 */
#region Using




using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
#endregion

namespace Albeno.Pos.ProfitApp
{
	/// <summary>
	/// Borderless info form that shows refunded backs.
	/// </summary>
	internal class BacksRefundInfo : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;
        private IFormInfoPainter painter;
		public BacksRefundInfo(decimal backsProfitApp, decimal backsTotal)
		{
            // UserPaint with AllPaintingInWmPaint and DoubleBuffer makes OnPaint draw all of the
            // form in a buffer, so leaving OnPaintBackground empty does not flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            painter = new ProfitAppBacksRefundInfoPainter(backsProfitApp, backsTotal);
        }

        public BacksRefundInfo(string message)
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            painter = new StartLifeBacksRefundInfoPainter(message);
        }

		private void InitializeComponent()
		{
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 320);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BacksRefundInfo";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        protected override void OnClick(EventArgs e)
        {
            // A click counts as dismissal, so it gives the same Cancel result as Escape.
            DialogResult = DialogResult.Cancel;
            Close();
            base.OnClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Marks every key as handled; Enter and Escape never reach here because ProcessCmdKey
            // returns true for them first.
            e.Handled = true;
            base.OnKeyDown(e);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Both constructors set painter, so it is never null here; with no border, Width and
            // Height equal the client size.
            painter.Paints(e.Graphics, this.Width, this.Height);
        }

        /// <summary>
        /// Left empty so no erase happens before OnPaint; the Start Life painter fills the surface
        /// with Clear itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool ProcessCmdKey(ref Message message, Keys keys)
        {
            // 0x0100 is WM_KEYDOWN, so only key presses close the form, not key releases.
            if (message.Msg == 0x0100)
            {
                switch (keys)
                {
                    case Keys.Enter:
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                        return true;
                    case Keys.Escape:
                        this.DialogResult = DialogResult.Cancel;
                        this.Close();
                        return true;
                }
            }
            // Any other key gets the default form handling.
            return base.ProcessCmdKey(ref message, keys);
        }
    }
}
