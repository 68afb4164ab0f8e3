/*
 * Returns true only when every char is a digit, so an empty string passes.
 */
namespace Albeno.Pos.Validation
{
	internal class DigitsValidator : IStringValidator
	{
		public bool Validate(string input)
		{
			string text = input;
			foreach (char c in text)
			{
				if (!char.IsDigit(c))
				{
					return false;
				}
			}
			return true;
		}
	}
}
