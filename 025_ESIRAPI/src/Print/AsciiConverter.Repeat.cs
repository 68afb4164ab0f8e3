/*
 * Turns text into plain Latin letters for printing. Each character is first offered to
 * AppendSpecial, which writes one or two letters for eight fixed code points. Any other character
 * is looked up in a single dictionary that the constructor fills once from several per-language
 * tables. Characters found in neither pass through unchanged, so the output is only as ASCII as
 * the tables make it. The convertAll flag, set at construction, decides whether the special
 * characters become two letters or one.
 */
using System.Collections.Generic;
using System.Text;

namespace ESIR_API.Print
{
    /// <summary>
    /// Converts UTF-8 strings to ASCII-friendly strings (by converting e.g. an accented "é" to a plain "e").
    /// </summary>
    internal class AsciiConverter : IEncodingConverter
    {
        /// <summary>
        /// Filled only by the constructor; Dictionary.Add throws on a key that is already present,
        /// so each character may appear in just one of the Add methods or construction fails.
        /// </summary>
        private readonly IDictionary<char, char> characterMap;
        /// <summary>
        /// When true, each code point handled by AppendSpecial yields two letters, and when false
        /// only the first, so U+0452 gives "dj" or "d".
        /// </summary>
        private bool convertAll = true;

        public AsciiConverter()
        {
            characterMap = new Dictionary<char, char>();
            AddFrench();
            AddGerman();
            AddSpanish();
            AddSerbian();
            AddSpecial();
            AddCyrillicUpper();
            AddCyrillicLower();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the tables are filled before the flag is
        /// overwritten.
        /// </summary>
        public AsciiConverter(bool convertAll)
            : this()
        {
            this.convertAll = convertAll;
        }

        private void AddFrench()
        {
            characterMap.Add('à', 'a');
            characterMap.Add('â', 'a');
            // Ligatures map to a single letter, so 'æ' becomes "a" and the second letter is lost;
            // the same holds for 'œ'.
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

        /// <summary>
        /// Holds only single-letter mappings; the Cyrillic letters that need two Latin letters are
        /// missing here because AppendSpecial, which Convert tries first, writes them. Some letters
        /// merge, e.g. ж and з both become 'z' and ћ, ц and ч all become 'c'.
        /// </summary>
        private void AddCyrillicLower()
        {
            characterMap.Add('а', 'a');
            characterMap.Add('б', 'b');
            characterMap.Add('в', 'v');
            characterMap.Add('г', 'g');
            characterMap.Add('д', 'd');
            characterMap.Add('е', 'e');
            characterMap.Add('ж', 'z');
            characterMap.Add('з', 'z');
            characterMap.Add('и', 'i');
            characterMap.Add('ј', 'j');
            characterMap.Add('к', 'k');
            characterMap.Add('л', 'l');
            characterMap.Add('м', 'm');
            characterMap.Add('н', 'n');
            characterMap.Add('о', 'o');
            characterMap.Add('п', 'p');
            characterMap.Add('р', 'r');
            characterMap.Add('с', 's');
            characterMap.Add('т', 't');
            characterMap.Add('ћ', 'c');
            characterMap.Add('у', 'u');
            characterMap.Add('ф', 'f');
            characterMap.Add('х', 'h');
            characterMap.Add('ц', 'c');
            characterMap.Add('ч', 'c');
            characterMap.Add('ш', 's');
        }

        /// <summary>
        /// Mirrors AddCyrillicLower letter for letter in upper case; a letter added to one table is
        /// not added to the other automatically.
        /// </summary>
        private void AddCyrillicUpper()
        {
            characterMap.Add('А', 'A');
            characterMap.Add('Б', 'B');
            characterMap.Add('В', 'V');
            characterMap.Add('Г', 'G');
            characterMap.Add('Д', 'D');
            characterMap.Add('Е', 'E');
            characterMap.Add('Ж', 'Z');
            characterMap.Add('З', 'Z');
            characterMap.Add('И', 'I');
            characterMap.Add('Ј', 'J');
            characterMap.Add('К', 'K');
            characterMap.Add('Л', 'L');
            characterMap.Add('М', 'M');
            characterMap.Add('Н', 'N');
            characterMap.Add('О', 'O');
            characterMap.Add('П', 'P');
            characterMap.Add('Р', 'R');
            characterMap.Add('С', 'S');
            characterMap.Add('Т', 'T');
            characterMap.Add('Ћ', 'C');
            characterMap.Add('У', 'U');
            characterMap.Add('Ф', 'F');
            characterMap.Add('Х', 'H');
            characterMap.Add('Ц', 'C');
            characterMap.Add('Ч', 'C');
            characterMap.Add('Ш', 'S');
        }

        private void AddGerman()
        {
            // ü and Ü are already mapped in AddFrench; adding them here too would make the
            // constructor throw.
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
            // Maps the typographic right single quote to the ASCII apostrophe.
            characterMap.Add('’', '\'');
        }

        /// <summary>
        /// Walks the input one char at a time into a StringBuilder, so the result is longer than
        /// the input whenever AppendSpecial writes two letters; e.g. "Čaj" becomes "Caj". A null
        /// input throws at s.Length, and an empty one returns an empty string.
        /// </summary>
        public string Convert(string input)
        {
            StringBuilder builder = new StringBuilder();
            char character;
            string s = input;
            for (int j = 0; j < s.Length; j++)
            {
                character = s[j];
                if (!AppendSpecial(builder, character))
                    builder.Append(GetCharacter(character));
            }
            return builder.ToString();
        }

        private char GetCharacter(char character)
        {
            // Unmapped characters, plain ASCII included, are returned as they are.
            if (characterMap.ContainsKey(character))
            {
                return characterMap[character];
            }
            return character;
        }

        /// <summary>
        /// Returns true when it has written the replacement itself, so Convert skips the dictionary
        /// lookup for that character; for every other character it writes nothing and returns
        /// false.
        /// </summary>
        private bool AppendSpecial(StringBuilder builder, char character)
        {
            // Each branch tests one fixed code point, lower and upper case in turn, and always
            // writes the first letter; the second letter is written only when convertAll is set.
            if (character == '\u0452')
            {
                builder.Append('d');
                if (convertAll)
                {
                    builder.Append('j');
                }
                return true;
            }
            if (character == '\u0402')
            {
                builder.Append('D');
                if (convertAll)
                {
                    builder.Append('J');
                }
                return true;
            }
            if (character == '\u0459')
            {
                builder.Append('l');
                if (convertAll)
                {
                    builder.Append('j');
                }
                return true;
            }
            if (character == '\u0409')
            {
                builder.Append('L');
                if (convertAll)
                {
                    builder.Append('J');
                }
                return true;
            }
            if (character == '\u045a')
            {
                builder.Append('n');
                if (convertAll)
                {
                    builder.Append('j');
                }
                return true;
            }
            if (character == '\u040A')
            {
                builder.Append('N');
                if (convertAll)
                {
                    builder.Append('J');
                }
                return true;
            }
            if (character == '\u045f')
            {
                builder.Append('d');
                if (convertAll)
                {
                    builder.Append('z');
                }
                return true;
            }
            if (character == '\u040f')
            {
                builder.Append('D');
                if (convertAll)
                {
                    builder.Append('Z');
                }
                return true;
            }

            return false;
        }
    }
}
