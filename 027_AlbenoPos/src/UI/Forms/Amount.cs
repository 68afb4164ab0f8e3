using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Asks for an amount up to the receipt total (the points payment of PaidsFactory). Enter on an
    /// empty entry proposes the total; an amount over the total shows the given message. TotalAmount
    /// holds what was entered, DialogResult OK when it was accepted.
    /// </summary>
    internal class Amount : Base
    {
        private readonly decimal total;
        private readonly string messageOverTotal;
        private decimal totalAmount;

        public Amount(decimal total, string messageOverTotal, string title)
        {
            this.total = total;
            this.messageOverTotal = messageOverTotal;
            InitializeComponent();
            if (!Base.Touch)
            {
                this.buttonEnd.Visible = this.digits.Visible = false;
            }
            this.textAmount.Title = title + Environment.NewLine + total.ToString("0.00", Formats.Digits.Local);
            this.textAmount.Message = Strings.List[472];
            this.digits.Owner = this.textAmount;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.TextInput textAmount;
        private Albeno.Pos.UI.Controls.Digits digits;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.textAmount = new Albeno.Pos.UI.Controls.TextInput();
            this.digits = new Albeno.Pos.UI.Controls.Digits();
            this.SuspendLayout();

            //// buttonEnd
            this.buttonEnd.Anchor = AnchorStyles.Top;
            this.buttonEnd.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new Point(280, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new Size(240, 40);
            this.buttonEnd.TabIndex = 0;
            this.buttonEnd.Clicked += new EventHandler(this.buttonEnd_Clicked);

            //// textAmount
            this.textAmount.Anchor = AnchorStyles.Bottom;
            this.textAmount.Keyboard = KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 191);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 15;
            this.textAmount.MinimalLength = 0;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new Size(480, 140);
            this.textAmount.TabIndex = 1;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += new EventHandler(this.textAmount_EditsEnter);

            //// digits
            this.digits.Anchor = AnchorStyles.Bottom;
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new Size(240, 240);
            this.digits.TabIndex = 2;

            //// Amount
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "Amount";
            this.Text = "Amount";
            this.ResumeLayout(false);
        }
        #endregion

        protected override bool OnEnter()
        {
            if (string.IsNullOrEmpty(this.textAmount.Buffer))
            {
                this.digits.OnPacket(total.ToString("0.00", Formats.Digits.Local));
                return true;
            }
            decimal amount;
            if (!decimal.TryParse(this.textAmount.Buffer, System.Globalization.NumberStyles.Number, Formats.Digits.Local, out amount))
            {
                return false;
            }
            this.totalAmount = amount;
            if (amount > total)
            {
                MessageAlert.Show(this, this.messageOverTotal);
                return true;
            }
            this.DialogResult = DialogResult.OK;
            return true;
        }

        protected override bool OnDelete()
        {
            this.digits.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            this.digits.OnDigit(digit);
            return true;
        }

        protected override bool OnDecimal()
        {
            this.digits.OnDecimal();
            return true;
        }

        protected override bool OnEscape()
        {
            this.buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        public decimal TotalAmount
        {
            get { return totalAmount; }
        }
    }
}
