/*
 * Adds a list of digit bytes into an int, and an empty list gives 0.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Validation
{
	internal class SumCalculator : ISumCalculator
	{
		public int Calculate(IList<byte> input)
		{
			int sum = 0;
			foreach (byte b in input)
			{
				sum += b;
			}
			return sum;
		}
	}
}
