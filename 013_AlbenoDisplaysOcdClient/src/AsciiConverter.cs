/*
 * Replaces accented Latin letters and the typographic apostrophe with plain ASCII characters,
 * using a table filled once in the constructor. Characters not in the table pass through
 * unchanged. Every mapping swaps one character for one character, so the output is always as long
 * as the input, which lets callers check length before converting.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Albeno.Displays.Ocd.Client
{
	/// <summary>
	/// Converter that converts accented Latin characters to ASCII.
	/// </summary>
	internal class AsciiConverter : IEncodingConverter
	{
		/// <summary>
		/// Keyed by source character, and each key may be added only once, because Dictionary.Add
		/// throws ArgumentException on a duplicate and construction would then fail.
		/// </summary>
		private readonly IDictionary<char, char> characterMap;

		public AsciiConverter()
		{
			characterMap = new Dictionary<char, char>();

			// A character added in two of these methods would throw here, so each new mapping goes
			// in exactly one of them.
			AddFrench();
			AddGerman();
			AddSpanish();
			AddSerbian();
			AddSpecial();
		}

		private void AddFrench()
		{
			characterMap.Add('à', 'a');
			characterMap.Add('â', 'a');
			characterMap.Add('æ', 'a');
			characterMap.Add('ç', 'c');
			characterMap.Add('é', 'e');
			characterMap.Add('è', 'e');
			characterMap.Add('ê', 'e');
			characterMap.Add('ë', 'e');
			characterMap.Add('î', 'i');
			characterMap.Add('ï', 'i');
			characterMap.Add('ô', 'o');
			characterMap.Add('œ', 'o');
			characterMap.Add('ù', 'u');
			characterMap.Add('û', 'u');
			characterMap.Add('ü', 'u');
			characterMap.Add('ÿ', 'y');
			characterMap.Add('À', 'A');
			characterMap.Add('Â', 'A');
			characterMap.Add('Æ', 'A');
			characterMap.Add('Ç', 'C');
			characterMap.Add('É', 'E');
			characterMap.Add('È', 'E');
			characterMap.Add('Ê', 'E');
			characterMap.Add('Ë', 'E');
			characterMap.Add('Î', 'I');
			characterMap.Add('Ï', 'I');
			characterMap.Add('Ô', 'O');
			characterMap.Add('Œ', 'O');
			characterMap.Add('Ù', 'U');
			characterMap.Add('Û', 'U');
			characterMap.Add('Ü', 'U');
			characterMap.Add('Ÿ', 'Y');
		}

		private void AddGerman()
		{
			characterMap.Add('ä', 'a');
			characterMap.Add('ö', 'o');
			characterMap.Add('ß', 's');
			characterMap.Add('Ä', 'A');
			characterMap.Add('Ö', 'O');
		}

		private void AddSpanish()
		{
			characterMap.Add('ñ', 'n');
			characterMap.Add('Ñ', 'N');
		}

		private void AddSerbian()
		{
			characterMap.Add('č', 'c');
			characterMap.Add('ć', 'c');
			characterMap.Add('š', 's');
			characterMap.Add('đ', 'd');
			characterMap.Add('ž', 'z');
			characterMap.Add('Č', 'C');
			characterMap.Add('Ć', 'C');
			characterMap.Add('Š', 'S');
			characterMap.Add('Đ', 'D');
			characterMap.Add('Ž', 'Z');
		}

		private void AddSpecial()
		{
			characterMap.Add('’', '\'');
		}

		#region IEncodingConverter Members

		public string Convert(string input)
		{
			StringBuilder builder = new StringBuilder();
			
			// Null input throws from the foreach; an empty string gives an empty string.
			foreach (char character in input)
			{
				builder.Append(GetCharacter(character));
			}

			return builder.ToString();
		}

		#endregion

		private char GetCharacter(char character)
		{
			if (characterMap.ContainsKey(character))
			{
				return characterMap[character];
			}

			return character;
		}
	}
}
