using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.LoyaltyWeb
{
    using Point = System.Drawing.Point;

    /// <summary>
    /// Points payment with the SuperCard at the cashier's till: shows the card's balances
    /// (SuperCardPaymentPainterAnnual) and asks for the amount to pay with points. Enter on an empty
    /// entry proposes the allowed amount; an accepted amount is checked against the receipt and
    /// reserved on the card as the self-checkout path does, and DraftLoyaltyPayment holds the
    /// reservation. A refused amount or reservation is shown and the entry stays open.
    /// </summary>
    internal class SuperCardPayment : Base
    {
        private readonly Host host;
        private readonly decimal total;
        private readonly ILoyaltyCardValidator loyaltyCardValidator;
        private readonly decimal totalRedemptionAllowed;
        private readonly Draft draft;
        private readonly RedemptionBorderBottom redemptionBorderBottom;
        private readonly decimal redeemBonusAmount;
        private readonly IFormInfoPainter painter;
        private DraftLoyaltyPayment draftLoyaltyPayment;

        internal SuperCardPayment(Host host, decimal total, ILoyaltyCardInfoResponse loyaltyInfoResponce, ILoyaltyCardValidator loyaltyCardValidator, decimal totalRedemptionAllowed, Draft draft, RedemptionBorderBottom redemptionBorderBottom, decimal redeemBonusAmount, string bonusRedemptionText)
        {
            this.host = host;
            this.total = total;
            this.loyaltyCardValidator = loyaltyCardValidator;
            this.totalRedemptionAllowed = decimal.Round(totalRedemptionAllowed, 2, MidpointRounding.AwayFromZero);
            this.draft = draft;
            this.redemptionBorderBottom = redemptionBorderBottom;
            this.redeemBonusAmount = redeemBonusAmount;
            InitializeComponent();
            if (!Base.Touch)
            {
                this.buttonEnd.Visible = this.digits.Visible = false;
            }
            this.textAmount.Title = "PLAĆANJE BODOVIMA";
            this.textAmount.Message = Strings.List[472];
            this.digits.Owner = this.textAmount;
            this.painter = new SuperCardPaymentPainterAnnual(host, loyaltyInfoResponce, totalRedemptionAllowed, redeemBonusAmount, bonusRedemptionText, this.textAmount.Location.X, this.buttonEnd.Location.Y);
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
            this.textAmount.Location = new System.Drawing.Point(160, 251);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 15;
            this.textAmount.MinimalLength = 0;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new Size(480, 100);
            this.textAmount.TabIndex = 1;
            this.textAmount.UseDecimalNumber = true;
            this.textAmount.EditsEnter += new EventHandler(this.textAmount_EditsEnter);

            //// digits
            this.digits.Anchor = AnchorStyles.Bottom;
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new Size(240, 240);
            this.digits.TabIndex = 2;

            //// SuperCardPayment
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "SuperCardPayment";
            this.Text = "SuperCardPayment";
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.painter.Paints(e.Graphics, this.textAmount.Width, this.Height);
        }

        protected override bool OnEnter()
        {
            if (string.IsNullOrEmpty(this.textAmount.Buffer))
            {
                this.digits.OnPacket(totalRedemptionAllowed.ToString("0.00", Formats.Digits.Local));
                return true;
            }
            decimal amount;
            if (!decimal.TryParse(this.textAmount.Buffer, System.Globalization.NumberStyles.Number, Formats.Digits.Local, out amount))
            {
                return false;
            }
            Errors error = this.Pay(decimal.Round(amount, 2, MidpointRounding.AwayFromZero));
            if (error != null)
            {
                MessageAlert.Show(this, error.Message);
                return true;
            }
            this.DialogResult = DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Checks the amount against the receipt (the check fills and then clears the draft's
        /// redemption objects) and reserves it on the card.
        /// </summary>
        private Errors Pay(decimal amountRedeem)
        {
            if (amountRedeem <= 0)
            {
                return new Errors("NISTE UNELI IZNOS ZA PLAĆANJE");
            }
            decimal refused = SuperCardRedemption.PlacanjeBodovimaValidator(draft, amountRedeem, decimal.Round(total, 2, MidpointRounding.AwayFromZero), redemptionBorderBottom, RedemptionType.RedemptionCashBack);
            SuperCardRedemption.AnullDrafterRedemptionObjects(draft);
            if (refused != 0)
            {
                return new Errors(String.Format("IZNOS KOJI STE UNELI NIJE MOGUĆE ISKORISTITI: {0}\nPREDLOG IZNOSA: {1}", amountRedeem.ToString("0.00", Formats.Digits.Local), totalRedemptionAllowed.ToString("0.00", Formats.Digits.Local)));
            }
            var superCardRedemption = loyaltyCardValidator.Payment(amountRedeem, loyaltyCardValidator.CardNumber, redeemBonusAmount);
            if (superCardRedemption == null)
            {
                return new Errors("PLAĆANJE BODOVIMA NIJE IZVRŠENO");
            }
            if (!superCardRedemption.ERROR.IsValid)
            {
                return new Errors(superCardRedemption.ERROR.Message);
            }
            draftLoyaltyPayment = new DraftLoyaltyPayment(superCardRedemption.AmountPaymentRedeemed, amountRedeem, superCardRedemption.PaymentRequestCode,
                superCardRedemption.IdTransaction, superCardRedemption.ValidToDate, superCardRedemption.Balance,
                new LoyaltySuperCardPaymentInfo(this.totalRedemptionAllowed, this.draft.Items.Total, amountRedeem, this.draft.DiscountRedemptionRoundDifferenceTotal), superCardRedemption.AmountBonusPaymentRedeemed);
            return null;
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

        internal DraftLoyaltyPayment DraftLoyaltyPayment
        {
            get { return draftLoyaltyPayment; }
        }
    }
}
