/*
 * Runs a PIN entry dialog in which the user types up to four masked digits, either through the
 * keyboard overrides or through the on-screen digit pad, which is shown only in touch mode.
 * Authenticate checks the digits with PinValidatorPfr. A valid PIN is stored in GetPin and the
 * dialog result becomes OK. A rejected PIN clears the input and leaves the form open, while
 * closing the form sets GetPin empty with Cancel. A stored counter, read once at construction,
 * decides whether a stronger warning banner and an extra confirmation step appear.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ESIR_API;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using Button = Albeno.Pos.UI.Controls.Button;
using Timer = System.Timers.Timer;

#endregion

namespace Albeno.Pos.UI.Forms
{
    internal class InputPin : Base
    {
        /// <summary>
        /// Set once in the constructor when the stored count is at least two; it picks the banner
        /// style and adds the confirmation step in Authenticate.
        /// </summary>
        private readonly bool warnUser;
        private Button buttonEnd;
        private Button buttonSales;
        private Digits digits;
        private IContainer components;
        private TextInput textAmount;
        private LabelAlertFrame statusFrame;

        public InputPin(string info)
        {
            this.InitializeComponent();
            // Reading Handle creates the window if needed, and adding WS_EX_COMPOSITED makes
            // Windows paint the form and its children double-buffered, which reduces flicker.
            int style = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
            style |= NativeWinAPI.WS_EX_COMPOSITED;
            NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, style);

            // Without touch input the close button and digit pad are hidden, so input arrives
            // through the OnDigit, OnDelete and OnEscape overrides, which still forward to the
            // hidden pad.
            if (!Base.Touch)
            {
                this.buttonEnd.Visible = this.digits.Visible = false;
            }

            this.textAmount.Title = info;
            this.textAmount.Message = "PIN (L-PFR)";
            this.textAmount.MinimalLength = 0;
            this.textAmount.MaximalLength = 4;
            // The pad writes into textAmount, so pad presses and the key overrides all edit the
            // same buffer.
            this.digits.Owner = this.textAmount;
            this.textAmount.TextChanged += this.TextAmountOnTextChanged;
            this.buttonSales.Ptr = 907;

            IPinValidationCounter counterInf = new PinValidationCounter();
            // For example, a stored count of 2 or more turns the warning on, while 0 or 1 keeps
            // the normal banner.
            this.warnUser = counterInf.GetCount() >= 2;
            this.InitializeWarningInfo(this.warnUser);
        }

        private void InitializeWarningInfo(bool warn)
        {
            if (warn)
            {
                // The warning banner is sized from the form width, so a width of 800 gives 700 by
                // 250, and it is placed 50 and 150 pixels from the form's screen origin.
                Point point = this.PointToScreen(Point.Empty);
                this.statusFrame = new LabelAlertFrame(string.Empty, Color.Black, SystemColors.Control,
                    Colors.Yellow, Colors.Blue, new Size(this.Width - 100, 250), 20, Fonts.Bold24);

                this.statusFrame.Size = new Size(this.Width - 100, 250);
                this.statusFrame.Location = new Point(point.X + 50, point.Y + 150);
                this.statusFrame.SetTextStatusMessage("IMALI STE DVA NEUSPELA POKUŠAJA UNOSA PIN-a" + Environment.NewLine +
                                                      Environment.NewLine + "IMATE JOŠ JEDAN POKUŠAJ!!!" +
                                                      Environment.NewLine + Environment.NewLine +
                                                      "OBRATITE PAŽNJU DA NE ZAKLJUČATE BEZBEDNOSTNI ELEMENT");
            }
            else
            {
                this.statusFrame = new LabelAlertFrame(Strings.List[647], Color.Black, SystemColors.Control, System.Drawing.Color.FromArgb(195, 194, 184),
                    System.Drawing.Color.FromArgb(107, 28, 28), new Size(this.textAmount.Width, 100), 7, Fonts.Bold18);
                this.statusFrame.Size = new Size(this.textAmount.Width, 100);
                // The normal banner sits 110 pixels above the input and 7 to its left, so an input
                // at (160, 219) puts it at (153, 109).
                this.statusFrame.Location = new Point(this.textAmount.Location.X - 7, this.textAmount.Location.Y - 110);
                this.statusFrame.SetTextStatusMessage("UNESITE PIN !!!");
            }

            this.statusFrame.TabIndex = 12;
            this.statusFrame.Name = "label1";
            this.Controls.Add(this.statusFrame);
        }

        protected override bool OnEnter()
        {
            try
            {
                // Enter authenticates only in touch mode with a non-empty buffer; any exception is
                // swallowed and false is returned, as in every other case.
                if (this.digits.Visible && !String.IsNullOrEmpty(this.textAmount.Buffer))
                {
                    this.Authenticate();
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonEnd = new Button();
            this.textAmount = new TextInput();
            this.digits = new Digits();
            this.buttonSales = new Button();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = AnchorStyles.Top;
            this.buttonEnd.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonEnd.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonEnd.ButtonKeysArgs = Keys.None;
            this.buttonEnd.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.buttonEnd.Location = new Point(400, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new Size(240, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += this.buttonEnd_Clicked;
            // 
            // textAmount
            // 
            this.textAmount.Anchor = AnchorStyles.Bottom;
            this.textAmount.Keyboard = KeyboardType.Numeric;
            this.textAmount.Location = new Point(160, 219);
            this.textAmount.Masked = true;
            this.textAmount.MaximalLength = 4;
            this.textAmount.MinimalLength = 0;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += this.textAmount_EditsEnter;
            // 
            // digits
            // 
            this.digits.Anchor = AnchorStyles.Bottom;
            this.digits.Location = new Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new Size(240, 240);
            this.digits.TabIndex = 10;
            // 
            // buttonSales
            // 
            this.buttonSales.Anchor = AnchorStyles.Top;
            this.buttonSales.BackColor = Color.FromArgb(255, 255, 255);
            this.buttonSales.BorderColor = Color.FromArgb(138, 136, 130);
            this.buttonSales.ButtonKeysArgs = Keys.None;
            this.buttonSales.Enabled = false;
            this.buttonSales.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.buttonSales.Location = new Point(160, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = Color.FromArgb(255, 198, 107);
            this.buttonSales.Ptr = 741;
            this.buttonSales.Size = new Size(239, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += this.buttonSales_Clicked;
            // 
            // InputPin
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "InputPin";
            this.Text = "InputPin";
            this.ResumeLayout(false);
        }

        private void TextAmountOnTextChanged(object sender, EventArgs eventArgs)
        {
            // The confirm button starts disabled and becomes usable only once the buffer holds
            // something.
            this.buttonSales.Enabled = !(string.IsNullOrEmpty(this.textAmount.Buffer));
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

        protected override bool OnAlt(Keys keys)
        {
            switch (keys)
            {
                case Keys.F7:
                    this.Authenticate();
                    break;
                case Keys.F8:
                    this.OnClose();
                    break;
            }
            return true;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            this.OnClose();
        }

        private void textAmount_EditsEnter(object sender, EventArgs e)
        {
            this.OnEnter();
        }

        private void buttonSales_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }
            this.Authenticate();
        }

        private void OnClose()
        {
            if (this.DesignMode)
            {
                return;
            }

            // Clearing GetPin here means a caller reading it after Cancel gets an empty string.
            this.GetPin = String.Empty;
            this.DialogResult = DialogResult.Cancel;
        }

        private void Authenticate()
        {
            string pin = this.textAmount.Buffer;
            IPinValidator pinValidator = new PinValidatorPfr(pin);
            ESIR_API.Errors error = pinValidator.Validate();
            // A null error means the PIN was accepted; otherwise the message is shown, the buffer
            // and pad are cleared, and the form stays open for another try.
            if (error != null)
            {
                Message.Show(this, Strings.List[0], "Verifikacija PIN", error.Message);
                this.textAmount.OnDelete();
                this.OnDelete();
                this.GetPin = String.Empty;
                return;
            }
            // After two earlier failures the user must also confirm; declining clears the input
            // just like a failed check and does not close the form.
            if (this.warnUser &&
                !Permit.Show(this, "UPOZORENJE!!!\nImali ste dva neuspela pokušaja unosa...",
                    "DA LI STE SIGURNI DA JE PIN ISPRAVAN?"))
            {
                this.textAmount.OnDelete();
                this.OnDelete();
                this.GetPin = String.Empty;
                return;
            }
            this.GetPin = pinValidator.Pin;
            // On a form shown with ShowDialog, setting DialogResult closes it, so GetPin is
            // assigned first.
            this.DialogResult = DialogResult.OK;
        }

        public string GetPin { get; set; }
    }
}
