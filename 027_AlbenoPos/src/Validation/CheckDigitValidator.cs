/*
 * Checks a control digit against a digit sum, treating 0 as 10.
 */
namespace Albeno.Pos.Validation
{
	internal class CheckDigitValidator : ICheckDigitValidator
	{
		public bool Validate(byte check, int sum)
		{
			if (check == 0)
				check = 10;
			return check == (10 - sum % 10);
		}
	}
}
