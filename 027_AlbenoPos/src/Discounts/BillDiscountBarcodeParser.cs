/*
 * Checks and splits 28-character bill discount barcodes that begin with 9. IsValid is a quick
 * pre-check; Parse repeats it, also rejects a bad unique flag, and wraps format and overflow
 * errors in IdentifierRejectedException with code 433.
 */
using System;
using System.Globalization;

namespace Albeno.Pos.Discounts
{
    internal class BillDiscountBarcodeParser
    {
        public bool IsValid(string input)
        {
            return input.StartsWith("9") && (input.Length == 28);
        }

        /// <summary>
        /// Layout by index: 0 the leading 9, 1-7 serial, 8 unique flag, 9-10 percent, 11-16
        /// discount id, 17-22 date as ddMMyy, 23-26 minimal amount, 27 control digit. Percent and
        /// amount are whole numbers, so "15" gives 15 and "0250" gives 250.
        /// </summary>
        public BillDiscountBarcode Parse(string input)
        {
            var barcode = new BillDiscountBarcode(input);
            try
            {
                // bill discount barcode validation
                if ((input.Length != 28) || (input[0] != '9'))
                {
                    throw new IdentifierRejectedException("Parsing error", 433);
                }

                barcode.SerialNumber = input.Substring(1, 7);

                // discount unique
                if ((input[8] != '0') && (input[8] != '1'))
                {
                    throw new IdentifierRejectedException("Parsing error", 433);
                }
                barcode.IsUnique = (input[8] == '1');

                barcode.Percent = Convert.ToDecimal(input.Substring(9, 2));
                barcode.DiscountId = input.Substring(11, 6);
                barcode.Date = DateTime.ParseExact(input.Substring(17, 6), "ddMMyy", CultureInfo.InvariantCulture);
                barcode.MinimalAmount = Convert.ToDecimal(input.Substring(23, 4));
                // The digit's value, not its character code: '7' gives 7.
                barcode.ControlDigit = (int)char.GetNumericValue(input[27]);
            }
            catch (FormatException fe)
            {
                throw new IdentifierRejectedException("Parsing error", fe, 433);
            }
            catch (OverflowException oe)
            {
                throw new IdentifierRejectedException("Parsing error", oe, 433);
            }

            return barcode;
        }
    }
}
