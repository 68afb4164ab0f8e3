/*
 * Modal dialog that takes the amount to charge to an employee card. The constructor shows the
 * remaining amount due and keeps the card, and OnPaint draws the card's DATA_INFO and CODE_ID
 * above the input. Enter or F7 leads to Pay. Pay checks the entry against zero, the fiscal length
 * limit and the amount due, asks for confirmation, then sets DialogResult.OK, after which the
 * caller reads AmountResult. Escape or buttonEnd sets Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.UI;
using Button = Albeno.Pos.UI.Controls.Button;

namespace Albeno.Pos.UI.Forms
{
    internal class InternalCardAmount : Base
    {
        private readonly Albeno.Pos.Hosts.Host host;
        /// <summary>
        /// Input limit applied in the constructor and reused by PaidHeader, whose check allows this
        /// value plus 3 characters.
        /// </summary>
        private readonly int amountMaximalLength = 15;
        /// <summary>
        /// Set by Pay just before confirmation, so it is only meaningful once the dialog has
        /// returned OK.
        /// </summary>
        private decimal amountResult;
        private decimal amount2pay;
        private InternalCard carder;
        private string TEXT_TITLE_1 = "Preostali iznos za plaćanje: "; //// Amount to pay: 
        private string TEXT_PODACI_O_ZAPOSLENOM = "podaci o zaposlenom"; //// Personnel
        private string TEXT_KADROVSKI_BROJ = "kadrovski broj: "; //// Personnel Code
        private string TEXT_NISTE_UNELI_IZNOS = "Niste uneli iznos za plaćanje"; //// You did not enter the amount for the payment
        private string TEXT_ZADUZENJE_ZAPOSLENOG_ZA_IZNOS = "Zaduženje zaposlenog za iznos"; //// Employee debited the amount of 

        public InternalCardAmount(Albeno.Pos.Hosts.Host host, decimal amount2pay, InternalCard carder)
        {
            this.host = host;
            InitializeComponent();
            // WS_EX_COMPOSITED makes Windows paint the form and its children composited and
            // double-buffered, which limits flicker when OnPaint redraws the card panel.
            int exStyle = NativeWinAPI.GetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE);
            exStyle |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(Handle, NativeWinAPI.GWL_EXSTYLE, exStyle);
            // Without touch input the end button and the on-screen keypad are hidden, but keys
            // still reach the keypad through the OnDigit, OnDecimal and OnDelete overrides.
            if (!Base.Touch)
            {
                this.buttonEnd.Visible = this.digits.Visible = false;
            }
            this.textAmount.Title = TEXT_TITLE_1 + Environment.NewLine + amount2pay.ToString("0.00", Formats.Digits.Local);
            this.textAmount.Message = Strings.List[472];
            // These lines run after InitializeComponent, so the limits of 15 and 0 replace the
            // designer's 5 and 3.
            this.textAmount.MaximalLength = amountMaximalLength;
            this.textAmount.MinimalLength = 0;
            this.digits.Owner = this.textAmount;
            this.buttonSales.Visible = false;
            this.textAmount.TextChanged += TextAmountOnTextChanged;
            this.amount2pay = amount2pay;
            this.carder = carder;
        }

        /// <summary>
        /// The first Enter on an empty field pre-fills the full amount due (e.g. 100.00) without
        /// paying. A second Enter with a positive value calls Pay. A zero or negative entry returns
        /// false, and so does any exception, including one thrown from inside Pay, which is
        /// swallowed.
        /// </summary>
        protected override bool OnEnter()
        {
            try
            {
                if (string.IsNullOrEmpty(this.textAmount.Buffer))
                {
                    this.digits.OnPacket(amount2pay.ToString("0.00", Formats.Digits.Local));
                    return true;
                }
                if ((!string.IsNullOrEmpty(this.textAmount.Buffer)) && Converter.Convert2Decimal(this.textAmount.Buffer) > 0)
                {
                    this.Pay();
                    return true;
                }
            }
            catch { }
            return false;
        }


        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.TextInput textAmount;
        private Albeno.Pos.UI.Controls.Digits digits;
        private Albeno.Pos.UI.Controls.Button buttonSales;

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
            this.buttonSales = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();

            //// buttonEnd
            this.buttonEnd.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.buttonEnd.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new Point(280, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new Size(240, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new EventHandler(this.buttonEnd_Clicked);

            //// textAmount
            this.textAmount.Anchor = ((AnchorStyles)((AnchorStyles.Bottom)));
            this.textAmount.Keyboard = KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 191);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 5;
            this.textAmount.MinimalLength = 3;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += new EventHandler(this.textAmount_EditsEnter);

            //// digits
            this.digits.Anchor = ((AnchorStyles)((AnchorStyles.Bottom)));
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new Size(240, 240);
            this.digits.TabIndex = 10;

            //// buttonSales
            this.buttonSales.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.buttonSales.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonSales.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonSales.Enabled = false;
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new Point(151, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonSales.Ptr = 741;
            this.buttonSales.Size = new Size(126, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += new EventHandler(this.buttonSales_Clicked);

            //// InternalCardAmount
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "InternalCardAmount";
            this.Text = "InternalCardAmount";
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The panel starts 50 px below buttonEnd (y 50, with buttonEnd at 0) and is 133 high,
            // so it ends at 183, just above textAmount at 191. Inside it, three bands are stacked
            // at offsets 0, 28 and 96 with heights 27, 70 and 35. The last band ends at 1 + 96 +
            // 35 = 132, inside the border. carder must be non-null here.
            int dy = 0;
            Rectangle rect, rect2;
            Point location = this.textAmount.Location;
            rect = new Rectangle(location.X, this.buttonEnd.Location.Y + 50, this.textAmount.Width, 133);
            rect2 = new Rectangle(rect.X + 1, rect.Y + 1 + dy, this.textAmount.Width - 1, 27);
            e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.DimGray, rect);
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, rect2);
            e.Graphics.DrawString(TEXT_PODACI_O_ZAPOSLENOM, UI.Graphics.Fonts.Bold8, UI.Graphics.Brushes.White, rect2, UI.Graphics.Formats.Center);
            dy = 28;
            rect2 = new Rectangle(rect.X + 1, rect.Y + 1 + dy, this.textAmount.Width - 1, 70);
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.GrayLight, rect2);
            e.Graphics.DrawString(this.carder.DATA_INFO, Albeno.Pos.UI.Graphics.Fonts.Bold14, Albeno.Pos.UI.Graphics.Brushes.Black, rect2, Albeno.Pos.UI.Graphics.Formats.Center);
            dy = 96;
            rect2 = new Rectangle(rect.X + 1, rect.Y + 1 + dy, this.textAmount.Width - 1, 35);
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, rect2);
            e.Graphics.DrawString(TEXT_KADROVSKI_BROJ + this.carder.CODE_ID, UI.Graphics.Fonts.Bold10, UI.Graphics.Brushes.Black, rect2, UI.Graphics.Formats.Center);
        }

        private void TextAmountOnTextChanged(object sender, EventArgs eventArgs)
        {
            // buttonSales stays hidden from the constructor on, but its Enabled state still
            // follows whether the buffer holds any text.
            this.buttonSales.Enabled = !string.IsNullOrEmpty(this.textAmount.Buffer);
        }

        #region DIGITS & BUTTONS CLICKED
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
            // Escape takes the same path as buttonEnd and cancels the dialog.
            this.buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }

        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7:
                    this.Pay();
                    break;
                case Keys.F8:
                    this.Close();
                    break;
            }
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it with Cancel.
            this.DialogResult = DialogResult.Cancel;
        }

        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        private void buttonSales_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }
        }
        #endregion DIGITS & BUTTONS CLICKED

        /// <summary>
        /// Checks run in order: zero entry, fiscal length via PaidHeader, then the amount due. With
        /// 100.00 due, an entry of 120 is rejected and the maximum is shown. An entry of 80 is
        /// stored in amountResult but returns OK only once Permit.Show confirms the debit;
        /// declining leaves the dialog open.
        /// </summary>
        private void Pay()
        {
            decimal paid = Converter.Convert2Decimal(Convert.ToDecimal(this.textAmount.Buffer, Formats.Digits.Local));
            if (paid == 0)
            {
                string text = string.Format("{0}", TEXT_NISTE_UNELI_IZNOS);
                MessageAlert.Show(this, text);
                return;
            }

            if (!(this.PaidHeader(paid)))
            {
                Message.Show(this, Strings.List[0], Strings.List[331], null, this.textAmount.Location);
                return;
            }

            if (paid > amount2pay)
            {
                // The message shows the amount due followed by the sector unit's short currency
                // name.
                Message.Show(this, Strings.List[2], string.Empty, string.Format("{0}  {1} " + this.host.User.Point.Sector.Unit.CurrencyDisplayShortName, Strings.List[678], this.amount2pay.ToString("0.00", Formats.Digits.Local)), this.textAmount.Location); //// Exceeded
                return;
            }

            this.amountResult = paid;
            
            if (!(Permit.Show(this, this.carder.DATA_INFO, TEXT_ZADUZENJE_ZAPOSLENOG_ZA_IZNOS + Environment.NewLine + this.amountResult.ToString("0.00", Formats.Digits.Local))))
            {
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Formats the amount returned by Fiscals.PaidFilter with the neutral number format and
        /// accepts it when the text is at most 18 characters (15 + 3), so "80.00" passes. Any
        /// exception counts as failure.
        /// </summary>
        public bool PaidHeader(decimal amount)
        {
            try
            {
                string paidInput = Albeno.Pos.Devices.Fiscals.PaidFilter(amount).ToString(Formats.Digits.Neutral);
                if ((paidInput).Length <= amountMaximalLength + 3) return true;
            }
            catch { }
            return false;
        }

        public decimal AmountResult
        {
            get { return amountResult; }
        }
    }
}
