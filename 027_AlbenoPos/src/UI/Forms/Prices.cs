/*
 * Runs a price-check screen: a scanned or typed barcode is looked up through the host, and the
 * article's price, its discount list and, when enabled, a loyalty or card price are shown.
 * Barcodes matching either scale pattern are split into an article code and a quantity, and for
 * weighed articles the amount is quantity times unit price. When the pricer argument is 1, each
 * successful lookup is logged and an alert frame is hidden. The loyalty checks rely on the
 * comparator and card type that the host lookup fills in through ref parameters, so they run only
 * after a lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using System.Linq;
using System.Text.RegularExpressions;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Discounts;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>
	/// Prices - cene
	/// </summary>
	internal class Prices : Base
	{
		/// <summary>
		/// Bit tested in the record's Flags; when set, the scale quantity is applied to the price.
		/// </summary>
		private const long WeighFlag = 4L;
		/// <summary>
		/// Divisor for the five-digit scale quantity field, e.g. "01250" gives 1250 / 1000 = 1.25.
		/// </summary>
		private const decimal ScalesAmountMultiplier = 1000m;

		private Host Host;
		private int Lang;
		private int Year;
		private int Unit;
		private int Pricer;
		
		private System.Windows.Forms.Panel panelPrices;
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.Panel holderDigits;
		private Controls.Barcode barcodePrices;
		private Controls.Digits digitsPrices;
		private Controls.Header headerRecord;
		private Controls.Header headerSearch;
		private Controls.Discounts discountsPrices;
		private Controls.Button buttonEnd;
		private Controls.Price pricePrices;
		private LabelAlertFrame statusFrame;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private int fkOrgUnit;

		/// <summary>
		/// Filled by Host.Price through a ref argument and then used by CheckIdentifier, so it is
		/// only read after a lookup has run.
		/// </summary>
		private ILoyaltySeriesComparator LoyaltyComparator;

		/// <summary>
		/// Also filled by Host.Price through a ref argument; it selects the wording of the loyalty
		/// price label.
		/// </summary>
		private LoyaltyCardType LoyaltyCardType;

		/// <summary>
		/// 0 - bez provere loyalty cene, vece od 0 - prikaz loyalty cene, 2 - i cene za karticu
		/// </summary>
		private readonly int enableLoyaltyPriceCheck;
		/// <summary>
		/// Customer card identifier; it stays empty unless the loyalty constructor supplies one.
		/// </summary>
		private string LoyaltyCustomerIdentifier = string.Empty;
		/// <summary>
		/// A pricer of 1 switches the price control into recorded mode and adds the alert frame;
		/// without touch input the on-screen keypad is hidden.
		/// </summary>
		public Prices(Host host, int unit, int lang, int year, int pricer)
		{
			InitializeComponent();

			Host = host;
			Lang = lang;
			Pricer = pricer;
			Year = year;
			Unit = unit;

			digitsPrices.Owner = barcodePrices;
			
			if (!Touch)
			{
				holderDigits.Visible = false;
			}

			fkOrgUnit = host.GetFkOrgUnit(unit, host.PosNumber);

            pricePrices.IsRecorded = pricer == 1;

            if (pricePrices.IsRecorded)
            {
                this.InitializeComponentAlert();
            }
		}

        /// <summary>
        /// Runs the base constructor first, so the controls exist before the loyalty settings are
        /// stored; a null identifier becomes empty so the later Length and Substring calls have a
        /// string to work on.
        /// </summary>
        public Prices(Host host, int unit, int lang, int year, int pricer,string loyaltyCustomerIdentifier ,int enableLoyaltyPriceCheck) : this(host, unit, lang, year, pricer)
        {
			LoyaltyCustomerIdentifier = loyaltyCustomerIdentifier ?? string.Empty;
			this.enableLoyaltyPriceCheck = enableLoyaltyPriceCheck;
        }

        /// <summary>
        /// The status frame is created only here, so it exists only in recorded mode; it sits 5 px
        /// above the bottom of the price control, at y = 578 - 35 - 5 = 538.
        /// </summary>
        void InitializeComponentAlert()
        {
            this.statusFrame = new LabelAlertFrame(Strings.List[647], System.Drawing.Color.Black, System.Drawing.SystemColors.Control, System.Drawing.Color.FromArgb(195, 194, 184), System.Drawing.Color.FromArgb(107, 28, 28), new System.Drawing.Size(this.pricePrices.Width - 10, 35), 3);
            this.statusFrame.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusFrame.Name = "label1";
            this.statusFrame.Size = new System.Drawing.Size(this.pricePrices.Width - 10, 35);
            this.statusFrame.Location = new System.Drawing.Point(5, this.pricePrices.Height - this.statusFrame.Height - 5);
            this.statusFrame.TabIndex = 12;
            this.statusFrame.Text = Strings.List[647];

            this.pricePrices.Controls.Add(this.statusFrame);
        }

		#region ReceiptItem

		/// <summary>
		/// Host.Price fills a new record and returns null on success; on an error the message is
		/// shown and null is returned, so callers skip the display.
		/// </summary>
		private ReceiptRecord OnPrices(string barcode)
		{
			ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
			Errors error = Host.Price(record, 2, Unit, Lang, Year, barcode, 0, Pricer, fkOrgUnit, enableLoyaltyPriceCheck, ref LoyaltyComparator, ref LoyaltyCardType);
			if (error == null)
			{
				return record;
			}

			Message.Show(this, Strings.List[2], Strings.List[0], error.Message);
		
			return null;
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			panelPrices = new System.Windows.Forms.Panel();
			pricePrices = new Albeno.Pos.UI.Controls.Price();
			headerRecord = new Albeno.Pos.UI.Controls.Header();
			panelLeft = new System.Windows.Forms.Panel();
			discountsPrices = new Albeno.Pos.UI.Controls.Discounts();
			headerSearch = new Albeno.Pos.UI.Controls.Header();
			barcodePrices = new Albeno.Pos.UI.Controls.Barcode();
			holderDigits = new System.Windows.Forms.Panel();
			buttonEnd = new Albeno.Pos.UI.Controls.Button();
			digitsPrices = new Albeno.Pos.UI.Controls.Digits();
			this.panelPrices.SuspendLayout();
			this.panelLeft.SuspendLayout();
			this.holderDigits.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPrices
			// 
			this.panelPrices.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.panelPrices.Controls.Add(this.pricePrices);
			this.panelPrices.Controls.Add(this.headerRecord);
			this.panelPrices.Controls.Add(this.panelLeft);
			this.panelPrices.Location = new System.Drawing.Point(0, 0);
			this.panelPrices.Name = "panelPrices";
			this.panelPrices.Size = new System.Drawing.Size(800, 600);
			this.panelPrices.TabIndex = 0;
			// 
			// pricePrices
			// 
			this.pricePrices.Location = new System.Drawing.Point(0, 22);
			this.pricePrices.Name = "pricePrices";
			this.pricePrices.Size = new System.Drawing.Size(390, 578);
			this.pricePrices.TabIndex = 4;
			// 
			// headerRecord
			// 
			this.headerRecord.Location = new System.Drawing.Point(0, 0);
			this.headerRecord.Name = "headerRecord";
			this.headerRecord.Ptr = 122;
			this.headerRecord.Size = new System.Drawing.Size(390, 22);
			this.headerRecord.TabIndex = 3;
			// 
			// panelLeft
			// 
			this.panelLeft.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Right;
			this.panelLeft.Controls.Add(this.discountsPrices);
			this.panelLeft.Controls.Add(this.headerSearch);
			this.panelLeft.Controls.Add(this.barcodePrices);
			this.panelLeft.Controls.Add(this.holderDigits);
			this.panelLeft.Location = new System.Drawing.Point(390, 0);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(410, 600);
			this.panelLeft.TabIndex = 0;
			// 
			// discountsPrices
			// 
			this.discountsPrices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.discountsPrices.Location = new System.Drawing.Point(0, 22);
			this.discountsPrices.Name = "discountsPrices";
			this.discountsPrices.Size = new System.Drawing.Size(410, 294);
			this.discountsPrices.TabIndex = 3;
			// 
			// headerSearch
			// 
			this.headerSearch.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerSearch.Location = new System.Drawing.Point(0, 0);
			this.headerSearch.Name = "headerSearch";
			this.headerSearch.Ptr = 123;
			this.headerSearch.Size = new System.Drawing.Size(410, 22);
			this.headerSearch.TabIndex = 2;
			// 
			// barcodePrices
			// 
			this.barcodePrices.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barcodePrices.Location = new System.Drawing.Point(0, 316);
			this.barcodePrices.MaximumLength = 25;
			this.barcodePrices.Name = "barcodePrices";
			this.barcodePrices.Size = new System.Drawing.Size(410, 44);
			this.barcodePrices.TabIndex = 1;
			this.barcodePrices.EditsEnter += new System.EventHandler(this.barcodePrices_EditsEnter);
			// 
			// holderDigits
			// 
			this.holderDigits.Controls.Add(this.buttonEnd);
			this.holderDigits.Controls.Add(this.digitsPrices);
			this.holderDigits.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.holderDigits.Location = new System.Drawing.Point(0, 360);
			this.holderDigits.Name = "holderDigits";
			this.holderDigits.Size = new System.Drawing.Size(410, 240);
			this.holderDigits.TabIndex = 0;
			// 
			// buttonEnd
			// 
			this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.buttonEnd.Location = new System.Drawing.Point(0, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(198)), ((System.Byte)(107)));
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(170, 240);
			this.buttonEnd.TabIndex = 25;
			this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// digitsPrices
			// 
			this.digitsPrices.Location = new System.Drawing.Point(170, 0);
			this.digitsPrices.Name = "digitsPrices";
			this.digitsPrices.Size = new System.Drawing.Size(240, 240);
			this.digitsPrices.TabIndex = 14;
			// 
			// Prices
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.panelPrices);
			this.Name = "Prices";
			this.panelPrices.ResumeLayout(false);
			this.panelLeft.ResumeLayout(false);
			this.holderDigits.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events

		#region buttonEnd_Clicked
		private void buttonEnd_Clicked(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		#region barcodePrices_EditsEnter
		private void barcodePrices_EditsEnter(object sender, System.EventArgs e)
		{
			// The previous article is cleared and the form repainted before the lookup, so a
			// failed lookup leaves nothing stale on screen.
			pricePrices.Record = null;
			discountsPrices.List = null;

			this.Refresh();

			try
			{
				ReceiptRecord rr;
				string buffer;
				IPriceDisplayer priceDisplayer = null;

				// 2. vage
				if (Regex.IsMatch(barcodePrices.Buffer, Host.Scales.RegularSpecial))
				{
					// The first seven characters are parsed as a number, which drops leading
					// zeros: "0012345" becomes "12345".
					int packet = int.Parse(barcodePrices.Buffer.Substring(0, 7));

					buffer = packet.ToString();

					rr = OnPrices(buffer);
					if (rr != null)
					{
						if ((rr.Flags & WeighFlag) == WeighFlag)
						{
							int quantity = int.Parse(barcodePrices.Buffer.Substring(7, 5));
							// E.g. a quantity field of "01250" and a unit price of 200 give 1.25 *
							// 200 = 250, rounded away from zero to the configured number of
							// decimals.
							decimal q = (decimal)quantity / ScalesAmountMultiplier;
							rr.Off = decimal.Round(q * rr.Price, RoundDecimalsConfiguration.NumberOfDecimals,
								MidpointRounding.AwayFromZero);
						}
						pricePrices.Record = rr;
						discountsPrices.List = rr.Discounts;
						digitsPrices.OnReset();
					}

					// 1. vage
				}
				else if (Regex.IsMatch(barcodePrices.Buffer, Host.Scales.Regular))
				{
					// Characters 2 to 6 are the article code with leading zeros dropped, e.g.
					// "2100123..." gives "00123", then "123".
					buffer = int.Parse(barcodePrices.Buffer.Substring(2, 5)).ToString();

					rr = OnPrices(buffer);
					if (rr != null)
					{
						if ((rr.Flags & WeighFlag) == WeighFlag)
						{
							int quantity = int.Parse(barcodePrices.Buffer.Substring(7, 5));
							decimal q = (decimal)quantity / ScalesAmountMultiplier;
							rr.Off = decimal.Round(q * rr.Price, RoundDecimalsConfiguration.NumberOfDecimals,
								MidpointRounding.AwayFromZero);
						}
						pricePrices.Record = rr;
						discountsPrices.List = rr.Discounts;
						digitsPrices.OnReset();
					}
				}
				else
				{
					// Any other input is looked up exactly as entered.
					rr = OnPrices(barcodePrices.Buffer);
					if (rr != null)
					{
						pricePrices.Record = rr;
						discountsPrices.List = rr.Discounts;
						digitsPrices.OnReset();
					}
				}

				// In recorded mode, a successful lookup hides the alert and is logged with the
				// user, POS number, receipt and sector.
				if (pricePrices.IsRecorded && rr != null)
				{
					try
					{
						this.statusFrame.Visible = false;
					}
					catch
					{
					}
					Host.InsertPriceListLog(rr.Ptr, Host.User.Ptr, Host.PosNumber,
					                        Host.User.Point.Receipt, Host.ConnectionString,
					                        Host.User.Point.Sector.Ptr);
				}
				// When mode 2 finds a card price, it replaces any loyalty price chosen just
				// before, because it is assigned later.
				if (rr != null && enableLoyaltyPriceCheck>0)
				{
					var item = ReceiptObjectsFactory.Instance.CreateItem();
					item.Record = rr;
					var loyaltyDiscount = GetLoyaltyDiscount(item);
					if (loyaltyDiscount != null && loyaltyDiscount.Price > 0 && CheckIdentifier(loyaltyDiscount.LoyaltySeries))
					{
						// With no series, the label names the card type; with series, it shows the
						// internal-card text or up to the first six characters of the identifier.
						priceDisplayer = new PriceDisplayer(
						loyaltyDiscount.LoyaltySeries.Count == 0 ? string.Format("CENA UZ {0} KARTICU", LoyaltyCardType == LoyaltyCardType.Internal ? "LOYALTY" : "SUPER") : (LoyaltyCardType == LoyaltyCardType.Internal ? "CENA VAŽI ZA VRSTU INTERNE KARTICE" : string.Format("CENA VAŽI ZA SERIJU: {0}", LoyaltyCustomerIdentifier.Length >= 6 ? LoyaltyCustomerIdentifier.Substring(0, 6) : LoyaltyCustomerIdentifier)),
						loyaltyDiscount.Price);
					}
					if (enableLoyaltyPriceCheck == 2)
					{
						var loyaltyCardDiscount = GetLoyaltyCardDiscount(item);
						if (loyaltyCardDiscount != null && loyaltyCardDiscount.Price > 0)
						{
							priceDisplayer = new PriceDisplayer(
								string.Format("CENA VAŽI ZA KARTICU: {0}",
									LoyaltyCustomerIdentifier.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight)),
							loyaltyCardDiscount.Price);
						}
					}
				}
				// Set to null when no loyalty price applies, which replaces the previous article's
				// loyalty line.
				this.pricePrices.PriceDisplayer = priceDisplayer;
			}
			catch
			{
				// Any exception, including a parse failure on a short or non-numeric scale
				// barcode, ends in this single generic message.
				Message.Show(this, Strings.List[2], Strings.List[0], Strings.List[79]);
			}
		}

		/// <summary>
		/// An empty discount string gives null. Otherwise the stored procedure maps it and the card
		/// number to a discount id, read from the first cell, and that id is matched against the
		/// record's card discounts. A missing result or id match gives null, and a non-numeric id
		/// throws to the caller's catch.
		/// </summary>
		private DiscountParameters GetLoyaltyCardDiscount(ReceiptItem item)
		{
			var loyaltyDiscountString = item.Record.LoyaltyCardsDiscount;
			if (loyaltyDiscountString.Length==0)
				return null;
			long IdDiscount = 0;
			const string spVratiAkcijaLoyaltyKarticaID = "sp_VratiAkcijaLoyaltyKarticaID";
			using (var res = Albeno.Pos.Hosts.Sql.KreirajDatasetErrorInfoPodaci(spVratiAkcijaLoyaltyKarticaID,new object[,] { {"@params",loyaltyDiscountString}, { "@brojkartice", LoyaltyCustomerIdentifier } },false,"hubie"))
			{
				if (res == null)
					return null;
				if (res.Tables.Count == 0)
					return null;
				if(res.Tables[0].Rows.Count==0)
					return null;
				IdDiscount = long.Parse(res.Tables[0].Rows[0][0].ToString());
			}
			var discounts = item.Record.LoyaltyCardsDiscounts;
			var output = discounts.FirstOrDefault(p => p.Id == IdDiscount);
			return output;
		}

		/// <summary>
		/// The second loop accepts any discount without series, because CheckIdentifier is true for
		/// an empty list, so the first such discount wins.
		/// </summary>
		DiscountParameters GetLoyaltyDiscount(ReceiptItem item)
		{
			//Prvo popusti vezani za seriju kartice, pa tek onda opsti loyalty popusti
			foreach (var discountParameteses in item.Record.LoyaltyDiscounts)
			{
				if (discountParameteses.LoyaltySeries.Count != 0 && CheckIdentifier(discountParameteses.LoyaltySeries))
					return discountParameteses;
			}
			foreach (var discountParameteses in item.Record.LoyaltyDiscounts)
			{
				if (discountParameteses.LoyaltySeries.Count == 0 && CheckIdentifier(discountParameteses.LoyaltySeries))
					return discountParameteses;
			}
			return null;
		}

		/// <summary>
		/// An empty series list matches every customer; otherwise the identifier must match at
		/// least one series under the comparator.
		/// </summary>
		private bool CheckIdentifier(IList<string> loyaltySeries)
		{
			if (loyaltySeries.Count == 0)
			{
				return true;
			}
			foreach (var identifier in loyaltySeries)
			{
				if (LoyaltyComparator.Compare(LoyaltyCustomerIdentifier, identifier))
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#endregion

		#region Public methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Arrow keys scroll the discount list, not the keypad.
		/// </summary>
		protected override bool OnArrow(Keys keys)
		{
			discountsPrices.OnArrow(keys);
			return true;
		}

		/// <summary>
		/// Text arriving as one buffer goes to the keypad control, which has the barcode control as
		/// its owner.
		/// </summary>
		public override void OnBuffer(string buffer)
		{
			digitsPrices.OnPacket(buffer);
		}

		/// <summary>
		/// Decimal, multiply, operator and tab keys have no action here and only return true.
		/// </summary>
		protected override bool OnDecimal()
		{
			return true;
		}

		protected override bool OnDelete()
		{
			digitsPrices.OnDelete();
			return true;
		}

		protected override bool OnDigit(char digit)
		{
			digitsPrices.OnDigit(digit);
			return true;
		}

		protected override bool OnLetter(char letter)
		{
			digitsPrices.OnLetter(letter);
			return true;
		}

		protected override bool OnSpace()
		{
			digitsPrices.OnSpace();
			return true;
		}

		protected override bool OnEnter()
		{
			digitsPrices.OnEnter();
			return true;
		}

		protected override bool OnEscape()
		{
			// Escape closes the form in the same way as the End button.
			buttonEnd_Clicked(null, null);
			return true;
		}

		protected override bool OnMultiply()
		{
			return true;
		}

		protected override bool OnOperator(Keys keys)
		{
			return true;
		}

		protected override bool OnTab()
		{
			return true;
		}
		#endregion
	}

	/// <summary>
	/// Immutable pair of label text and price handed to the price control for the loyalty line.
	/// </summary>
	internal class PriceDisplayer : IPriceDisplayer
	{
		private string info;
		private decimal price;

		internal PriceDisplayer(string info, decimal price)
		{
			this.info = info;
			this.price = price;
		}

		public string Info
		{
			get { return info; }
		}

		public decimal Price
		{
			get { return price; }
		}
	}
}
