namespace Albeno.Pos.Hosts
{
    using System;

    class StringParserWithSplitter : IStringParserWithSplitter
    {
        /// <summary>
        /// Both entries are '#', so a single '#' splits the string; "a##b" gives three parts, and
        /// the middle empty one is ignored.
        /// </summary>
        private char[] splitter = { '#', '#' };

        public StringParse Parse(string config, string parameterDefault1, string parameterDefault2, StringParseType StringParseType1, StringParseType StringParseType2)
        {
            // Uses the first and the last part; a config string with no '#' sets only the first
            // value and keeps the second default. A null config throws.
            string[] values = config.Split(splitter);
            string retValue1 = parameterDefault1;
            string retValue2 = parameterDefault2;

            retValue1 = DoParseValidator(values[0], parameterDefault1, StringParseType1);

            if (values.Length > 1)
            {
                retValue2 = DoParseValidator(values[values.Length - 1], parameterDefault2, StringParseType2);
            }

            return new StringParse(retValue1, retValue2);
        }

        private string DoParseValidator(string value, string defaultvalue, StringParseType type)
        {
            // cisto za IsInt, kad posalje string da strpa nesto
            if (type == StringParseType.IsInt)
            {
                return DoParseValidatorAsInt(value, defaultvalue);
            }
            else
            {
                return DoParseValidatorAsString(value, defaultvalue);
            }
        }

        private string DoParseValidatorAsInt(string value, string defaultvalue)
        {
            string returnValue = defaultvalue;

            try
            {
                // The value is normalised, so "007" becomes "7"; any non-integer text falls back
                // to the default.
                returnValue = Int32.Parse(value).ToString();
            }
            catch
            {
                returnValue = defaultvalue;
            }

            return returnValue;
        }

        private string DoParseValidatorAsString(string value, string defaultvalue)
        {
            string returnValue = defaultvalue;

            try
            {
                // Passes a string through unchanged, including an empty string, so the default is
                // used only if the conversion throws.
                returnValue = Convert.ToString(value);
            }
            catch
            {
                returnValue = defaultvalue;
            }

            return returnValue;
        }
    }
}
