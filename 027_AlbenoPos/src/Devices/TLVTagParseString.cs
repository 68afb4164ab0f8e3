/*
 * Strips a tag and the two characters after it from a TLV segment and returns the rest as it is,
 * so "95031234" gives "1234". Input without the tag, or shorter than the tag plus two characters,
 * comes back unchanged.
 */
using System;

namespace Albeno.Pos.Devices {

    internal class TLVTagParseString : ITLVTagParser {
        private string tag = string.Empty;

        internal TLVTagParseString(string tag) {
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
                index = index + 1; //add: tag length
                index = index + 1; //add: tag value length

                return input.Substring(index);
            } catch {
                return input;
            }
        }
        #endregion
    }
}
