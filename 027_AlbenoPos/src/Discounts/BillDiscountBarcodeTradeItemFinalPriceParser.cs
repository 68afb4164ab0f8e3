/*
 * Validates a 28-character bill-discount barcode that starts with 32 and splits it into fields:
 * positions 2 to 9 hold the serial number, 10 a 0/1 uniqueness flag, 11 to 16 the discount id, 17
 * to 22 a ddMMyy date, 23 to 26 the minimal amount and 27 the control digit. Format and overflow
 * errors are rethrown as IdentifierRejectedException with code 433.
 */
using System;
using System.Globalization;

namespace Albeno.Pos.Discounts
{
	internal class BillDiscountBarcodeTradeItemFinalPriceParser
	{
		public bool IsValid(string input)
		{
			return input.StartsWith("32") && input.Length == 28;
		}

		public BillDiscountBarcode Parse(string input)
		{
			BillDiscountBarcode barcode = new BillDiscountBarcode(input);
			try
			{
				if (!IsValid(input))
				{
					throw new IdentifierRejectedException("Parsing error", 433);
				}
				barcode.SerialNumber = input.Substring(2, 8);
				if (input[10] != '0' && input[10] != '1')
				{
					throw new IdentifierRejectedException("Parsing error", 433);
				}
				barcode.IsUnique = input[10] == '1';
				barcode.DiscountId = input.Substring(11, 6);
				barcode.Date = DateTime.ParseExact(input.Substring(17, 6), "ddMMyy", CultureInfo.InvariantCulture);
				barcode.MinimalAmount = Convert.ToDecimal(input.Substring(23, 4));
				// The digit's value, not its character code.
				barcode.ControlDigit = (int)char.GetNumericValue(input[27]);
			}
			catch (FormatException ex)
			{
				throw new IdentifierRejectedException("Parsing error", ex, 433);
			}
			catch (OverflowException ex)
			{
				throw new IdentifierRejectedException("Parsing error", ex, 433);
			}
			return barcode;
		}
	}
}
