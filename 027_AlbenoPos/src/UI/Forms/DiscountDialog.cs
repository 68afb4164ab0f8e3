/*
 * A modal dialog that asks for a discount amount and hands it back through Result with
 * DialogResult OK, or closes with Cancel. The OffDiscounter editor is seeded from the constructor
 * arguments and raises EditsEnter when the value is confirmed. Keyboard hooks inherited from Base
 * pass every key to the digit pad, which has the editor as its Owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    internal class DiscountDialog : Base
    {
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private OffDiscounter offsOff;
        private Digits digitsOff;
        
        public decimal Result = 0.00m;
        private System.ComponentModel.Container components;

        /// <summary>
        /// InitializeComponent must run first, because every following line uses the controls it
        /// creates.
        /// </summary>
        public DiscountDialog(string message, decimal last)
        {
            this.InitializeComponent();

            // Without touch input, the on-screen close button and digit pad are hidden, but the
            // key overrides below still call the hidden pad.
            if (!Touch)
            {
                this.buttonEnd.Visible = this.digitsOff.Visible = false;
            }

            this.offsOff.Set(message, last);
            this.digitsOff.Owner = this.offsOff;
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.offsOff = new OffDiscounter();
            this.digitsOff = new Albeno.Pos.UI.Controls.Digits();
            this.SuspendLayout();
            // buttonEnd
            this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonEnd.Location = new System.Drawing.Point(350, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // offsOff
            this.offsOff.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.offsOff.Location = new System.Drawing.Point(160, 180);
            this.offsOff.Name = "offsOff";
            this.offsOff.Size = new System.Drawing.Size(480, 140);
            this.offsOff.TabIndex = 9;
            this.offsOff.EditsEnter += new System.EventHandler(this.offsOff_EditsEnter);
            // digitsOff
            this.digitsOff.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digitsOff.Location = new System.Drawing.Point(280, 360);
            this.digitsOff.Name = "digitsOff";
            this.digitsOff.Size = new System.Drawing.Size(240, 240);
            this.digitsOff.TabIndex = 10;
            // Rights
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.digitsOff);
            this.Controls.Add(this.offsOff);
            this.Controls.Add(this.buttonEnd);
            this.Name = "Rights";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            // Result keeps its initial 0.00 when the dialog is cancelled.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        
        private void offsOff_EditsEnter(object sender, EventArgs e)
        {
            // decimal.Round with two places rounds a midpoint to the even digit, so 12.345 becomes
            // 12.34.
            this.Result = decimal.Round(this.offsOff.Off, 2);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override bool OnDecimal()
        {
            this.digitsOff.OnDecimal();
            return true;
        }
        protected override bool OnDelete()
        {
            this.digitsOff.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            this.digitsOff.OnDigit(digit);
            return true;
        }
        protected override bool OnEnter()
        {
            this.digitsOff.OnEnter();
            return true;
        }
        protected override bool OnEscape()
        {
            // Escape takes the same cancel path as the close button.
            this.buttonEnd_Clicked(null, null);
            return true;
        }
    }           
}
