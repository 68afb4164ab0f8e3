using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// A gift card read from its barcode (CardPayTorleviksParser) and activated on the card terminal
    /// with the amount loaded on it (GiftCard): card number and expiry (YYMM) go to the terminal.
    /// </summary>
    internal class CardPay
    {
        private readonly string input;

        public CardPay(string input)
        {
            this.input = input;
        }

        /// <summary>
        /// The barcode the card was read from.
        /// </summary>
        public string Input
        {
            get { return input; }
        }

        public CardPayType Type { get; set; }

        public string SerialNumber { get; set; }

        public string Number { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public string Expiry { get; set; }

        public int ControlDigit { get; set; }

        public decimal Amount { get; set; }
    }

    internal interface ICardPayParser
    {
        CardPay Parse(string input, decimal amount);
    }
}
namespace Albeno.Pos.UI.Forms
{
    using System;

    internal abstract class AbstractCardPayParser : ICardPayParser
    {
        public abstract CardPay Parse(string input, decimal amount);
        public abstract bool Validate(string input);

        protected string ParseInput(string input, int startIndex, int length)
        {
            try
            {
                return input.Substring(startIndex, length);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new CardBarcodeParserException("Incorrect card barcode length.", e);
            }
        }

        /// <summary>
        /// Expects an MMYY layout at startIndex; the card is valid from the first day of that month.
        /// </summary>
        protected DateTime ParseDateValidFrom(string input, int startIndex)
        {
            var m = ParseInt(input, startIndex, 2);
            var y = 2000 + ParseInt(input, startIndex + 2, 2);
            try
            {
                return new DateTime(y, m, 1);
            }
            catch (ArgumentException e)
            {
                throw new CardBarcodeParserException("Incorrect valid from date.", e);
            }
        }

        /// <summary>
        /// The card is valid for the given number of years from its valid from date.
        /// </summary>
        protected DateTime ParseDateValidTo(DateTime validFrom, int years)
        {
            return validFrom.AddYears(years);
        }

        /// <summary>
        /// The expiry as the card terminal takes it with the card number (YYMM).
        /// </summary>
        protected string ParseExpiry(DateTime validTo)
        {
            return validTo.ToString("yyMM");
        }

        protected int ParseInt(string input, int startIndex, int length)
        {
            try
            {
                return Convert.ToInt32(ParseInput(input, startIndex, length));
            }
            catch (FormatException e)
            {
                throw new CardBarcodeParserException("Incorrect card barcode number format.", e);
            }
            catch (OverflowException e)
            {
                throw new CardBarcodeParserException("Incorrect card barcode number value.", e);
            }
        }
    }
}
