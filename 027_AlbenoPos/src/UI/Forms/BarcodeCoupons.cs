using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Discounts;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Entry of bar-code discount coupons for the current receipt. Each code is offered to the
	/// receipt modifiers (ReceiptModifiersManager.Accept, with this form as the extension that asks
	/// the cashier); an accepted code joins the receipt's coupons, gets its coupon line on the
	/// receipt and is written to the till's timeline. A typed code starts with the fixed part of
	/// the bill discount bar codes; a scanned one comes whole. OnEnterSCO does the same for a code
	/// the self-checkout sends and returns the refusal as text instead of showing it.
	/// </summary>
	internal class BarcodeCoupons : Base, IModifierAcceptorExtension
	{
		// Timeline log types of the coupon entries (LogPosTimeline), beside the event codes
		// MLP_COUPON_FORM_IN, MLP_COUPON_INPUT and MLP_COUPON_FORM_OUT.
		private const short LogFormIn = 40;
		private const short LogInput = 41;
		private const short LogFormOut = 42;

		private readonly ReceiptModifiersManager manager;
		private readonly IList<string> coupons;
		private readonly string fixedPart;
		private readonly ILogOnPos logOnPos;
		private readonly IReceiptsNonItemManager receipts;

		private System.ComponentModel.IContainer components;
		private Albeno.Pos.UI.Controls.Header header;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.What whatCoupon;
		private Albeno.Pos.UI.Controls.Results resultsCoupons;
		private LabelAlert statusFrame;

		public BarcodeCoupons(ReceiptModifiersManager manager, IList<string> coupons, string fixedPart, ILogOnPos logOnPos, IReceiptsNonItemManager receipts)
		{
			this.manager = manager;
			this.coupons = coupons;
			this.fixedPart = fixedPart ?? string.Empty;
			this.logOnPos = logOnPos;
			this.receipts = receipts;

			InitializeComponent();
			this.statusFrame.Text = Strings.List[430];
			ResetCode();
			BindCoupons();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.header = new Albeno.Pos.UI.Controls.Header();
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.whatCoupon = new Albeno.Pos.UI.Controls.What();
			this.resultsCoupons = new Albeno.Pos.UI.Controls.Results();
			this.statusFrame = new LabelAlert();
			this.SuspendLayout();
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.header.Location = new System.Drawing.Point(0, 0);
			this.header.Name = "header";
			this.header.Ptr = 417;
			this.header.Size = new System.Drawing.Size(700, 40);
			this.header.TabIndex = 2;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Ptr = 631;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// statusFrame
			// 
			this.statusFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.statusFrame.BackColor = System.Drawing.Color.White;
			this.statusFrame.BojaBackDefault = System.Drawing.SystemColors.Control;
			this.statusFrame.BojaFadeIn = System.Drawing.Color.Black;
			this.statusFrame.BojaFadeOut = System.Drawing.Color.Black;
			this.statusFrame.BojaStatic = System.Drawing.Color.Black;
			this.statusFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.statusFrame.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.statusFrame.Location = new System.Drawing.Point(2, 50);
			this.statusFrame.Name = "statusFrame";
			this.statusFrame.Size = new System.Drawing.Size(796, 60);
			this.statusFrame.TabIndex = 14;
			this.statusFrame.Text = "...";
			this.statusFrame.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// whatCoupon
			// 
			this.whatCoupon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.whatCoupon.Location = new System.Drawing.Point(0, 120);
			this.whatCoupon.MaximalLength = 50;
			this.whatCoupon.Name = "whatCoupon";
			this.whatCoupon.Size = new System.Drawing.Size(800, 40);
			this.whatCoupon.TabIndex = 10;
			// 
			// resultsCoupons
			// 
			this.resultsCoupons.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.resultsCoupons.Enabled = false;
			this.resultsCoupons.Location = new System.Drawing.Point(0, 170);
			this.resultsCoupons.Name = "resultsCoupons";
			this.resultsCoupons.Size = new System.Drawing.Size(800, 430);
			this.resultsCoupons.TabIndex = 3;
			// 
			// BarcodeCoupons
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 19);
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(184)))), ((int)(((byte)(181)))), ((int)(((byte)(169)))));
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.resultsCoupons);
			this.Controls.Add(this.whatCoupon);
			this.Controls.Add(this.statusFrame);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.header);
			this.Font = new System.Drawing.Font("Tahoma", 11.25F);
			this.Name = "BarcodeCoupons";
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Offers the code to the receipt modifiers; an empty result means it was accepted,
		/// otherwise the result is the reason of the refusal.
		/// </summary>
		private string Accept(string barcode)
		{
			try
			{
				this.manager.Accept(barcode, this);
			}
			catch (SilentAcceptorException exc)
			{
				return exc.Message;
			}
			catch (AcceptorException exc)
			{
				return new Errors(exc.ErrorPtr).Message;
			}

			this.coupons.Add(barcode);
			this.receipts.AddNonItem(barcode, ReceiptItemStatusType.Coupon, string.Empty);
			this.logOnPos.ActionLogInput("[INFO] [KUPON]", LogInput, ILogOnPosType.MLP_COUPON_INPUT, barcode);

			return string.Empty;
		}

		/// <summary>
		/// A coupon the self-checkout sends: accepted as one entered here, without showing anything.
		/// Returns an empty string when the coupon was accepted, otherwise the reason of the refusal.
		/// </summary>
		public string OnEnterSCO(string barcode)
		{
			return Accept(barcode);
		}

		private void ResetCode()
		{
			this.whatCoupon.Buffer = this.fixedPart;
			this.whatCoupon.Invalidate();
		}

		private void BindCoupons()
		{
			Albeno.Pos.Search.ResultCollection list = new Albeno.Pos.Search.ResultCollection();
			int index = 1;
			foreach (string coupon in this.coupons)
			{
				list.Add(new Albeno.Pos.Search.Result(0, index, coupon));
				index++;
			}
			this.resultsCoupons.List = list;
		}

		protected override void OnShown(EventArgs e)
		{
			this.logOnPos.ActionLog("[INFO] [KUPONI - ULAZ]", LogFormIn, ILogOnPosType.MLP_COUPON_FORM_IN);
			base.OnShown(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			this.logOnPos.ActionLog("[INFO] [KUPONI - IZLAZ]", LogFormOut, ILogOnPosType.MLP_COUPON_FORM_OUT);
			base.OnClosed(e);
		}

		private void buttonOk_Clicked(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override bool OnEnter()
		{
			string barcode = this.whatCoupon.Buffer;
			// Only the fixed part (or nothing) typed: nothing to offer.
			if (barcode.Length == 0 || barcode == this.fixedPart)
			{
				return true;
			}

			string error = Accept(barcode);
			if (error.Length == 0)
			{
				this.statusFrame.Text = barcode;
				BindCoupons();
			}
			else
			{
				this.statusFrame.Text = string.Format("{0}: {1}", barcode, error);
			}
			ResetCode();

			return true;
		}

		/// <summary>
		/// A scanned code comes whole and is entered at once.
		/// </summary>
		public override void OnBuffer(string buffer)
		{
			this.whatCoupon.Buffer = buffer;
			OnEnter();
		}

		protected override bool OnDigit(char digit)
		{
			this.whatCoupon.OnDigit(digit);
			return true;
		}

		protected override bool OnLetter(char letter)
		{
			this.whatCoupon.OnLetter(letter);
			return true;
		}

		/// <summary>
		/// Delete clears the typed code back to the fixed part.
		/// </summary>
		protected override bool OnDelete()
		{
			ResetCode();
			return true;
		}

		protected override bool OnEscape()
		{
			DialogResult = DialogResult.Cancel;
			Close();
			return true;
		}

		#region IModifierAcceptorExtension

		/// <summary>
		/// The item a trade-item coupon applies to: the cashier scans its bar code, or picks it from
		/// the receipt's items when the sector shows that list (explicitChoice). Null when the
		/// cashier gives up; on the self-checkout, where no dialog is shown, at once.
		/// </summary>
		public string Extend(string identifier, bool explicitChoice, IList<ReceiptRecord> records)
		{
			if (Albeno.Pos.SCO.Configuration.JE_SCO)
			{
				return null;
			}

			using (TradeItemChoice choice = new TradeItemChoice(Strings.List[460], Strings.List[464], explicitChoice ? records : new List<ReceiptRecord>()))
			{
				if (choice.ShowDialog(this) != DialogResult.OK)
				{
					return null;
				}
				return choice.DialogText;
			}
		}

		public bool AskForChoice(string message, string footer)
		{
			return Permit.Show(this, message, footer);
		}

		public void ShowMessage(string header, string message, string footer)
		{
			Message.Show(this, header, message, footer);
		}

		#endregion
	}
}
