using System;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Payment of the bill with an internal (company) card: shows the card's owner, user and
	/// available amount, the bill before and after the card discount, and how the bill is split
	/// between the card's monthly limit, the personal payments (credit type 3671 only) and the
	/// other payments that follow on the payment form. Ok proceeds with that split, Cancel drops
	/// the card payment. With returned goods on the bill the cashier may raise the part left for
	/// the payment form, where the returned goods are settled.
	/// </summary>
	internal class Card : Form
	{
		// The credit type whose available amount holds a personal part (as the transaction report
		// splits it).
		private const int PersonalCreditTypeId = 3671;

		private readonly Albeno.Pos.CardsServer.Card card;
		private readonly decimal totalBefore;
		private readonly decimal total;
		private readonly CardPaymentParameters parameters;
		// The least the other payments can be: the part of the bill the card cannot cover.
		private readonly decimal leftoverMinimum;

		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Button buttonCancel;
		private Albeno.Pos.UI.Controls.Button buttonAmount;
		private Albeno.Pos.UI.Controls.CardPayments cardPayments;
		private System.ComponentModel.Container components;

		private Card(Albeno.Pos.CardsServer.Card card, decimal totalBefore, decimal total, bool returnedGoods)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			if (!Base.Touch)
			{
				this.buttonCancel.Visible = this.buttonOk.Visible = false;
			}
			this.buttonAmount.Visible = returnedGoods;

			this.card = card;
			this.totalBefore = totalBefore;
			this.total = total;

			this.leftoverMinimum = total - Covered(card, total);

			this.parameters = new CardPaymentParameters();
			this.parameters.Add(new CardPaymentParameter(CardPaymentType.Limit, Strings.List[550], 0));
			if (card.CreditTypeId == PersonalCreditTypeId)
			{
				this.parameters.Add(new CardPaymentParameter(CardPaymentType.PersonalPayments, Strings.List[551], 0));
			}
			this.parameters.Add(new CardPaymentParameter(CardPaymentType.Other, Strings.List[554], 0));
			Split(this.leftoverMinimum);

			this.cardPayments.SetParameters(this.parameters);
		}

		/// <summary>
		/// What the card covers of a bill: the least of the bill, its available amount and its
		/// transaction limit, and no more than is left of its daily limit (0 when that is spent).
		/// </summary>
		internal static decimal Covered(Albeno.Pos.CardsServer.Card card, decimal total)
		{
			decimal cardAmount = Math.Min(total, card.AvailableAmount);
			cardAmount = Math.Min(cardAmount, card.TransactionLimit);
			if (card.DailyTurnover + cardAmount > card.DailyLimit)
			{
				cardAmount = card.DailyLimit - card.DailyTurnover;
			}
			if (cardAmount < 0)
			{
				cardAmount = 0;
			}
			return cardAmount;
		}

		/// <summary>
		/// The card pays the bill less the leftover: its monthly limit first, then (credit type
		/// 3671) the personal part of its available amount.
		/// </summary>
		private void Split(decimal leftover)
		{
			decimal cardAmount = this.total - leftover;
			decimal limit = cardAmount;
			if (this.card.CreditTypeId == PersonalCreditTypeId)
			{
				limit = Math.Min(cardAmount, Math.Max(0, this.card.AvailableAmount - this.card.AvailablePersonalAmount));
				this.parameters[CardPaymentType.PersonalPayments].Amount = cardAmount - limit;
			}
			this.parameters[CardPaymentType.Limit].Amount = limit;
			this.parameters[CardPaymentType.Other].Amount = leftover;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
			this.buttonAmount = new Albeno.Pos.UI.Controls.Button();
			this.cardPayments = new Albeno.Pos.UI.Controls.CardPayments();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(10, 290);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Ptr = 6;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// buttonAmount
			// 
			this.buttonAmount.Location = new System.Drawing.Point(160, 290);
			this.buttonAmount.Name = "buttonAmount";
			this.buttonAmount.Ptr = 171;
			this.buttonAmount.Size = new System.Drawing.Size(160, 40);
			this.buttonAmount.TabIndex = 1;
			this.buttonAmount.Visible = false;
			this.buttonAmount.Clicked += new System.EventHandler(this.buttonAmount_Clicked);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(370, 290);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Ptr = 7;
			this.buttonCancel.Size = new System.Drawing.Size(100, 40);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);
			// 
			// cardPayments
			// 
			this.cardPayments.Location = new System.Drawing.Point(10, 212);
			this.cardPayments.Name = "cardPayments";
			this.cardPayments.Size = new System.Drawing.Size(460, 72);
			this.cardPayments.TabIndex = 3;
			// 
			// Card
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 340);
			this.Controls.Add(this.cardPayments);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonAmount);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "Card";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void buttonOk_Clicked(object sender, EventArgs e)
		{
			this.parameters.Proceed = true;
			this.Close();
		}

		private void buttonCancel_Clicked(object sender, EventArgs e)
		{
			this.parameters.Proceed = false;
			this.Close();
		}

		/// <summary>
		/// The amount left for the payment form, from the bill's least leftover up to the whole bill.
		/// </summary>
		private void buttonAmount_Clicked(object sender, EventArgs e)
		{
			using (Amount amount = new Amount(this.total, Strings.List[175], Strings.List[171]))
			{
				if (amount.ShowDialog(this) == DialogResult.OK)
				{
					Split(Math.Max(this.leftoverMinimum, amount.TotalAmount));
					this.cardPayments.Invalidate();
					this.Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Colors.GrayLight);
			e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0, 0, this.Width, 22);
			e.Graphics.DrawString(Strings.List[159], Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, this.Width - 2, 20), Graphics.Formats.Center);

			int top = 30;
			Line(e.Graphics, ref top, Strings.List[167], this.card.Owner != null ? this.card.Owner.Name : string.Empty);
			Line(e.Graphics, ref top, Strings.List[168], this.card.User != null ? this.card.User.Name : string.Empty);
			Line(e.Graphics, ref top, Strings.List[321], Money(this.card.AvailableAmount));
			if (this.card.CreditTypeId == PersonalCreditTypeId)
			{
				Line(e.Graphics, ref top, Strings.List[557], Money(this.card.AvailablePersonalAmount));
			}
			Line(e.Graphics, ref top, Strings.List[169], Money(this.totalBefore));
			// Percent = discount * 100 / bill before the discount; 30 off 600 gives 5.00.
			Line(e.Graphics, ref top, Strings.List[300], Money(this.totalBefore != 0 ? (this.totalBefore - this.total) * 100 / this.totalBefore : 0));
			Line(e.Graphics, ref top, Strings.List[170], Money(this.total));
			Line(e.Graphics, ref top, Strings.List[171], Money(this.parameters.Leftover));

			e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);
		}

		private static void Line(System.Drawing.Graphics graphics, ref int top, string name, string value)
		{
			graphics.DrawString(name, Fonts.Regular8, Albeno.Pos.UI.Graphics.Brushes.Black, 20, top);
			graphics.DrawString(value, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, 240, top);
			top += 20;
		}

		private static string Money(decimal amount)
		{
			return amount.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull);
		}

		/// <summary>
		/// OnPaint clears the whole surface, so no background pass is needed.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 0x100 is WM_KEYDOWN: Enter or F11 proceeds, Escape or F12 cancels.
			if (message.Msg == 0x100)
			{
				switch (keys)
				{
					case Keys.Enter:
					case Keys.F11:
						buttonOk_Clicked(null, null);
						return true;
					case Keys.Escape:
					case Keys.F12:
						buttonCancel_Clicked(null, null);
						return true;
				}
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		/// <summary>
		/// Shows the card payment centred on the primary screen and returns the split; Proceed is
		/// true only when the cashier accepted it.
		/// </summary>
		public static CardPaymentParameters Show(IWin32Window owner, Albeno.Pos.CardsServer.Card card, decimal totalBefore, decimal total, bool returnedGoods)
		{
			using (Card form = new Card(card, totalBefore, total, returnedGoods))
			{
				form.Location = new Point((Screen.PrimaryScreen.Bounds.Width - form.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - form.Height) / 2);
				form.ShowDialog(owner);

				return form.parameters;
			}
		}
	}
}
