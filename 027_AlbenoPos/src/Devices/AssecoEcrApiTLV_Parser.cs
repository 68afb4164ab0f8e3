/*
 * Cuts a TLV string into segments for six fixed tags and turns each segment into a readable value.
 * AssecoEcrApiTLV_Parser finds the segments and TLV_Tags holds the tag texts. The two
 * ITLVTagParser classes each strip a tag plus the two characters after it, and TLVTagParseHex also
 * decodes the remaining hex pairs as ASCII. Parsing runs once in the constructor, and the results
 * are exposed through private-set properties.
 */
using System;
using System.Text;

namespace Albeno.Pos.Devices {
    internal class AssecoEcrApiTLV_Parser {
        private string tlvParse = String.Empty;

        private string t84 = String.Empty;
        private string t95 = String.Empty;
        private string t9F12 = String.Empty;
        private string t9F26 = String.Empty;
        private string t9F27 = String.Empty;
        private string t9F34 = String.Empty;

        internal AssecoEcrApiTLV_Parser(string tlvParse) {
            this.tlvParse = tlvParse;

            T_84 = String.Empty;
            T_95 = String.Empty;
            T_9F12 = String.Empty;
            T_9F26 = String.Empty;
            T_9F27 = String.Empty;
            T_9F34 = String.Empty;

            RawParse();

            T_84 = new TLVTagParseString(TLV_Tags.TAG_84).Parsed(t84);
            T_95 = new TLVTagParseString(TLV_Tags.TAG_95).Parsed(t95);
            T_9F12 = new TLVTagParseHex(TLV_Tags.TAG_9F12).Parsed(t9F12);
            T_9F26 = new TLVTagParseString(TLV_Tags.TAG_9F26).Parsed(t9F26);
            T_9F27 = new TLVTagParseString(TLV_Tags.TAG_9F27).Parsed(t9F27);
            T_9F34 = new TLVTagParseString(TLV_Tags.TAG_9F34).Parsed(t9F34);
        }

        /// <summary>
        /// Each IndexOf finds the first occurrence of the tag text, and each segment's length is
        /// the distance to the next tag. For example, with 9F27 at 20 and 9F34 at 30, the 9F27
        /// segment is the ten characters starting at index 20. A null input or any absent tag ends
        /// the parse in the empty catch, and the segments not yet cut stay as empty strings.
        /// </summary>
        private void RawParse() {
            try {
                int ind9F34 = tlvParse.IndexOf(TLV_Tags.TAG_9F34);
                t9F34 = tlvParse.Substring(ind9F34);

                int ind9F27 = tlvParse.IndexOf(TLV_Tags.TAG_9F27);
                t9F27 = tlvParse.Substring(ind9F27, (ind9F34 - ind9F27));

                int ind9F26 = tlvParse.IndexOf(TLV_Tags.TAG_9F26);
                t9F26 = tlvParse.Substring(ind9F26, (ind9F27 - ind9F26));

                int ind9F12 = tlvParse.IndexOf(TLV_Tags.TAG_9F12);
                t9F12 = tlvParse.Substring(ind9F12, (ind9F26 - ind9F12));

                int ind95 = tlvParse.IndexOf(TLV_Tags.TAG_95);
                t95 = tlvParse.Substring(ind95, (ind9F12 - ind95));

                int ind84 = tlvParse.IndexOf(TLV_Tags.TAG_84);
                t84 = tlvParse.Substring(ind84, (ind95 - ind84));
            } catch { }
        }

        //TLV parse:
        public string T_84 { get; private set; }
        public string T_95 { get; private set; }
        public string T_9F12 { get; private set; }
        public string T_9F26 { get; private set; }
        public string T_9F27 { get; private set; }
        public string T_9F34 { get; private set; }
    }

    internal class TLV_Tags {
        internal static String TAG_84 = "84";
        internal static String TAG_95 = "95";
        internal static String TAG_9F12 = "9F12";
        internal static String TAG_9F26 = "9F26";
        internal static String TAG_9F27 = "9F27";
        internal static String TAG_9F34 = "9F34";
    }

    internal class TLVTagParseString : ITLVTagParser {
        private string tag = String.Empty;

        internal TLVTagParseString(string tag) {
            this.tag = tag;
        }

        /// <summary>
        /// Strips everything up to and including the tag and the two characters after it, so
        /// "9F3403ABCDEF" gives "ABCDEF". Input without the tag, or too short to hold those two
        /// characters, is returned unchanged, and null input comes back as null.
        /// </summary>
        public string Parsed(string input) {
            try {
                if (input.IndexOf(tag) < 0) {
                    return input;
                }
                int ind1 = input.IndexOf(tag) + tag.Length;
                try {
                    // the two length characters after the tag are skipped
                    int.Parse(input.Substring(ind1, 2));
                } catch { }

                // The parsed length is thrown away. The two increments skip its characters either
                // way, and the value runs to the end of the input.
                ind1++;
                ind1++;

                return input.Substring(ind1);
            } catch {
                return input;
            }
        }
    }

    internal class TLVTagParseHex : ITLVTagParser {
        private string tag = String.Empty;

        internal TLVTagParseHex(string tag) {
            this.tag = tag;
        }

        public string Parsed(string input) {
            try {
                if (input.IndexOf(tag) < 0) {
                    return input;
                }
                int ind1 = input.IndexOf(tag) + tag.Length;
                try {
                    // the two length characters after the tag are skipped
                    int.Parse(input.Substring(ind1, 2));
                } catch { }

                ind1++;
                ind1++;

                // The rest is read as hex pairs and turned into ASCII text, so "4142" gives "AB".
                // Any non-hex pair makes Convert.ToByte throw, and the unchanged input, tag
                // included, is returned.
                byte[] convBytes = FromHex(input.Substring(ind1));
                return Encoding.ASCII.GetString(convBytes);
            } catch {
                return input;
            }
        }

        private byte[] FromHex(string hex) {
            // Dashes are removed first. An odd-length string loses its last character because the
            // byte count rounds down, so "41424" yields the two bytes 41 and 42.
            hex = hex.Replace("-", "");
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++) {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }
    }
}
