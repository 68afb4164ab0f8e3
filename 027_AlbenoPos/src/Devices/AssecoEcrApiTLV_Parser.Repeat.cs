/*
 * Splits a TLV string into the six tags listed in TLV_Tags and exposes each tag's value as a
 * read-only property. The constructor first cuts the raw text into one segment per tag. It then
 * hands each segment to TLVTagParseString, or to TLVTagParseHex for 9F12, to drop the tag and its
 * two length characters. Segments start as empty strings, and an empty segment parses to an empty
 * value, so a tag that could not be cut out reads as empty rather than null.
 */
using System;

namespace Albeno.Pos.Devices {

    internal class AssecoEcrApiTLV_Parser {
        private string tlvParse = String.Empty;

        private string t84 = String.Empty;
        private string t95 = String.Empty;
        private string t9F12 = String.Empty;
        private string t9F26 = String.Empty;
        private string t9F27 = String.Empty;
        private string t9F34 = String.Empty;

        //-------------------------------------------------------------------------------------------
        internal AssecoEcrApiTLV_Parser(string tlvParse) {
            this.tlvParse = tlvParse;

            this.T_84 = string.Empty;
            this.T_95 = string.Empty;
            this.T_9F12 = string.Empty;
            this.T_9F26 = string.Empty;
            this.T_9F27 = string.Empty;
            this.T_9F34 = string.Empty;

            RawParse();

            this.T_84 = new TLVTagParseString(TLV_Tags.TAG_84).Parsed(t84);
            this.T_95 = new TLVTagParseString(TLV_Tags.TAG_95).Parsed(t95);
            this.T_9F12 = new TLVTagParseHex(TLV_Tags.TAG_9F12).Parsed(t9F12);
            this.T_9F26 = new TLVTagParseString(TLV_Tags.TAG_9F26).Parsed(t9F26);
            this.T_9F27 = new TLVTagParseString(TLV_Tags.TAG_9F27).Parsed(t9F27);
            this.T_9F34 = new TLVTagParseString(TLV_Tags.TAG_9F34).Parsed(t9F34);
        }

        //-------------------------------------------------------------------------------------------
        private void RawParse() {
            try {
                int f9 = this.tlvParse.IndexOf(TLV_Tags.TAG_9F34); this.t9F34 = this.tlvParse.Substring(f9);
                int f8 = this.tlvParse.IndexOf(TLV_Tags.TAG_9F27); this.t9F27 = this.tlvParse.Substring(f8, (f9 - f8));
                int f7 = this.tlvParse.IndexOf(TLV_Tags.TAG_9F26); this.t9F26 = this.tlvParse.Substring(f7, (f8 - f7));
                int f6 = this.tlvParse.IndexOf(TLV_Tags.TAG_9F12); this.t9F12 = this.tlvParse.Substring(f6, (f7 - f6));
                int f5 = this.tlvParse.IndexOf(TLV_Tags.TAG_95); this.t95 = this.tlvParse.Substring(f5, (f6 - f5));
                int f4 = this.tlvParse.IndexOf(TLV_Tags.TAG_84); this.t84 = this.tlvParse.Substring(f4, (f5 - f4));
            } catch {
            }
        }

        public string T_84 {
            get;
            private set;
        }

        public string T_95 {
            get;
            private set;
        }

        public string T_9F12 {
            get;
            private set;
        }

        public string T_9F26 {
            get;
            private set;
        }

        public string T_9F27 {
            get;
            private set;
        }

        public string T_9F34 {
            get;
            private set;
        }
    }
}
