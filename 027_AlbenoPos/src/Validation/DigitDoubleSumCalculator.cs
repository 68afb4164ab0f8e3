/*
 * Doubles one digit and sums the digits of a result above 9, so 7 becomes 14, then 5.
 */
namespace Albeno.Pos.Validation
{
	internal class DigitDoubleSumCalculator : IDigitCalculator
	{
		public byte Calculate(byte input)
		{
			byte b = (byte)(input * 2);
			if (b > 9)
			{
				return (byte)(b / 10 + b % 10);
			}
			return b;
		}
	}
}
