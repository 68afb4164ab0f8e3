/*
 * Runs a Luhn check by combining five injected parts: the digit check, the split into payload and
 * control digit, the doubling of alternate digits, the sum, and the control digit comparison.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Validation
{
	internal class LuhnValidator : IStringValidator
	{
		public LuhnValidator(IStringValidator digitsValidator, IDigitsExtractor extractor, IDigitCalculator digitCalculator, ISumCalculator sumCalculator, ICheckDigitValidator checkDigitValidator)
		{
			this.digitsValidator = digitsValidator;
			this.extractor = extractor;
			this.digitCalculator = digitCalculator;
			this.sumCalculator = sumCalculator;
			this.checkDigitValidator = checkDigitValidator;
		}

		/// <summary>
		/// Builds the validator from the concrete parts in this namespace.
		/// </summary>
		public static IStringValidator CreateInstance()
		{
			return new LuhnValidator(new DigitsValidator(), new DigitsExtractor(), new DigitDoubleSumCalculator(), new SumCalculator(), new CheckDigitValidator());
		}

		public bool Validate(string input)
		{
			// The string needs a payload and a control digit. This check also keeps ExtractControl
			// from indexing an empty string.
			if (input.Length < 2)
			{
				return false;
			}
			if (!this.digitsValidator.Validate(input))
			{
				return false;
			}
			IList<byte> list = this.extractor.ExtractArray(input);
			for (int i = list.Count - 1; i >= 0; i--)
			{
				// Doubles every second payload digit, starting with the rightmost one (Count - i
				// is 1 there). For "79927398713" the doubled payload sums to 67, and 10 - 7 = 3
				// matches the control digit 3.
				if ((list.Count - i) % 2 != 0)
				{
					list[i] = this.digitCalculator.Calculate(list[i]);
				}
			}
			return this.checkDigitValidator.Validate(this.extractor.ExtractControl(input), this.sumCalculator.Calculate(list));
		}

		private readonly IStringValidator digitsValidator;

		private readonly IDigitsExtractor extractor;

		private readonly IDigitCalculator digitCalculator;

		private readonly ISumCalculator sumCalculator;

		private readonly ICheckDigitValidator checkDigitValidator;
	}
}
