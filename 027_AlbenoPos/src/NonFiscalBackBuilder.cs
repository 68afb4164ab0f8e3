/*
 * Builds plain-text print buffers, 30 characters wide, for returned goods ("backs") and payouts.
 * FormatItems prints a non-fiscal list of the backs with a total. FormatPayoutDocument prints a
 * form with the payout amount and filler lines. FormatItemsCG prints the backs, then groups them
 * by tariff to print the base and tax sums. FormatItemsNICG prints a correction form with one
 * block per item and signature fields. Each method returns a new StringCollection, one entry per
 * printed line. The private Center, Truncate and FormatLine helpers all measure against the same
 * papertWidth constant.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Formats;
using Albeno.Pos.UI;
using Albeno.Pos.SCO;

namespace Albeno.Pos
{
	/// <summary>
	/// Base class to format back in payment.
	/// </summary>
	internal class NonFiscalBackBuilder
	{
		/// <summary>
		/// Every width in this class is derived from this value, so changing it shifts all
		/// centring, padding and filler lengths.
		/// </summary>
		private const int papertWidth = 30;

		/// <summary>
		/// Formats back.
		/// </summary>
		/// <param name="backs">Returned items.</param>
		/// <param name="point">Point string.</param>
		/// <param name="user">User descriptor.</param>
		/// <returns>Returns print buffer.</returns>
		public StringCollection FormatItems(BackCollection backs, string point, string user)
		{
			var buffer = new StringCollection();

			buffer.Add(Strings.List[491]);
			buffer.Add(Strings.List[492]);

			buffer.Add(string.Empty);

			// Point and user are centred with Center, so a string longer than 30 characters is
			// printed unchanged rather than cut.
			buffer.Add(Center(point));
			buffer.Add(Center(user));

			buffer.Add(Strings.List[494]);
			buffer.Add(Strings.List[493]);
            buffer.Add(Strings.List[494]);

			foreach (Back back in backs)
			{
				buffer.Add(Truncate(back.Name, papertWidth));
				// The widths 10 + "x" + 19 give exactly 30 characters when both values fit. The
				// count is negated before it is printed and before it is passed to Total, so a
				// stored -2 is shown as 2.
				buffer.Add(string.Format("{0,10}x{1,19}", -back.Count, back.Total(-back.Count)));
			}

			buffer.Add(Strings.List[494]);
            // The amount is padded to 30 minus the label length minus the separating space, so the
            // line fills the paper width. For example, a 6-character label pads the amount to 23.
            buffer.Add(string.Format("{0} {1}", Strings.List[495], (-backs.Total).ToString(Digits.Neutral).PadLeft(papertWidth - Strings.List[495].Length - 1)));
			buffer.Add(string.Empty);
			return buffer;
		}

		/// <summary>
		/// Centers text.
		/// </summary>
		/// <param name="input">String text input.</param>
		/// <returns>Returns centered text.</returns>
		private string Center(string input)
		{
			// Pads to half the free space plus the text length. A 10-character input gets 10
			// leading spaces, and an 11-character input gets 9, so the odd space falls on the
			// right. Over 30 characters the target width is below the length, and PadLeft returns
			// the text unchanged.
			return input.PadLeft(((papertWidth - input.Length) / 2) + input.Length);
		}

		/// <summary>
		/// Formats payout document.
		/// </summary>
		/// <param name="total">Total for payout.</param>
		/// <returns>Returns document buffer.</returns>
		public StringCollection FormatPayoutDocument(decimal total)
		{
			// The labelled lines use the one-argument FormatLine, which fills them to full width.
			// Only the total line uses the two-argument overload, which right-aligns the amount.
			var buffer = new StringCollection
			                 	{
			                 		Strings.List[491],
			                 		Strings.List[496],
			                 		string.Empty,
			                 		FormatLine(Strings.List[497] + " "),
			                 		string.Empty,
			                 		FormatLine(Strings.List[472] + ": ", total.ToString(Digits.Neutral)),
			                 		string.Empty,
			                 		FormatLine(Strings.List[498] + " "),
			                 		string.Empty,
			                 		FormatLine(Strings.List[499] + " "),
			                 		string.Empty,
			                 		FormatLine(Strings.List[500] + " "),
			                 		string.Empty
			                 	};

			return buffer;
		}

		/// <summary>
		/// Truncates text.
		/// </summary>
		/// <param name="input">String input text.</param>
		/// <param name="length">Text max length.</param>
		/// <returns>Returns truncated text.</returns>
		private string Truncate(string input, int length)
		{
			// Text that already fits is returned as is. Only longer text is cut to the first
			// length characters.
			if (input.Length <= length)
			{
				return input;
			}

			return input.Substring(0, length);
		}

		/// <summary>
		/// Formats line in single string.
		/// </summary>
		/// <param name="left">Left part of line.</param>
		/// <returns>Returns formatted line.</returns>
		private string FormatLine(string left)
		{
			// Fills the rest of the line from Strings.List[186]. For example, a 7-character left
			// part takes the first 23 characters. That string must be at least that long, and the
			// left part must be at most 30 characters, otherwise Substring throws.
			return string.Format("{0}{1}", left, Strings.List[186].Substring(0, papertWidth - left.Length));
		}

		/// <summary>
		/// Formats line in single string.
		/// </summary>
		/// <param name="left">Left part of line.</param>
		/// <param name="right">Right part of line.</param>
		/// <returns>Returns formatted line.</returns>
		private string FormatLine(string left, string right)
		{
			// PadLeft right-aligns the right part in the remaining width. A right part longer than
			// that space is not cut, so the line then runs past 30 characters.
			return string.Format("{0}{1}", left, right.PadLeft(papertWidth - left.Length));
		}

		//---------------za fiskalno---------------
		public StringCollection FormatItemsCG(BackCollection backs)
		{
			// Builds the fiscal listing of backs. TaxRates collects one entry per tariff, in the
			// order each tariff first appears, and the tax summary below is computed from those
			// entries.
			var buffer = new StringCollection();
			List<TaxRatesValue> TaxRates = new List<TaxRatesValue>();  //  VAT rates

			IGetTariffLabel getTariffLabel = new GetTariffLabelFiscal();
			buffer.Add(new string('-', papertWidth));
			foreach (Back back in backs)
			{
				// A tariff seen for the first time gets a new entry numbered Count + 1. This is
				// why the lookup further down always finds at least one match.
				List<TaxRatesValue> L_t2 = TaxRates.Where(item => item.tarrif == back.Tariff).ToList();
				if (L_t2.Count == 0)
				{
					TaxRates.Add(new TaxRatesValue(TaxRates.Count + 1, back.Tariff, back.TaxRate));
				}
				// The name is cut or padded to 20 characters, and cena is padded to 10, so a
				// single-count line is 30 characters wide. PadLeft never truncates, so a long
				// amount makes the line wider.
				String name = TaxRatesValue.Truncate(back.Name, 20).PadRight(20);
				String label = getTariffLabel.Tarrif((byte)back.TariffFiscal);
                String cena = ((-back.PriceOff * back.Count).ToString("N2", Digits.LocalFull) + " " + label).PadLeft(10);

				String count = string.Empty;
				String item_price = string.Empty; ;
				// Only a count of exactly 1 puts the amount on the name line. Any other count,
				// including fractions and negatives, prints a second line of count, unit price and
				// amount.
				if (back.Count == 1)
				{
					name += cena;
				}
				else
				{
					count = (-back.Count).ToString("N3", Digits.LocalFull) + "x";
					count = count.PadLeft(10);

					// The unit price is rounded half away from zero to the configured number of
					// decimals before it is formatted. For example, with 2 decimals, 1.005 becomes
					// 1.01.
					item_price = decimal.Round(back.PriceOff, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero).ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull) + "=";
					item_price = item_price.PadLeft(10);
				}
				buffer.Add(name);
				// Count and item_price are filled only in the else branch, so the second line
				// appears only when the count is not 1.
				if (count.Length + item_price.Length > 0)
				{
					buffer.Add(count + item_price + cena);
				}

				// The back's value and tariff label are added into its tariff's entry. These sums
				// feed the summary lines below.
				List<TaxRatesValue> L_t = TaxRates.Where(item => item.tarrif == back.Tariff).ToList();
				L_t[0].AddTotal(back.PriceOff, back.Count);
				L_t[0].AddTarrifString(label);
			}
			buffer.Add(new string('-', papertWidth));
			//suma poreza
			decimal tt = 0, totalBase = 0;
			foreach (TaxRatesValue v in TaxRates)
			{
				// The base per tariff is Total minus ValueTax, rounded. Every base is added to
				// totalBase, but only positive bases get their own line.
				decimal tax = decimal.Round(v.Total - v.ValueTax, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
				totalBase += tax;
				if (tax > 0)
					buffer.Add(("Osnovica    " + v.rateTax.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull) + "%").PadRight(20) + tax.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull).PadLeft(10));
			}
			buffer.Add("Ukupna osnovica".PadRight(20) + totalBase.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull).PadLeft(10));
			tt += totalBase;
			decimal ttTax = 0;
			foreach (TaxRatesValue v in TaxRates)
			{
				// The tax sum adds each tariff's rounded ValueTax. The per-tariff line prints
				// ValueTax through the format string instead, and it appears only when ValueBase
				// is positive.
				ttTax += decimal.Round(v.ValueTax, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
				if (v.ValueBase > 0)
					buffer.Add(("  PDV " + v.tarrifString + "  " + v.rateTax.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull) + "%").PadRight(20) + v.ValueTax.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull).PadLeft(10));
			}
			tt += ttTax;
			buffer.Add("  Ukupni iznos PDV".PadRight(20) + ttTax.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull).PadLeft(10));

			// The grand total is total base plus total tax. For example, bases 10.00 and 5.00 with
			// taxes 2.00 and 0.50 give 15.00 + 2.50 = 17.50.
			buffer.Add("UKUPNO".PadRight(20) + tt.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull).PadLeft(10));
			buffer.Add(new string('-', papertWidth));
			buffer.Add(new string('-', papertWidth));
			return buffer;
		}

		/// <summary>
		/// Builds the correction form for returned goods: header fields, the receipt reference,
		/// optionally the device serial, a block for each back, and customer and signature lines.
		/// </summary>
		public StringCollection FormatItemsNICG(BackCollection backs, string point, string user, Devices.IFiscal fiscal)
		{
			var buffer = new StringCollection();
            buffer.Add("Obrazac NI");
			buffer.Add("Obveznik:");
			buffer.Add("Adresa poslovne jedinice:");
			buffer.Add("Blagajnik:");
            buffer.Add(new string('-', papertWidth));
			buffer.Add("Račun" + new string(' ', 9) + "Datum" + new string(' ', 4) + "Vrijeme");
			buffer.Add("Datum: " + DateTime.Now.ToShortDateString());
            buffer.Add("");
            buffer.Add("NALOG ZA ISPRAVKU");
			buffer.Add("Račun Broj: " + point);
            buffer.Add("");
            buffer.Add("1. Umanjuje se promet evide-");
            buffer.Add("ntiran u fiskalnom računu broj");
            buffer.Add(point);
            // The receipt date is taken from the first back. When there are no backs it is left
            // empty.
            buffer.Add(string.Format(" od {0}", (backs != null && backs.Count > 0) ? backs[0].ReceiptDate.ToShortDateString() : ""));

            // The serial line is added only when detection is enabled and Detects returns null.
            // The serial is read from the Detects object that was passed in.
            if (fiscal.FlagDetect)
            {
                Devices.Detects d = new Devices.Detects();
                if (fiscal.Detects(d) == null)
                    buffer.Add("identifikacijski broj " + d.Serial);
            }
            buffer.Add(string.Format("za iznos {0} EUR,", backs.Total.ToString("N2", Digits.LocalFull)));
            buffer.Add("na ime vraćene robe:");

            decimal total = 0;
            foreach (Back back in backs)
            {
                buffer.Add(back.EanCode);
                buffer.Add(back.Name);
                buffer.Add(string.Format("  jedinica mere: {0}", back.Jme));
                buffer.Add(string.Format("  količina: {0}", back.Count.ToString("N3", Digits.LocalFull)));
                buffer.Add(string.Format("  cena: {0}", back.PriceOff.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull)));

                // The item value is count times price, rounded. The same variable is reused for
                // the tax, so nothing is summed across items.
                total = decimal.Round(back.Count * back.PriceOff, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                buffer.Add(string.Format("  vrednost: {0}", total.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull)));

                // Computes the tax contained in a gross price as gross × rate / (rate + 100). For
                // example, 1 × 12.00 at a rate of 20 gives 12 × 20 / 120 = 2.00.
                total = decimal.Round(back.PriceOff * back.Count * (back.TaxRate / (back.TaxRate + 100)), RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                buffer.Add(string.Format("  iznos poreza: {0}", total.ToString(RoundDecimalsConfiguration.StringFormatter, Digits.LocalFull)));
            }
            buffer.Add("");
            buffer.Add("");
            buffer.Add("KUPAC");
			buffer.Add("");
			buffer.Add("Ime i pr.:" + new string('_', 20));
			buffer.Add("");
			buffer.Add("JMBG     :" + new string('_', 20));
			buffer.Add("");
			buffer.Add("Potpis   :" + new string('_', 20));
			buffer.Add("");
			buffer.Add(new string('_', papertWidth));
			buffer.Add(Center("Potpis ovlašćenog lica"));
            buffer.Add("");
            return buffer;
		}
	}
}
