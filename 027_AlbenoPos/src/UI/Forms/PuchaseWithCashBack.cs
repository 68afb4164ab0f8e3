/*
 * A modal dialog for choosing a cash back amount. It lists one entry per preset amount and, when
 * not fiscalizing online, an entry for typing a custom amount. Picking a preset sends its value to
 * the digit pad through OnEnter, while the custom entry shows the text box and pad. Enter (for a
 * typed amount), F7 and the sales button lead to CashBack, which validates, asks for confirmation
 * and closes with OK, leaving the amount in CashBackAmount. Escape, F8 and the close button cancel
 * with 0.
 */
namespace Albeno.Pos.UI.Forms {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using Albeno.Pos;
	using Albeno.Pos.Devices;
	using Albeno.Pos.Formats;
	using Albeno.Pos.Hosts;
	using static Albeno.Pos.Search;
	using Albeno.Pos.SCO;
	using Albeno.Pos.UI.Controls;

	using Deposit = Albeno.Pos.Devices.Deposit;
	using Digits = Albeno.Pos.Formats.Digits;

	internal class PuchaseWithCashBack : Base  {

		#region Private

		private readonly Host host;
		private readonly bool registeredLoyalty ;
		private Results resultsSearch;
		private ResultCollection results = new ResultCollection();
		private PaymentType paymentType = PaymentType.Cash;
		/// <summary>
		/// Digit count of the configured maximum; it limits the text box and sets PaidHeader's
		/// length bound.
		/// </summary>
		private readonly int amountMaximalLength = 4;
		private decimal cashBackAmount = 0.0m;
		private readonly decimal minPuchaseWithCashBackValue = 1m;
        /// <summary>
        /// Chooses the cash-on-hand figure: deposit.CashOnly when true, deposit.Status otherwise.
        /// </summary>
        private bool onLineFiscalization = false;
		private Label lbFooter;
		private Deposit deposit;
		private System.ComponentModel.IContainer components;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Albeno.Pos.UI.Controls.TextInput textAmount;
		private Albeno.Pos.UI.Controls.Digits digits;
		private Albeno.Pos.UI.Controls.Button buttonSales;
        
		#endregion

		#region Strings

		//PuchaseWithCashBack

		int Prodaja_i_isplata_gotovine = 864;
		/// <summary>
		/// Indexes into Strings.List for this dialog's texts.
		/// </summary>
		int Isplata_gotovine = 865;
		int Unos_iznosa_za_isplatu_gotovine = 866;
		int Niste_uneli_iznos_za_isplatu_gotovine = 867;
		int Nedovoljan_iznos_gotovine_u_kasi = 868;
		int Iznos_gotovine_u_kasi = 869;
		int Iznos_nije_u_dozvoljenim_granicama = 870;
		int Potvrdite_Iznos_Za_Isplatu_Gotovine = 871;

		#endregion Strings

		public PuchaseWithCashBack(Host host, Deposit deposit, bool onLineFiscalization) {

			this.host = host;

			InitializeComponent();

			// WS_EX_COMPOSITED makes Windows paint the form and its children double-buffered,
			// which reduces flicker.
			int pv = NativeWinAPI.GetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE);
			pv |= NativeWinAPI.WS_EX_COMPOSITED;
			NativeWinAPI.SetWindowLong(this.Handle, NativeWinAPI.GWL_EXSTYLE, pv);
			this.deposit = deposit;

			if ( !Touch ) {
				buttonEnd.Visible = digits.Visible = false;
			}

			// za textbox
			textAmount.Title = Strings.List[Unos_iznosa_za_isplatu_gotovine];
			textAmount.Message = Strings.List[472];
			textAmount.MinimalLength = 0;
			digits.Owner = textAmount;
			textAmount.TextChanged += new EventHandler(TextAmountOnTextChanged);
			buttonSales.Ptr = Isplata_gotovine;

