/*
 * Shows a loyalty card's details in a borderless, topmost dialog and prints a points summary as a
 * non-fiscal receipt. Show builds the form, centres it on the primary screen, runs it modally and
 * returns the static drResult that the OK and Cancel handlers set. OnClose builds a form without
 * showing it and uses it only to build and print the slip through the fiscal device, retrying
 * while the device reports errors. OnPaint draws every label and value itself from the card info
 * response captured in the constructor. The static papertWidth, read from the fiscal device, sets
 * the width of every printed line that FormatLine pads.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI.Forms
{
	using Brushes = Albeno.Pos.UI.Graphics.Brushes;
	using Pens = Albeno.Pos.UI.Graphics.Pens;
	using Formats = Albeno.Pos.UI.Graphics.Formats;
	using Point = System.Drawing.Point;

	internal class GarraNor : Form, ICardForm
	{
		private const int border = 4;
		private const int padding = 2;
		/// <summary>
		/// Static, so it is shared by all instances; Show returns whatever the last OK or Cancel
		/// handler stored, and it starts as OK.
		/// </summary>
		private static DialogResult drResult = DialogResult.OK;
		/// <summary>
		/// Static, so it is shared by all instances. FormatLine pads each printed line to this many
		/// characters, and the separator lines are this long. It stays 30 until a fiscal device
		/// that casts to FiscalBase supplies its PaperWidth.
		/// </summary>
		private static int papertWidth = 30;
		private readonly ILoyaltyCardInfoResponse cardResponce;
		private readonly LoyaltyCardSetTransactionResponse cardSetTransactionResponce;
		private LoyaltySuperCardPayment loyaltySuperCardPayment;
		private IFiscal fiscal;
		private Host host;
		private IWin32Window owner;
		private System.ComponentModel.Container components = null;

		#region controls
		private Albeno.Pos.UI.Controls.Button buttonCancel;
		private Albeno.Pos.UI.Controls.Button buttonPrint;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		#endregion

		#region konstruktori, Dispose
		public GarraNor(ILoyaltyCardValidator card, IFiscal fiscal, Host host, IWin32Window owner)
		{
			// OnPaint clears and redraws the whole client area, so double buffering with all
			// painting in WM_PAINT avoids drawing the background separately.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			this.host = host;
			this.fiscal = fiscal;
			this.owner = owner;
			this.cardResponce = card.LoyaltyCardInfoResponse;
			this.cardSetTransactionResponce = card.LoyaltySetTransactionResponse;
			// Centres the print button horizontally: with the 720-pixel width and the 156-pixel
			// button this gives x = 360 - 78 = 282.
			this.buttonPrint.Location = new Point(Width / 2 - buttonPrint.Width / 2, 394);
			this.buttonCancel.BackColor = Colors.Orange;

			try
			{
				// A device that is not a FiscalBase throws InvalidCastException here, which the
				// empty catch swallows, so the previous static width stays in effect.
				GarraNor.papertWidth = ((FiscalBase)fiscal).PaperWidth;
			}
			catch
			{
			}

			// Without a touch screen all three buttons are hidden, and the form is driven only
			// through the keys handled in ProcessCmdKey.
			if (!Base.Touch)
			{
				this.buttonCancel.Visible = this.buttonOk.Visible = this.buttonPrint.Visible = false;
			}

			this.buttonPrint.Visible = false;
		}

		public GarraNor()
		{
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new Albeno.Pos.UI.Controls.Button();
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.buttonPrint = new Albeno.Pos.UI.Controls.Button();
			this.SuspendLayout();

			this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonCancel.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonCancel.Location = new System.Drawing.Point(16, 394);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonCancel.Ptr = 427;
			this.buttonCancel.Size = new System.Drawing.Size(100, 40);
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Clicked += new System.EventHandler(this.buttonCancel_Clicked);

			this.buttonOk.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonOk.Location = new System.Drawing.Point(603, 394);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonOk.Ptr = 631;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);

			this.buttonPrint.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.buttonPrint.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
			this.buttonPrint.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonPrint.Location = new System.Drawing.Point(0, 0);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
			this.buttonPrint.Ptr = 774;
			this.buttonPrint.Size = new System.Drawing.Size(156, 40);
			this.buttonPrint.TabIndex = 2;
			this.buttonPrint.Clicked += new System.EventHandler(this.buttonPrint_Clicked);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(720, 444);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonPrint);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "GarraNor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		#endregion

		#region Handlers
		private void buttonCancel_Clicked(object sender, System.EventArgs e)
		{
			// Asks for confirmation first; if it is refused, the dialog stays open and drResult
			// keeps its previous value.
			if (!Permit.Show(this, Strings.List[421], Strings.List[425]))
			{
				return;
			}
			drResult = DialogResult.Cancel;
			// Closing ends ShowDialog inside Show, which then returns the drResult set just above.
			Close();
		}
		private void buttonOk_Clicked(object sender, System.EventArgs e)
		{
			drResult = DialogResult.OK;
			Close();
		}
		private void buttonPrint_Clicked(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region paint
		protected override void OnPaint(PaintEventArgs e)
		{
			// Width of each of the two bottom panels: with the 720-pixel width, (720 - 12) / 2 =
			// 354, so the left panel spans x 4 to 358 and the right one starts at 354 + 8 = 362.
			int splitSize = (Width - 4 - 2 * 4) / 2;

			string CardNumber = cardResponce.CardNumber;
			string CustomerName = cardResponce.Customer.Name;
			string CustomerPhone = cardResponce.Customer.PhoneNumber;
			string CardStatusText = Strings.List[802];

			string CardPCStatMainAvailable = cardResponce.PointsStat.PointsBeforeCurrentTransaction.ToString("N0", Digits.Local);
			string CardPCStatMainAvailableText = Strings.List[804];

			string CardPCStatMainUsed = cardResponce.PointsStat.UsedPoints.ToString("N0", Digits.Local);
			string CardPCStatMainUsedText = Strings.List[805];

			string CardPCStatMainLoaded = cardResponce.PointsStat.TotalPoints.ToString("N0", Digits.Local);

			string CardStatus = cardResponce.CardStatus.ToString();

			string CardVSAvailableForIssue = cardResponce.VoucherStat.AvailableForIssue.ToString("N0", Digits.Local);
			string CardVSIssued = cardResponce.VoucherStat.Issued.ToString("N0", Digits.Local);
			string CardCardVSUsed = cardResponce.VoucherStat.Used.ToString("N0", Digits.Local);

			e.Graphics.Clear(Colors.GrayLight);

			// Header
			e.Graphics.FillRectangle(Brushes.Red, 0, 0, Width, 20);
			e.Graphics.DrawString(Strings.List[806], Fonts.Bold8, Brushes.White, new RectangleF(padding + 0, 1, Width - 4, 20), Formats.Center);

			// Strip1
			e.Graphics.FillRectangle(Brushes.Orange, border + 0, 23, Width - border - 3, 80);
			e.Graphics.DrawString(Strings.List[807], Fonts.Regular8, Brushes.GrayDarker, new RectangleF(6, 25, Width - padding * 6 - border, 20), Formats.Center);
			e.Graphics.DrawString(CardNumber, Fonts.Bold18Under, Brushes.GrayDarker, new RectangleF(6, 25 + 2 + 32, Width - padding * 6 - border, 20), Formats.Center);

			// Each value is drawn just right of its label: the label starts at x = 8, and the
			// value at 2 + 2 + 2 + 2 + measured width + 2. For a label measuring 60 pixels, the
			// helper returns 65 and the value starts at 75.
			float measureTextWidth = this.GetWidthMeasurestring(Strings.List[810] + " ", Fonts.Regular8);
			e.Graphics.DrawString(Strings.List[810] + " ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(padding + 2 + padding + 4, 55 + 25, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			string value = CardStatus;
			e.Graphics.DrawString(value, Fonts.Bold10, Brushes.Green, new RectangleF(padding + 2 + padding + 2 + measureTextWidth + 2, 55 + 25, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);

			// Strip2
			e.Graphics.FillRectangle(Brushes.White, border + 0, 23 + 32 + 50 + 2, Width - border - 3, 80 + 30 + 40);
			e.Graphics.DrawString(Strings.List[808], Fonts.Regular8, Brushes.GrayDarker, new RectangleF(6, 110, Width - padding * 6 - border, 20), Formats.Center);
			e.Graphics.DrawString(CustomerName, Fonts.Bold27, Brushes.Black, new RectangleF(6, 55 + 110, Width - padding * 6 - border, 45), Formats.Center);

			// Strip3
			e.Graphics.FillRectangle(Brushes.Khaki, border + 0, 23 + 32 + 50 + 2 + 150 + 4, splitSize, 120);
			measureTextWidth = this.GetWidthMeasurestring(Strings.List[809] + "   ", Fonts.Regular8);
			e.Graphics.DrawString(Strings.List[809] + " ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(padding + 2 + padding + 4, 270, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			value = CustomerPhone;
			value = value.GetMaskedNumber(3, '*', Converter.GetMaskedNumerType.VisibeFromRight);
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(padding + 2 + padding + 2 + measureTextWidth + 2, 270, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			measureTextWidth = this.GetWidthMeasurestring(CardStatusText + " ", Fonts.Regular8);
			e.Graphics.DrawString(CardStatusText + " ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(padding + 2 + padding + 4, 295, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			value = CardPCStatMainAvailable;
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(padding + 2 + padding + 2 + measureTextWidth + 2, 295, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			measureTextWidth = this.GetWidthMeasurestring(CardPCStatMainAvailableText + " ", Fonts.Regular8);
			e.Graphics.DrawString(CardPCStatMainAvailableText + " ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(padding + 2 + padding + 4, 320, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			value = CardPCStatMainUsed;
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(padding + 2 + padding + 2 + measureTextWidth + 2, 320, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			measureTextWidth = this.GetWidthMeasurestring(CardPCStatMainUsedText + " ", Fonts.Regular8);
			e.Graphics.DrawString(CardPCStatMainUsedText + " ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(padding + 2 + padding + 4, 345, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);
			value = CardPCStatMainLoaded;
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(padding + 2 + padding + 2 + measureTextWidth + 2, 345, Width - padding * 2 - 0, 20), Formats.LeftEllipsisWrap);



			// Strip4
			e.Graphics.FillRectangle(Brushes.Yellow, splitSize + 8, 23 + 32 + 50 + 2 + 150 + 4, splitSize, 120);
			e.Graphics.DrawString(Strings.List[811], Fonts.Regular8, Brushes.GrayDarker, new RectangleF(splitSize + 8 + 2, 265, splitSize - padding * 2, 20), Formats.CenterEllipsisWrap);
			measureTextWidth = this.GetWidthMeasurestring(Strings.List[812] + " ", Fonts.Regular8);
			e.Graphics.DrawString(Strings.List[812] + "   ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(splitSize + 8 + 2, 295, splitSize - padding * 2, 20), Formats.LeftEllipsisWrap);
			value = CardVSAvailableForIssue;
			// In the right panel the value rectangle is narrowed by the label width, so a long
			// count is cut with an ellipsis inside the panel.
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(splitSize + 8 + measureTextWidth + 2, 295, splitSize - measureTextWidth - padding * 2, 20), Formats.LeftEllipsisWrap);
			measureTextWidth = this.GetWidthMeasurestring(Strings.List[813] + "   ", Fonts.Regular8);
			e.Graphics.DrawString(Strings.List[813] + "   ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(splitSize + 8 + 2, 320, splitSize - padding * 2, 20), Formats.LeftEllipsisWrap);
			value = CardVSIssued;
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(splitSize + 8 + measureTextWidth + 2, 320, splitSize - measureTextWidth - padding * 2, 20), Formats.LeftEllipsisWrap);
			measureTextWidth = this.GetWidthMeasurestring(Strings.List[814] + "    ", Fonts.Regular8);
			e.Graphics.DrawString(Strings.List[814] + "    ", Fonts.Regular8, Brushes.GrayDarker, new RectangleF(splitSize + 8 + 2, 345, splitSize - padding * 2, 20), Formats.LeftEllipsisWrap);
			value = CardCardVSUsed;
			e.Graphics.DrawString(value, Fonts.Bold8, Brushes.Black, new RectangleF(splitSize + 8 + measureTextWidth + 2, 345, splitSize - measureTextWidth - padding * 2, 20), Formats.LeftEllipsisWrap);

			// Footer bar
			e.Graphics.FillRectangle(Brushes.GrayLight, 0, Height - 58, Width, 58);

			e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
		}

		private float GetWidthMeasurestring(string text, Font font)
		{
			// Uses GDI text measurement and adds 5 pixels as a gap between a label and its value.
			return TextRenderer.MeasureText(text, font).Width + 5;
		}
		#endregion

		#region input overrides
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message message, Keys keys)
		{
			// 0x100 is the Win32 key-down message. For key-down messages, returning true consumes
			// every key, mapped or not, so none reaches the buttons or the base form; all other
			// messages go to the base handler.
			if (message.Msg == 0x100)
			{
				switch (keys)
				{
					case Keys.F11:
						buttonOk_Clicked(null, null);
						break;
					case Keys.F12:
					case Keys.Escape:
						// Escape and F12 go through the same confirmation as the Cancel button.
						buttonCancel_Clicked(null, null);
						break;
					case Keys.F6:
						buttonPrint_Clicked(null, null);
						break;
				}
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}
		#endregion

		public static DialogResult Show(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host)
		{
			GarraNor display = new GarraNor(card, fiscal, host, owner);
			// Centres the form on the primary screen, which takes effect because StartPosition is
			// Manual. On a 1920-pixel-wide screen the form sits at x = (1920 - 720) / 2 = 600.
			display.Location = new System.Drawing.Point((Screen.PrimaryScreen.Bounds.Width - display.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - display.Height) / 2);
			display.ShowDialog(owner);
			return drResult;
		}

		public static DialogResult OnClose(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host, Draft draft)
		{
			// The form is never shown here. It serves as the fiscal holder for Print and as a
			// fallback owner for the error prompt.
			GarraNor display = new GarraNor(card, fiscal, host, owner);
			display.Location = new System.Drawing.Point((Screen.PrimaryScreen.Bounds.Width - display.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - display.Height) / 2);

			try
			{
				papertWidth = ((FiscalBase)fiscal).PaperWidth;
			}
			catch { }

			string CustomerName = card.LoyaltyCardInfoResponse.Customer.Name;
			string AvailablePointsBeforeTransaction = card.LoyaltyCardInfoResponse.PointsStat.PointsBeforeCurrentTransaction.ToString("N0", Digits.Local);
			string PointsStatFromCurrentTransaction = card.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransaction.ToString("N0", Digits.Local);
			string PointsStatUsedPoints = card.LoyaltyCardInfoResponse.PointsStat.UsedPoints.ToString("N0", Digits.Local);
			string PointsStatTotalPoints = card.LoyaltyCardInfoResponse.PointsStat.TotalPoints.ToString("N0", Digits.Local);

			string LPointsCurrTotalPayments = card.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransactionPayments.ToString("N0", Digits.Local);
			string LPointsCurrPromo = card.LoyaltyCardInfoResponse.PointsStat.PointsFromCurrentTransactionArticles.ToString("N0", Digits.Local); 

			// Print returns immediately when non-fiscal receipts are not allowed, and also when
			// PreparePrintCardInfo returned an empty list.
			display.Print(PreparePrintCardInfo(CustomerName, AvailablePointsBeforeTransaction, PointsStatFromCurrentTransaction, PointsStatUsedPoints,
											   PointsStatTotalPoints, LPointsCurrTotalPayments, LPointsCurrPromo,
											   fiscal.FlagNonFiscalReceiptAllowed, host), owner);


			display.Close();

			// Reactivates the calling form, since the topmost card form and any error prompt may
			// have taken focus.
			if (owner is Albeno.Pos.UI.Forms.Base)
			{
				((Albeno.Pos.UI.Forms.Base)owner).Activate();
			}

			// Returns OK whether printing succeeded or the user cancelled after an error.
			return DialogResult.OK;
		}

		/// <summary>
		/// Each interface wrapper creates a new form through the static methods rather than using
		/// this instance.
		/// </summary>
		public DialogResult ShowCardForm(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host)
		{
			return GarraNor.Show(owner, card, fiscal, host);
		}
		public DialogResult OnCloseCardForm(IWin32Window owner, ILoyaltyCardValidator card, IFiscal fiscal, Host host, Draft draft)
		{
			return GarraNor.OnClose(owner, card, fiscal, host, draft);
		}

		private static StringCollection PreparePrintCardInfo(string L1, string L2, string L3, string L4, string L5, string LPointsCurrTotalPayments, string LPointsCurrPromo, bool allow,
															 Host host)
		{
			StringCollection printList = new StringCollection();
			// The slip is built only when non-fiscal receipts are allowed and the unit's Lang
			// equals 4; otherwise the collection stays empty and nothing is printed.
			if (allow && host.User.Point.Sector.Unit.Lang == 4)
			{
				CompanyData companyData = new CompanyData();
				try
				{
					companyData = host.GetCompany; 
					if (companyData == null)
					{
						host.GetCompanyData(host.PosNumber, companyData);
					}
				}
				catch
				{
					// If reading the company data throws, a blank record is used so the header
					// lines still print.
					companyData = new CompanyData();
					companyData.DepartmentName = "";
					companyData.DepartmentAddress = "";
					companyData.DepartmentId = 0;
				}

				printList.Add(FormatLine(new string('=', papertWidth), string.Empty));

				try
				{
					// Each company field is added inside its own try: a null field makes
					// left.Length in FormatLine throw, and then only that line is left out.
					printList.Add(FormatLine(companyData.Name, string.Empty));
				}
				catch { }

				try
				{
					printList.Add(FormatLine(companyData.Address, string.Empty));
				}
				catch { }

				try
				{
					printList.Add(FormatLine(companyData.City, string.Empty));
				}
				catch { }

				printList.Add(FormatLine(new string('-', papertWidth), string.Empty));

				try
				{
					printList.Add(FormatLine(companyData.DepartmentName, string.Empty));
				}
				catch { }

				try
				{
					printList.Add(FormatLine(companyData.DepartmentAddress, string.Empty));
				}
				catch { }

				try
				{
					printList.Add(FormatLine(companyData.DepartmentCity, string.Empty));
				}
				catch { }

				printList.Add(FormatLine(new string('=', papertWidth), string.Empty));

				// The customer name is not inside a try, so a null name throws out of this method.
				printList.Add(FormatLine(L1.ToUpper(), string.Empty));
				printList.Add(FormatLine("Prethodni ukupni poeni", L2));
				printList.Add(FormatLine("Poeni od ukupnog iznosa računa", String.Empty));
				printList.Add(FormatLine(String.Empty, LPointsCurrTotalPayments));
				printList.Add(FormatLine("Poeni od promocija", LPointsCurrPromo));
				printList.Add(FormatLine("Korišćeni poeni", L4));
				printList.Add(FormatLine("Novi ukupni poeni", L5));


				printList.Add(FormatLine(new string(' ', papertWidth), string.Empty));
				// Prints the POS number and the receipt counter minus one, for example PosNumber 3
				// with Receipt 120 gives "[3-119]".
				printList.Add(FormatLine("[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1L).ToString() + "]", string.Empty));
			}
			return printList;
		}

		private static string FormatLine(string left, string right)
		{
			// Right-aligns the value within the paper width. With width 30, the label "Novi ukupni
			// poeni" (17 characters) and the value "250" are joined with 10 spaces, giving 30
			// characters. If the label is 30 or more characters, the padding is 0 and the value
			// follows it directly.
			return string.Format("{0}{1}", left, right.PadLeft(Math.Max(0, papertWidth - left.Length)));
		}

		private bool Print(StringCollection document, IWin32Window owner)
		{
			// Returns true (nothing to do) when non-fiscal receipts are not allowed, when the
			// document is null and, further down, when it is empty.
			if (!fiscal.FlagNonFiscalReceiptAllowed)
			{
				return true;
			}
			if (document == null)
			{
				return true;
			}
			if (document.Count > 0)
			{
				bool printed = false;
				// Retries until the printer reports no errors. Only a Cancel answer from the
				// prompt ends the loop, so any other answer prints again.
				while (!printed)
				{
					Errors errors = fiscal.PrintNonFiscalReceipt(null, document);
					// A null Errors result means the device printed the document.
					if (errors == null)
					{
						return true;
					}
					Permit permit = new Permit("Štampa statusa - LANTARIO KARTICA", Strings.List[800], true);
					permit.StartPosition = FormStartPosition.CenterScreen;
					// Uses the form as owner when none was given, since OnClose passes its owner
					// straight through.
					permit.ShowDialog(owner ?? this);
					permit.BringToFront();
					ThreeStateResultType result = permit.Result;
					if (result == ThreeStateResultType.Cancel)
					{
						Logger.Log.Warn("Error has been detected while creating non-fiscal document.");
						// Before giving up, makes sure the printer is not left with a non-fiscal
						// document open.
						this.SkipDocument();
						return false;
					}
				}
				return true;
			}
			return true;
		}

		private void SkipDocument()
		{
			Logger.Log.Info("Skipping document if necessary.");
			FiscalTransactionState fiscalTransactionState = new FiscalTransactionState();
			// The transaction state is requested before HasDocument is read, and the receipt is
			// closed only if the device reports an open document.
			this.fiscal.GetFiscalTransactionState(fiscalTransactionState);
			if (this.fiscal.HasDocument)
			{
				Logger.Log.Debug("Opened document has been found. Skipping document.");
				this.fiscal.CloseNonFiscalReceipt();
			}
		}
	}
}
