/*
 * Shows a dialog for paying part or all of an amount with a selected web-credit payment method and
 * reports how the amount splits. The constructor fills the method list and gives the amount to the
 * `CashUp` control. Digit, decimal and delete keys go to the on-screen keypad, and arrow keys move
 * through the method list. Enter or the OK button calls `paidPaids.OnEnter`. The control's
 * `EditsEnter` event handler records the chosen method's id, the credited amount and the
 * remainder, then closes the form. Callers read those three properties after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
	internal class PaidsWebCredit : Base
	{
		private readonly Draft draft;
		private readonly bool border;
		private Base buffer;
        private readonly int paidHeader;
        private PaymentCollection result;
        private readonly IList<LoyaltyVoucher> usedLoyaltyVouchers;
		private Panel panelPaids;
		private Panel holderPaids;
		private Digits digitsPaids;
		private CashUp paidPaids;
        /// <summary>
        /// Full amount to be paid, and the base from which `TotalRemainder` is derived.
        /// </summary>
        private decimal Total;
        /// <summary>
        /// Stays -1 unless `paidPaids_EditsEnter` runs, so a caller can tell a confirmed choice
        /// from a dialog closed with End or Escape.
        /// </summary>
        private int idPaymentType = -1;
        private bool exitEnabled = false;
        private PaymentMethodsWebCredits depositsList;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private System.ComponentModel.Container components = null;
		private decimal totalRemainder;
		private decimal totalWebCredit;

		/// <param name="header">The number of digits for payments.</param>
        /// <param name="paymentMethodDictionary">Lista webcredit objesgtog</param>
        public PaidsWebCredit(decimal total, bool border, int header, IList<PaymentSubmethod> paymentMethodDictionary,bool allowCombinePaymentWebCredit)
		{
			// Must run first, because every following line uses a control that it creates.
			InitializeComponent();
            this.depositsList.List = paymentMethodDictionary;
            this.Total = total;
			this.paidPaids.Header = this.Total;
			this.border = border;
			this.paidHeader = header;
			this.paidPaids.PaidHeader = header;
            if(allowCombinePaymentWebCredit)
                digitsPaids.Owner  = paidPaids;
            // Without touch the whole bottom holder (OK, End and keypad) is hidden, and the key
            // overrides below drive the form instead.
            if (!Touch)
				this.holderPaids.Visible = false;
			this.exitEnabled = true;
            this.digitsPaids.Visible = allowCombinePaymentWebCredit;
            depositsList.HeaderCaptionText = Strings.List[598];

		}
        
        private void SetExitEnabled(bool enabled)
		{
			this.exitEnabled = enabled;
			this.buttonEnd.Enabled = enabled;
		}
        
        /// <summary>
        /// Formats the filtered amount as neutral digits and accepts it when its length is at most
        /// `header + 3`. For example, if the formatted text is "12345.67" (8 characters), header 5
        /// gives true and header 4 gives false. Any exception during filtering or formatting yields
        /// false.
        /// </summary>
        public static bool PaidHeader(decimal paid, int header)
		{
			try
			{
				string datum = Albeno.Pos.Devices.Fiscals.PaidFilter(paid).ToString(Formats.Digits.Neutral);
				if (datum.Length <= header + 3)
					return true;
			}
			catch
			{
			}
			return false;
		}
		
		
		private void InitializeComponent()
		{
            this.panelPaids = new System.Windows.Forms.Panel();
            this.depositsList = new Albeno.Pos.UI.Controls.PaymentMethodsWebCredits();
            this.paidPaids = new Albeno.Pos.UI.Controls.CashUp();
            this.holderPaids = new System.Windows.Forms.Panel();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.digitsPaids = new Albeno.Pos.UI.Controls.Digits();
            this.panelPaids.SuspendLayout();
            this.holderPaids.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPaids
            // 
            this.panelPaids.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.panelPaids.Controls.Add(this.depositsList);
            this.panelPaids.Controls.Add(this.paidPaids);
            this.panelPaids.Controls.Add(this.holderPaids);
            this.panelPaids.Location = new System.Drawing.Point(160, 0);
            this.panelPaids.Name = "panelPaids";
            this.panelPaids.Size = new System.Drawing.Size(480, 640);
            this.panelPaids.TabIndex = 0;
            // 
            // depositsList
            // 
            this.depositsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.depositsList.Header = 0M;
            this.depositsList.HeaderCaptionText = "";
            this.depositsList.Location = new System.Drawing.Point(1, 1);
            this.depositsList.Name = "depositsList";
            this.depositsList.Size = new System.Drawing.Size(478, 318);
            this.depositsList.TabIndex = 21;
            // 
            // paidPaids
            // 
            this.paidPaids.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.paidPaids.Location = new System.Drawing.Point(0, 319);
            this.paidPaids.Name = "paidPaids";
            this.paidPaids.Size = new System.Drawing.Size(480, 81);
            this.paidPaids.TabIndex = 2;
            this.paidPaids.EditsEnter += new System.EventHandler(paidPaids_EditsEnter);
            // 
            // holderPaids
            // 
            this.holderPaids.Controls.Add(this.buttonOk);
            this.holderPaids.Controls.Add(this.buttonEnd);
            this.holderPaids.Controls.Add(this.digitsPaids);
            this.holderPaids.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.holderPaids.Location = new System.Drawing.Point(0, 400);
            this.holderPaids.Name = "holderPaids";
            this.holderPaids.Size = new System.Drawing.Size(480, 240);
            this.holderPaids.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonOk.Location = new System.Drawing.Point(0, 180);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonOk.Ptr = 47;
            this.buttonOk.Size = new System.Drawing.Size(80, 60);
            this.buttonOk.TabIndex = 25;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // buttonEnd
            // 
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(0, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(80, 60);
            this.buttonEnd.TabIndex = 26;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // digitsPaids
            // 
            this.digitsPaids.Location = new System.Drawing.Point(240, 0);
            this.digitsPaids.Name = "digitsPaids";
            this.digitsPaids.Size = new System.Drawing.Size(240, 240);
            this.digitsPaids.TabIndex = 13;
            // 
            // PaidsWebCredit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 640);
            this.Controls.Add(this.panelPaids);
            this.MinimumSize = new System.Drawing.Size(640, 640);
            this.Name = "PaidsWebCredit";
            this.panelPaids.ResumeLayout(false);
            this.holderPaids.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		private void buttonEnd_Clicked(object sender, EventArgs e)
		{
			// While `exitEnabled` is false, End is ignored.
			if (!this.exitEnabled)
				return;
			Close();
		}

		private void buttonOk_Clicked(object sender, EventArgs e)
		{
			this.paidPaids.OnEnter();
		}

        private void paidPaids_EditsEnter(object sender, EventArgs e)
        {
            // Reads whichever web-credit method is current in the list at the moment of
            // confirmation.
            this.idPaymentType = this.depositsList.PaymentMethodsWebCredit.Id;

            // For example, Total 100 with 30 entered gives a remainder of 70 and a web credit of
            // 30.
            totalRemainder = this.Total - this.paidPaids.Total;
            totalWebCredit = paidPaids.Total;
            Close();
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		protected override bool OnArrow(Keys keys)
		{
			this.depositsList.OnArrow(keys);
			return true;
		}

		public override void OnBuffer(string buffer)
		{
			try { this.buffer.OnBuffer(buffer); } catch { }
		}

		protected override bool OnDecimal()
		{
			this.digitsPaids.OnDecimal();
			return true;
		}

		protected override bool OnDelete()
		{
			this.digitsPaids.OnDelete();
			return true;
		}

		protected override bool OnDigit(char digit)
		{
			this.digitsPaids.OnDigit(digit);
			return true;
		}

		protected override bool OnEnter()
		{
			this.paidPaids.OnEnter();
			return true;
		}

		protected override bool OnEscape()
		{
			// When exit is disabled, this returns false without closing the form.
			if (!this.exitEnabled)
				return false;
			Close();
			return true;
		}

		protected override bool OnMultiply()
		{
			return true;
		}

		protected override bool OnOperator(Keys keys)
		{
			switch (keys)
			{
				case Keys.Y:
					// The Y operator key acts as the OK button, but only while that button is
					// enabled.
					if (this.buttonOk.Enabled)
						this.buttonOk_Clicked(null, null);
					break;
			}
			return true;
		}

		protected override bool OnTab()
		{
			return true;
		}

        #region Properties

        public override bool BufferPushOnOwnedForm
        {
            get 
            {
                return true;
            }
        }

        public int IdPaymentType
        {
            get
            {
                return this.idPaymentType;
            }
        }

        public decimal TotalRemainder
        {
            get
            {
                return this.totalRemainder;
            }
        }

        public decimal TotalWebCredit
        {
            get
            {
                return this.totalWebCredit;
            }
        }
        #endregion
	}
}
