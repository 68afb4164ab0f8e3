/*
 * A three-choice dialog that maps its buttons to DialogResult values: the left button gives Yes,
 * the right one No and the middle one Cancel. The static Show methods place it, run it modally and
 * return the DialogResult left by whichever button or key closed it; F11 and F12 give Yes and No
 * from the keyboard.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    internal class PermitThreeStateResult : Form
    {
        // Fields
        private Albeno.Pos.UI.Controls.Button buttonCancel;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Albeno.Pos.UI.Controls.Button buttonThird;
        private System.ComponentModel.Container components;
        private string _Footer;
        private string _Message;
        public bool Result;

        public PermitThreeStateResult(string message, string footer)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // Without touch input only the Yes and No buttons are hidden. The middle button stays
            // visible and is the only way to get Cancel, since no key maps to it.
            if (!Base.Touch)
            {
                this.buttonCancel.Visible = this.buttonOk.Visible = false;
            }

            this._Footer = footer;
            this._Message = message;

        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonThird = new Albeno.Pos.UI.Controls.Button();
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
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(10, 90);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 6;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // buttonThird
            // 
            this.buttonThird.Location = new System.Drawing.Point(190, 90);
            this.buttonThird.Name = "buttonThird";
            this.buttonThird.Ptr = 410;
            this.buttonThird.Size = new System.Drawing.Size(100, 40);
            this.buttonThird.TabIndex = 1;
            this.buttonThird.Clicked += new System.EventHandler(this.buttonThird_Clicked);
            // 
            // PermitThreeStateResult
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(480, 140);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonThird);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PermitThreeStateResult";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each handler sets the DialogResult that Show returns before closing the form.
        /// </summary>
        private void buttonCancel_Clicked(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.No;
            Close();
        }

        private void buttonOk_Clicked(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void buttonThird_Clicked(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Draws the title strip, the message above the white band at the bottom, and the border;
        /// the message is always centered.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.GrayLight);
            e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 22);
            e.Graphics.DrawString(Strings.List[3], Fonts.Bold8, Brushes.White, new System.Drawing.RectangleF(1, 1, Width - 2, 20), Graphics.Formats.Center);

            e.Graphics.DrawString(_Message, Fonts.Bold8, Brushes.Black, new System.Drawing.RectangleF(1, 23, Width - 2, Height - 82), Graphics.Formats.CenterEllipsisWrap);
            e.Graphics.FillRectangle(Brushes.White, 0, Height - 58, Width, 58);

            e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, System.Windows.Forms.Keys keys)
        {
            // 0x100 is WM_KEYDOWN. F12 answers No, F11 answers Yes, and every other plain key,
            // Escape and Return included, is consumed without effect.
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

        /// <summary>
        /// Centers on the primary screen, for example at (272, 314) for a 480x140 dialog on a
        /// 1024x768 screen.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string message, string footer)
        {
            PermitThreeStateResult permit = new PermitThreeStateResult(message, footer);
            permit.Location = new System.Drawing.Point((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - permit.Width) / 2, (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - permit.Height) / 2);
            permit.ShowDialog(owner);

            return permit.DialogResult;
        }

        /// <summary>
        /// Same as the centering overload, but the top-left corner goes to point; this works
        /// because StartPosition is Manual.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string message, string footer, System.Drawing.Point point)
        {
            PermitThreeStateResult permit = new PermitThreeStateResult(message, footer);
            permit.Location = point;

            permit.ShowDialog(owner);

            return permit.DialogResult;
        }
    }
}
