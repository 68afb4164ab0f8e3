/*
 * Splits a digit string into all digits but the last, in order, plus that last digit as the
 * control. Each char is parsed with Convert.ToByte.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Validation
{
	internal class DigitsExtractor : IDigitsExtractor
	{
		public IList<byte> ExtractArray(string input)
		{
			IList<byte> list = new List<byte>();
			int index = 0;
			// The loop stops before the last index so the control digit is left out, and an empty
			// string gives an empty list.
			while (index < input.Length - 1)
			{
				list.Add(Convert.ToByte(input[index].ToString(System.Globalization.CultureInfo.InvariantCulture)));
				index++;
			}
			return list;
		}

		public byte ExtractControl(string input)
		{
			return Convert.ToByte(input[input.Length - 1].ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
