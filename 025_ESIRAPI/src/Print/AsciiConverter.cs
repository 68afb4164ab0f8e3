/*
 * Transliterates text to plain ASCII letters for printing. The constructor fills one character map
 * with French, German, Spanish, Serbian Latin, a typographic apostrophe and Serbian Cyrillic, and
 * Convert walks the input one char at a time. Eight Cyrillic letters that map to two Latin letters
 * are handled first by AppendSpecial. Everything else goes through the map, and characters not in
 * it are copied unchanged. convertAll decides whether those eight letters keep their second
 * letter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using log4net;

namespace ESIR_API.Print
{
    internal class AsciiConverter : IEncodingConverter
    {
        /// <summary>
        /// Keys must be unique: Dictionary.Add throws ArgumentException on a repeat, so adding an
        /// existing key in any Add method makes the constructor fail.
        /// </summary>
        private readonly IDictionary<char, char> characterMap;
        /// <summary>
        /// True by default; only the bool constructor can turn it off, and then љ becomes l instead
        /// of lj.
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
        /// Chaining to this() builds the full map first, then the flag is set.
        /// </summary>
        public AsciiConverter(bool convertAll) : this()
        {
            this.convertAll = convertAll;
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
            // Ligatures collapse to one letter, so œ and æ lose a character; "œuvre" becomes
            // "ouvre".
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

        private void AddCyrillicLower()
        {
            characterMap.Add('а', 'a');
            characterMap.Add('б', 'b');
            characterMap.Add('в', 'v');
            characterMap.Add('г', 'g');
            characterMap.Add('д', 'd');
            characterMap.Add('е', 'e');
            // ж and з both become z, and ћ, ц and ч all become c, so the conversion cannot be
            // reversed.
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
            characterMap.Add('ä', 'a');
            characterMap.Add('ö', 'o');
            // ß becomes a single s; Ü and ü are already added in AddFrench, so adding them here
            // too would throw.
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
            // The right single quotation mark becomes a plain apostrophe.
            characterMap.Add('’', '\'');
        }
        
        /// <summary>
        /// A null input throws when foreach reads it. With convertAll true, "Љубав" gives "LJubav";
        /// with it false, "Lubav". Characters outside the map, such as á or digits, pass through as
        /// they are.
        /// </summary>
        public string Convert(string input)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char character in input)
            {
                // The two-letter cases are tried first; they are absent from the map, so without
                // this step they would pass through untouched.
                if (false == AppendSpecial(builder, character))
                {
                    builder.Append(GetCharacter(character));
                }
            }
            return builder.ToString();
        }
        
        private char GetCharacter(char character)
        {
            // A miss returns the character itself instead of throwing.
            if (characterMap.ContainsKey(character))
            {
                return characterMap[character];
            }
            return character;
        }

        private bool AppendSpecial(StringBuilder builder, char character)
        {
            // Each branch matches one code point, named in its trailing comment. It always writes
            // the first Latin letter and writes the second only when convertAll is true, then
            // returns true so Convert skips the map.
            if (character == 1106) { // ђ
                builder.Append('d');
                if (convertAll) { builder.Append('j'); }
                return true;
            }
            if (character == 1026) { // Ђ
                builder.Append('D');
                if (convertAll) { builder.Append('J'); }
                return true;
            }
            if (character == 1113) { // љ 
                builder.Append('l');
                if (convertAll) { builder.Append('j'); }
                return true;
            }
            if (character == 1033) { // Љ
                builder.Append('L');
                if (convertAll) { builder.Append('J'); }
                return true;
            }
            if (character == 1114) { // њ
                builder.Append('n');
                if (convertAll) { builder.Append('j'); }
                return true;
            }
            if (character == 1034) { // Њ
                builder.Append('N');
                if (convertAll) { builder.Append('J'); }
                return true;
            }
            // џ and Џ become dz and DZ, or a lone d and D when convertAll is false.
            if (character == 1119) { // џ
                builder.Append('d');
                if (convertAll) { builder.Append('z'); }
                return true;
            }
            if (character == 1039) { // Џ
                builder.Append('D');
                if (convertAll) { builder.Append('Z'); }
                return true;
            }
            // False sends the character on to GetCharacter.
            return false;
        }
    }
}
