/*
 * Shows a small, always-on-top, non-modal dialog with a header line, a progress bar and a footer
 * line. The static Show overloads create it, display it and hand it back, and the caller then
 * calls Update as work goes on and must close it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.Configurator.UI.Forms
{
    public class Wait : Form
    {
        private Label labelHeader;
        private Label labelFooter;
        private ProgressBar progressRate;
        private System.ComponentModel.Container components;

        public Wait(String header, String footer, Int32 rate)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because Update writes to the labels and the bar
            // that it creates.
            this.Update(header, footer, rate);
        }

        /// <summary>
        /// A null header or footer keeps the current text, and a rate outside 0 to 100 leaves the
        /// bar as it is. Rate 50 shows a half-full bar, while rate 0 hides the bar.
        /// </summary>
        public void Update(String header, String footer, Int32 rate)
        {
            if (header != null) {
                labelHeader.Text = header;
            }
            if (footer != null) {
                labelFooter.Text = footer;
            }
            if (rate >= 0 && rate <= 100) {
                progressRate.Value = rate;
                progressRate.Visible = rate > 0;
            }
            // Repaints now rather than waiting for the message loop, so the new values appear even
            // if the caller keeps the thread busy.
            Refresh();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelFooter = new System.Windows.Forms.Label();
            this.progressRate = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();

            this.labelHeader.Location = new System.Drawing.Point(8, 12);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(380, 21);
            this.labelHeader.TabIndex = 1;
            this.labelHeader.Text = "...";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.labelFooter.ForeColor = System.Drawing.Color.Maroon;
            this.labelFooter.Location = new System.Drawing.Point(8, 60);
            this.labelFooter.Name = "labelFooter";
            this.labelFooter.Size = new System.Drawing.Size(380, 21);
            this.labelFooter.TabIndex = 2;
            this.labelFooter.Text = "...";
            this.labelFooter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.progressRate.Location = new System.Drawing.Point(8, 38);
            this.progressRate.Name = "progressRate";
            this.progressRate.Size = new System.Drawing.Size(380, 21);
            this.progressRate.TabIndex = 3;

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(394, 94);
            this.ControlBox = false;
            this.Controls.Add(this.progressRate);
            this.Controls.Add(this.labelFooter);
            this.Controls.Add(this.labelHeader);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Wait";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the popup without blocking and returns it. The caller updates it and must close
        /// it.
        /// </summary>
        // Text only: no bar.
        public static Wait Show(String header, String footer)
        {
            return Show(header, footer, 0);
        }

        // Text only: the bar stays as it is.
        public void Update(String header, String footer)
        {
            // Passing -1 fails the 0 to 100 check in Update, so only the texts change.
            this.Update(header, footer, -1);
        }

        public static Wait Show(String header, String footer, Int32 rate)
        {
            Wait popup = new Wait(header, footer, rate);
            popup.Show();
            popup.Refresh();

            return popup;
        }
    }
}
