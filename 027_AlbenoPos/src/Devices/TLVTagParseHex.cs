/*
 * Turns one TLV segment into text. It finds the tag, skips the tag and the next two characters,
 * and decodes the remaining hex pairs as ASCII, so "9F12024142" gives "AB". A missing tag, bad
 * hex, or input that is too short returns the input unchanged.
 */
using System;
using System.Text;

namespace Albeno.Pos.Devices {

    internal class TLVTagParseHex : ITLVTagParser {
        private string tag = string.Empty;

        internal TLVTagParseHex(string tag) {
            this.tag = tag;
        }

        #region ITLVTagParser Members
        public string Parsed(string input) {
            try {
                int n0 = input.IndexOf(this.tag);
                if (n0 < 0) {
                    return input;
                }
                int len = this.tag.Length;

                int index = n0 + len;
                try {
                    //check is numeric
                    int.Parse(input.Substring(index, 2));
                } catch {
                }
                // Both increments run whether or not the numeric check passed, and the parsed
                // number is never used.
                index = index + 1; //add: tag length
                index = index + 1; //add: tag value length

                byte[] data = FromHex(input.Substring(index));
                return Encoding.ASCII.GetString(data);
            } catch {
                return input;
            }
        }
        #endregion

        private byte[] FromHex(string hex) {
            hex = hex.Replace("-", "");
            byte[] raw = new byte[hex.Length / 2];

            for(int i = 0; i < raw.Length; i++) {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return raw;
        }
    }
}