			// create predefined buttons
			int line = 1;
			// Each preset becomes an entry whose Ptr is the amount itself, so 1000 shows as 1000
			// followed by the currency short name. The custom entry added after the presets has
			// Ptr -1 and is offered only when not fiscalizing online.
			foreach ( int predefined in host.User.Point.Sector.PurchaseWithCashBackConfiguration.PurchaseWithCashBackPRedefinedValues ) {
				results.Add(new Result(predefined, line++, string.Format("{0} {1}", predefined, host.User.Point.Sector.Unit.CurrencyDisplayShortName), string.Empty, new object[1]));
			}

			// create custom button
			if (onLineFiscalization == false)
			    results.Add(new Result( -1, line, Strings.List[Unos_iznosa_za_isplatu_gotovine].ToUpper(), string.Empty, new object[1]));

			resultsSearch.ResultExtendedPreviewModel = ResultExtendedPreviewModel.RegularPreview;
			resultsSearch.List = results;
			// The handler is also called once right after subscribing, so the initially selected
			// entry sets up the form and a preset is sent to the pad at once.
			resultsSearch.CurrentChanged += new EventHandler(resultsSearch_CurrentChanged);

			// initial call
			resultsSearch_CurrentChanged(null, null);
			// ako ima vrednost za max value

			amountMaximalLength = host.User.Point.Sector.PurchaseWithCashBackConfiguration.PurchaseWithCashBackMaxValueGlobal.ToString().Length == 0 ? 4 : host.User.Point.Sector.PurchaseWithCashBackConfiguration.PurchaseWithCashBackMaxValueGlobal.ToString().Length;

			// za textbox
			textAmount.MaximalLength = amountMaximalLength;

            this.onLineFiscalization = onLineFiscalization;

			lbFooter.Text = string.Format("Stanje gotovine u kasi = {0}", (onLineFiscalization ? deposit.CashOnly : deposit.Status).ToString("0.00", Digits.Local));
		}

		/// <summary>
		/// Clears the pad first. A preset (Ptr &gt; 0) hides the text box and pad and passes the
		/// amount on through OnEnter, while the custom entry shows them for typing. Nothing happens
		/// in the designer or when the list is empty.
		/// </summary>
		private void resultsSearch_CurrentChanged(object sender, EventArgs e) {
			if ( this.DesignMode ) {
				return;
			}

			digits.OnReset();

			if ( results.Count == 0 ) {
				return;
			}

			if ( results[resultsSearch.Current].Ptr > 0) {
				digits.Visible = false;
				textAmount.Visible = false;
				OnEnter();
			}
			else {
				digits.Visible = true;
				textAmount.Visible = true;
			}
		}

		/// <summary>
		/// With the box empty and a preset selected, sends the preset to the pad as two-decimal
		/// text, e.g. 1000 as 1000.00 in local format. With the pad shown and a positive typed
		/// amount, runs CashBack. Anything else, including an exception, returns false.
		/// </summary>
		protected override bool OnEnter() {
			try
			{
				// za predefined prvo vrednosti
				// predefinisani iznosi formatirani
				if ( string.IsNullOrEmpty(textAmount.Buffer) && results[resultsSearch.Current].Ptr > 0 ) {
					digits.OnPacket(results[resultsSearch.Current].Ptr.ToString("0.00", Digits.Local));
					return true;
				}

				// isplata custom
				if ( digits.Visible && !string.IsNullOrEmpty(textAmount.Buffer) && Converter.Convert2Decimal(textAmount.Buffer) > 0) {
					CashBack();
					return true;
				}
			}
			catch
			{
				
			}
			return false;
		}

