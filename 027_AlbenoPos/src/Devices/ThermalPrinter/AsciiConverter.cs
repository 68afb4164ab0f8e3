using System.Collections.Generic;
using System.Text;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Replaces accented and special letters with plain ASCII ones so the printer, which is fed
    /// ASCII bytes, prints them as letters and not question marks.
    /// </summary>
    internal class AsciiConverter : IEncodingConverter
    {
        private readonly IDictionary<char, char> characterMap;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so a character may be mapped in only one of
        /// these groups. ü, for example, is added only under French, and adding it again under
        /// German would make the constructor throw.
        /// </summary>
        public AsciiConverter()
        {
            this.characterMap = new Dictionary<char, char>();
            this.AddFrench();
            this.AddGerman();
            this.AddSpanish();
            this.AddSerbian();
            this.AddSpecial();
        }

        private void AddFrench()
        {
            characterMap.Add('à', 'a');
            characterMap.Add('â', 'a');
            // Ligatures fold to their first letter only, so æ becomes a and œ becomes o, not two
            // letters; this keeps the string length unchanged and column alignment intact.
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
            // ß becomes a single s, not ss, for the same one-for-one length rule.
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
            // The curly apostrophe becomes a straight one.
            characterMap.Add('’', '\'');
        }

        /// <summary>
        /// Output length always equals input length, and unmapped characters pass through
        /// untouched. A null input throws.
        /// </summary>
        public string Convert(string input)
        {
            var sb = new StringBuilder();

            foreach (var character in input)
            {
                sb.Append(GetCharacter(character));
            }

            return sb.ToString();
        }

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
