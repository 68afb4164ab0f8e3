/*
 * Shows a modal dialog where the cashier enters the full payment amount (receipt total plus a
 * Start Life surcharge), checks it, and exposes the accepted surcharge through TotalAmount. The
 * constructor takes the card buffer text and a threshold from the discount parameter, along with
 * the receipt total. OnPaint draws these values above the input box. Keys typed on the form are
 * forwarded to the digits pad, which writes into textAmount; its TextChanged event enables the
 * confirm button. Confirming runs Payments, which validates the amount, asks for a Permit
 * confirmation and closes with OK, while every cancel path zeroes the result first.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace Albeno.Pos.StartLife
{
    internal class StartLifePayment : Base
    {
        /// <summary>
        /// Panel captions drawn by OnPaint. Title and message are assigned to textAmount in the
        /// constructor.
        /// </summary>
        private const string _textDisplay00 = "IDENTIFIKACIONI BROJ KARTICE";
        private const string _textDisplay01 = "Maksimalni preostali iznos";
        private const string _textDisplay02 = "IZNOS RAČUNA";

        private const string _textTitle = "Start life - doplata";
        private const string _textMessage = "U SLUČAJU DOPLATE, UNESITE UKUPAN IZNOS PLAĆANJA I PRITISNITE\n'POTVRDA UPLATE'\n[TOTAL RAČUNA + IZNOS DOPLATE]";

        /// <summary>
        /// Only one ScopeType value exists, so OnEnter's scope check always passes.
        /// </summary>
        private readonly ScopeType scope;
        /// <summary>
        /// Upper limit for the surcharge (entered amount minus total), taken from the discount
        /// parameter's Threshold.
        /// </summary>
        private decimal totalTreshold;
        private decimal total = 0.0M;

        /// <summary>
        /// Holds whatever the last Payments or cancel path left here. After OK it is the surcharge,
        /// after cancel or F12 it is 0.
        /// </summary>
        private decimal result;
        private readonly string buffer;

        private System.ComponentModel.IContainer components;
        private Albeno.Pos.UI.Controls.TextInput textAmount;
        private Albeno.Pos.UI.Controls.Digits digits;
        private Albeno.Pos.UI.Controls.Button buttonSales;
        private Albeno.Pos.UI.Controls.Button buttonEnd;

        /// <summary>
        /// InitializeComponent must run first because the following lines configure the controls it
        /// creates.
        /// </summary>
        public StartLifePayment(IGetBufferDiscountPerformerParameter buffer, decimal total)
        {
            InitializeComponent();

            scope = ScopeType.Amount;

            totalTreshold = buffer.Threshold;
            this.total = total;
            this.buffer = buffer.Buffer;

            // Without a touch screen the cancel button and on-screen keypad are hidden. Typed keys
            // still reach the keypad through OnDigit, OnDecimal and OnDelete.
            if (Base.Touch == false)
            {
                buttonEnd.Visible = digits.Visible = false;
            }

            textAmount.Title = _textTitle;
            textAmount.Message = _textMessage;
            // Runs after InitializeComponent, so it overrides the designer's MinimalLength of 3
            // and lets an empty buffer through.
            textAmount.MinimalLength = 0;

            // The keypad writes its input into textAmount.
            digits.Owner = textAmount;

            textAmount.TextChanged += TextAmountOnTextChanged;

            // When this configuration flag is set, the dialog cancels itself with result 0 without
            // waiting for input. OnLoad repeats the same call.
            if (SCO.Configuration.JE_SCO == true)
            {
                this.buttonEnd_Clicked(null, null);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (SCO.Configuration.JE_SCO == true)
            {
                this.buttonEnd_Clicked(null, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.buttonSales = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(400, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 936;
            this.buttonEnd.Size = new System.Drawing.Size(100, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // textAmount
            // 
            this.textAmount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.textAmount.Keyboard = Albeno.Pos.UI.KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 191);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 8;
            this.textAmount.MinimalLength = 3;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new System.Drawing.Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += new System.EventHandler(this.textAmount_EditsEnter);
            // 
            // digits
            // 
            this.digits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new System.Drawing.Size(240, 240);
            this.digits.TabIndex = 10;
            // 
            // buttonSales
            // 
            this.buttonSales.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.buttonSales.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonSales.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonSales.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonSales.Enabled = false;
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new System.Drawing.Point(160, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonSales.Ptr = 935;
            this.buttonSales.Size = new System.Drawing.Size(239, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += new System.EventHandler(this.buttonSales_Clicked);
            // 
            // StartLifePayment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "StartLifePayment";
            this.Text = "StartLifePayment";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Draws a 133-pixel-high panel starting 50 px below the cancel button's top, as wide as
        /// textAmount. Its rows start at offsets 1, 22, 67 and 89, with heights 20, 43, 20 and 44,
        /// so the last row ends exactly at 133. The bottom two rows are split in half: threshold on
        /// the left, receipt total on the right.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int y = 0;
            Rectangle amount, rectangle;

            Point point = textAmount.Location;

            amount = new Rectangle(point.X, buttonEnd.Location.Y + 50, textAmount.Width, 133);
            e.Graphics.DrawRectangle(Pens.DimGray, amount);

            e.Graphics.FillRectangle(Brushes.Red, amount.X + 1, amount.Y + 1 + y, textAmount.Width - 2, 20);
            rectangle = new Rectangle(amount.X + 1 + y, amount.Y + 1 + y, textAmount.Width - 2, 20);
            e.Graphics.DrawString(_textDisplay00, Fonts.Bold8, Brushes.White, rectangle, UI.Graphics.Formats.Center);

            y += 21;
            e.Graphics.FillRectangle(Brushes.Orange, amount.X + 1, amount.Y + 1 + y, textAmount.Width - 2, 43);
            rectangle = new Rectangle(amount.X + 1, amount.Y + 1 + y, textAmount.Width - 2, 43);
            e.Graphics.DrawString(buffer, Fonts.Bold14, Brushes.Black, rectangle, UI.Graphics.Formats.Center);

            y += 44;
            e.Graphics.FillRectangle(Brushes.Red, amount.X + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 20);
            rectangle = new Rectangle(amount.X + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 20);
            e.Graphics.DrawString(_textDisplay01, Fonts.Bold8, Brushes.Yellow, rectangle, UI.Graphics.Formats.Center);

            e.Graphics.FillRectangle(Brushes.Red, amount.X + textAmount.Width / 2 + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 20);
            rectangle = new Rectangle(amount.X + textAmount.Width / 2 + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 20);
            e.Graphics.DrawString(_textDisplay02, Fonts.Bold8, Brushes.White, rectangle, UI.Graphics.Formats.Center);

            y += 22;
            e.Graphics.FillRectangle(Brushes.OrangeLight, amount.X + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 44);
            rectangle = new Rectangle(amount.X + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 44);
            e.Graphics.DrawString(totalTreshold.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold12, Brushes.Black, rectangle, UI.Graphics.Formats.Center);

            e.Graphics.FillRectangle(Brushes.White, amount.X + textAmount.Width / 2 + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 44);
            rectangle = new Rectangle(amount.X + textAmount.Width / 2 + 1, amount.Y + 2 + y, textAmount.Width / 2 - 2, 44);
            e.Graphics.DrawString(total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold12, Brushes.Black, rectangle, UI.Graphics.Formats.Center);
        }

        /// <summary>
        /// The confirm button (and therefore F7) is usable only while the input buffer is
        /// non-empty.
        /// </summary>
        private void TextAmountOnTextChanged(object sender, EventArgs eventArgs)
        {
            if (this.DesignMode == true)
            {
                return;
            }
            this.buttonSales.Enabled = !string.IsNullOrEmpty(this.textAmount.Buffer);
        }

        protected override bool OnDelete()
        {
            digits.OnDelete();
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            digits.OnDigit(digit);
            return true;
        }

        protected override bool OnDecimal()
        {
            digits.OnDecimal();
            return true;
        }

        /// <summary>
        /// Enter on an empty input pre-fills total plus threshold, the largest allowed amount. For
        /// example, total 1000 and threshold 250 give "1250.00". Returning false once text is
        /// present leaves the key to the base class.
        /// </summary>
        protected override bool OnEnter()
        {
            if (scope == ScopeType.Amount)
            {
                if (string.IsNullOrEmpty(textAmount.Buffer) == true)
                {
                    digits.OnPacket((total + this.totalTreshold).ToString("0.00", Albeno.Pos.Formats.Digits.Local));
                    return true;
                }
            }
            return false;
        }

        protected override bool OnEscape()
        {
            this.buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// F7 is ignored while the confirm button is disabled. F12 closes with result 0, the same
        /// outcome as cancel.
        /// </summary>
        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7:
                    if (this.buttonSales.Enabled == true)
                    {
                        this.Payments();
                    }
                    break;
                case Keys.F12:
                    this.result = 0M;
                    this.Close();
                    break;
            }
            return true;
        }

        /// <summary>
        /// Setting DialogResult is what closes the modal form. Zeroing result first makes
        /// TotalAmount report no surcharge.
        /// </summary>
        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode == true)
            {
                return;
            }
            this.result = 0M;
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            if (this.DesignMode == true)
            {
                return;
            }
            this.OnEnter();
        }

        private void buttonSales_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode == true)
            {
                return;
            }
            this.Payments();
        }

        private enum ScopeType
        {
            Amount
        }

        /// <summary>
        /// Parses the entry with the local number format and rejects amounts at or below the total,
        /// keeping the dialog open. For example, with total 1000 and threshold 250, entering 1200
        /// leaves result 200, which passes. Entering 1300 gives 300, which exceeds the threshold
        /// and is rejected.
        /// </summary>
        private void Payments()
        {
            this.result = Convert.ToDecimal(this.textAmount.Buffer, Albeno.Pos.Formats.Digits.Local);
            if (this.result < this.total)
            {
                Albeno.Pos.UI.Forms.Message.Show(this, UI.Strings.List[000], UI.Strings.List[576], "Iznos koji ste uneli, manji je od totala računa." + 
                    Environment.NewLine + "Ukoliko nema doplate, pritisnite ODUSTANI."
                    , textAmount.Location);
                return;
            }
            else if (this.result == this.total)
            {
                Albeno.Pos.UI.Forms.Message.Show(this, UI.Strings.List[000], UI.Strings.List[576], "Iznos odgovara totalu računa." +
                    Environment.NewLine + "Ukoliko nema doplate, pritisnite ODUSTANI."
                    , this.textAmount.Location);
                return;
            }
            // Keeps the full entered amount for the confirmation text before result is reduced to
            // the surcharge.
            var iznos = this.result;

            this.result = this.result - this.total;
            if (this.result <= 0.0M)
            {
                Albeno.Pos.UI.Forms.Message.Show(this, UI.Strings.List[000], UI.Strings.List[576], UI.Strings.List[928]
                    , this.textAmount.Location);
                return;
            }
            else if (this.result > this.totalTreshold)
            {
                Albeno.Pos.UI.Forms.Message.Show(this, UI.Strings.List[000], UI.Strings.List[576], UI.Strings.List[926]
                    , this.textAmount.Location);
                return;
            }

            // A declined confirmation leaves the dialog open, with result still holding the
            // surcharge.
            if (Albeno.Pos.UI.Forms.Permit.Show(this, "Iznos računa (korpe): " + total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull) + "\nIznos doplate START LIFE:" + result.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), "UKUPAN IZNOS ZA NAPLATU: " + iznos.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull)) == false)
            {
                return;
            }

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Only meaningful after the dialog closes. The value is the surcharge, not the full amount
        /// paid.
        /// </summary>
        internal decimal TotalAmount
        {
            get
            {
                return this.result;
            }
        }

    }
}