		protected override void Dispose(bool disposing) {
			if ( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.textAmount = new Albeno.Pos.UI.Controls.TextInput();
            this.digits = new Albeno.Pos.UI.Controls.Digits();
            this.buttonSales = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.lbFooter = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(400, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 632;
            this.buttonEnd.Size = new System.Drawing.Size(240, 40);
            this.buttonEnd.TabIndex = 8;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // textAmount
            // 
            this.textAmount.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.textAmount.Keyboard = Albeno.Pos.UI.KeyboardType.Numeric;
            this.textAmount.Location = new System.Drawing.Point(160, 219);
            this.textAmount.Masked = false;
            this.textAmount.MaximalLength = 5;
            this.textAmount.MinimalLength = 3;
            this.textAmount.Name = "textAmount";
            this.textAmount.Size = new System.Drawing.Size(480, 140);
            this.textAmount.TabIndex = 9;
            this.textAmount.UseDecimalNumber = false;
            this.textAmount.Visible = false;
            this.textAmount.EditsEnter += new System.EventHandler(this.textAmount_EditsEnter);
            // 
            // digits
            // 
            this.digits.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.digits.Location = new System.Drawing.Point(280, 360);
            this.digits.Name = "digits";
            this.digits.Size = new System.Drawing.Size(240, 240);
            this.digits.TabIndex = 10;
            this.digits.Visible = false;
            // 
            // buttonSales
            // 
            this.buttonSales.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonSales.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonSales.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonSales.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonSales.Enabled = false;
            this.buttonSales.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSales.Location = new System.Drawing.Point(160, 0);
            this.buttonSales.Name = "buttonSales";
            this.buttonSales.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonSales.Ptr = 741;
            this.buttonSales.Size = new System.Drawing.Size(239, 40);
            this.buttonSales.TabIndex = 12;
            this.buttonSales.Clicked += new System.EventHandler(this.buttonSales_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.resultsSearch.Location = new System.Drawing.Point(118, 42);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(563, 176);
            this.resultsSearch.TabIndex = 13;
            // 
            // lbFooter
            // 
            this.lbFooter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lbFooter.BackColor = System.Drawing.Color.White;
            this.lbFooter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbFooter.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lbFooter.ForeColor = System.Drawing.Color.FromArgb(75, 60, 60);
            this.lbFooter.Location = new System.Drawing.Point(568, 555);
            this.lbFooter.Name = "lbFooter";
            this.lbFooter.Size = new System.Drawing.Size(229, 42);
            this.lbFooter.TabIndex = 14;
            this.lbFooter.Text = "...";
            this.lbFooter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PuchaseWithCashBack
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.lbFooter);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonSales);
            this.Controls.Add(this.digits);
            this.Controls.Add(this.textAmount);
            this.Controls.Add(this.buttonEnd);
            this.Name = "PuchaseWithCashBack";
            this.Text = "PuchaseWithCashBack";
            this.ResumeLayout(false);

		}

		/// <summary>
		/// The sales button is enabled only while the box has text; ValidatePayment checks the
		/// value itself.
		/// </summary>
		private void TextAmountOnTextChanged(object sender, EventArgs eventArgs) {
			buttonSales.Enabled = !string.IsNullOrEmpty(textAmount.Buffer);
		}

		/// <summary>
		/// These key overrides forward to the pad or the list and report the key as handled.
		/// </summary>
		protected override bool OnDelete() {
			// dodato za novi dizajn
			digits.OnDelete();
			return true;
		}

		protected override bool OnDigit(char digit) {
			// dodato za novi dizajn
			digits.OnDigit(digit);
			return true;
		}

		protected override bool OnDecimal() {
			digits.OnDecimal();
			return true;
		}

		protected override bool OnArrow(Keys keys) {
			resultsSearch.OnArrow(keys);
			return true;
		}

		protected override bool OnEscape() {
			buttonEnd_Clicked(this, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// F7 confirms and F8 cancels; any other key is still reported as handled.
		/// </summary>
		protected override bool OnAlt(Keys keys) {
			switch ( keys ) {
			    case Keys.F7: {
					CashBack();
			    	break;
			    }
			    case Keys.F8: {
					OnClose(); 
			    	break;
			    }
			}
			return true;
		}

		private void buttonEnd_Clicked(object sender, EventArgs e) {
			OnClose();
		}

		private void textAmount_EditsEnter(object sender, EventArgs e) {
			OnEnter();
		}

		private void buttonSales_Clicked(object sender, EventArgs e) {
			if ( this.DesignMode ) {
				return;
			}
			CashBack();
		}

		/// <summary>
		/// Zeroes the amount so a cancelled dialog reports 0; setting DialogResult closes the form
		/// when it was shown with ShowDialog.
		/// </summary>
		private void OnClose() {

			if ( this.DesignMode ) {
				return;
			}
			cashBackAmount = 0.0m;
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The amount is stored and the dialog closed with OK only after validation and the
		/// cashier's approval of the displayed amount. A rejection keeps the dialog open.
		/// </summary>
		private void CashBack() {

			if ( ! ValidatePayment() ) {
				return;
			}

			// potvrda iznosa cash back
			if ( ! Permit.Show(this, Strings.List[Potvrdite_Iznos_Za_Isplatu_Gotovine], string.Format("{0} {1}",Converter.Convert2Decimal(Convert.ToDecimal(textAmount.Buffer, Digits.Local)).ToString("0.00", Digits.Local), host.User.Point.Sector.Unit.CurrencyDisplayShortName), textAmount.Location) ) {
				return ;
			}
		    cashBackAmount = Converter.Convert2Decimal(Convert.ToDecimal(textAmount.Buffer, Digits.Local));

			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Stops at the first failing check and shows its message. The checks are: amount positive,
		/// not above cash on hand, between the minimum and the configured maximum, then
		/// PaidHeader's length check. Example: with 3000.00 on hand and a 5000 maximum, 4000 is
		/// within the limits but fails the cash check.
		/// </summary>
		private bool ValidatePayment() {
			decimal amount = Converter.Convert2Decimal(Convert.ToDecimal(textAmount.Buffer, Digits.Local));

			// validate if payment is null -> is <= 0.0m
			if ( amount <= 0.0m ) {
				Message.Show(this, Strings.List[0], string.Empty, Strings.List[Niste_uneli_iznos_za_isplatu_gotovine], textAmount.Location);
				return false;
			}

			// if payment value is over status in depo send messge for borowed. 
			if ( amount > (onLineFiscalization ? deposit.CashOnly : deposit.Status) ) {
				Message.Show(this, Strings.List[0], string.Format("{0}: {1}", Strings.List[Iznos_gotovine_u_kasi], (onLineFiscalization ? deposit.CashOnly : deposit.Status)), Strings.List[Nedovoljan_iznos_gotovine_u_kasi], textAmount.Location);
				return false;
			}

			// ovdje se definise od do pod kojim mogucnostima da se vrsi isplata
			// min 1 KM, max iz sifra_Placanje_cash_back_Limit_Max
			if (amount < minPuchaseWithCashBackValue || amount > host.User.Point.Sector.PurchaseWithCashBackConfiguration.PurchaseWithCashBackMaxValueGlobal) {
				Message.Show(this, Strings.List[2], Strings.List[Iznos_nije_u_dozvoljenim_granicama], string.Format("{0} - {1} " + host.User.Point.Sector.Unit.CurrencyDisplayShortName, minPuchaseWithCashBackValue.ToString("0.00", Digits.Local), host.User.Point.Sector.PurchaseWithCashBackConfiguration.PurchaseWithCashBackMaxValueGlobal.ToString("0.00", Digits.Local)), textAmount.Location);
				return false;
			}

			if (!PaidHeader(amount)) {
				Message.Show(this, Strings.List[2], Strings.List[Iznos_nije_u_dozvoljenim_granicama], string.Format("{0} - {1} " + host.User.Point.Sector.Unit.CurrencyDisplayShortName, minPuchaseWithCashBackValue.ToString("0.00", Digits.Local), host.User.Point.Sector.PurchaseWithCashBackConfiguration.PurchaseWithCashBackMaxValueGlobal.ToString("0.00", Digits.Local)), textAmount.Location);
                return false;
			}

			return true;
		}

        /// <summary>
        /// Accepts the PaidFilter result when its Digits.Neutral text is at most three characters
        /// longer than the maximum's digit count, so a 5000 maximum allows 7 characters. Any
        /// exception rejects the amount.
        /// </summary>
        private bool PaidHeader(decimal amount)
        {
            try
            {
                var pay_value = Fiscals.PaidFilter(amount).ToString(Digits.Neutral);

                if (pay_value.Length <= amountMaximalLength + 3)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

		#region Public

		/// <summary>
		/// Holds the confirmed amount after an OK close; OnClose resets it to 0.
		/// </summary>
		public decimal CashBackAmount {
			get {
				return cashBackAmount;
			}
		}

		#endregion Public
	}
}
