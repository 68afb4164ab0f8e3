/*
 * Turns loosely typed values into numbers, dates and strings, catching conversion failures and
 * returning a fixed fallback instead: 0, false, or the date parsed from "01.01.1900".
 * ObjectExtension exposes five of the converters as extension methods on object by forwarding to
 * Converter. StringExtension adds tail, mask and substring helpers that clamp or fall back on
 * several kinds of bad input.
 */
using System;
using System.Text;

namespace Albeno.Pos.SCO
{
    public class Converter
    {
        public enum GetMaskedNumerType
        {
            /// <summary>
            /// Masks the last visibleRight characters and keeps the rest, e.g. "1234567890" with 4
            /// becomes "123456****".
            /// </summary>
            HiddenFromRight,
            /// <summary>
            /// Keeps only the last visibleRight characters, e.g. "1234567890" with 4 becomes
            /// "******7890".
            /// </summary>
            VisibeFromRight,
        }

        /// <summary>
        /// Any failure of Convert.ToDecimal, such as non-numeric text, DBNull or a type without a
        /// conversion, yields 0; the integer, bool and date converters below follow the same
        /// pattern with their own fallback.
        /// </summary>
        public static decimal Convert2Decimal(Object obj)
        {
            decimal _d = 0;
            try { _d = Convert.ToDecimal(obj); }
            catch { _d = 0; }
            return _d;
        }

        /// <summary>
        /// Out-of-range values fall back too: 40000 overflows Int16, so the result is 0 rather than
        /// an exception.
        /// </summary>
        public static short Convert2Short(Object obj)
        {
            short _i = 0;
            try { _i = Convert.ToInt16(obj); }
            catch { _i = 0; }
            return _i;
        }

        public static int Convert2Int(Object obj)
        {
            int _i = 0;
            try { _i = Convert.ToInt32(obj); }
            catch { _i = 0; }
            return _i;
        }

        public static long Convert2Long(Object obj)
        {
            long _i = 0;
            try { _i = Convert.ToInt64(obj); }
            catch { _i = 0; }
            return _i;
        }

        /// <summary>
        /// For strings Convert.ToBoolean accepts only "True"/"False" text, so "1" or "yes" fail and
        /// give false; numbers give true when nonzero.
        /// </summary>
        public static bool Convert2Bool(Object obj)
        {
            bool _bool = false;
            try { _bool = Convert.ToBoolean(obj); }
            catch { _bool = false; }
            return _bool;
        }

        /// <summary>
        /// The fallback is the date obtained by parsing the fixed text "01.01.1900", set both
        /// before the try and in the catch.
        /// </summary>
        public static DateTime Convert2Datum(Object obj)
        {
            DateTime dt = Convert.ToDateTime("01.01.1900");
            try { dt = Convert.ToDateTime(obj); }
            catch { dt = Convert.ToDateTime("01.01.1900"); }
            return dt;
        }

        /// <summary>
        /// Same as Convert2Datum but drops the time of day through .Date; the fallback date is
        /// parsed the same way.
        /// </summary>
        public static DateTime Convert2DatumShort(Object obj)
        {
            DateTime dt = Convert.ToDateTime("01.01.1900");
            try { dt = Convert.ToDateTime(obj).Date; }
            catch { dt = Convert.ToDateTime("01.01.1900"); }
            return dt;
        }

        /// <summary>
        /// TryParse already accepts leading zeros ("007" gives 7); non-numeric, null or overflowing
        /// text gives 0.
        /// </summary>
        public static Int32 IntParserLeadingZero(string parameter)
        {
            Int32 convertedInt = 0;
            try
            {
                if (!Int32.TryParse(parameter, out convertedInt)) convertedInt = 0;
            }
            catch { }

            return convertedInt;
        }

        /// <summary>
        /// Reads the text as a whole number of hundredths: "00150" parses to 150 and becomes 1.50,
        /// while text that is not an Int32, such as "1.50", gives 0.
        /// </summary>
        public static Decimal DecimalParserLeadingZero(string parameter)
        {
            Int32 convertedInt = 0;
            decimal result = 0;
            try
            {
                if (!Int32.TryParse(parameter, out convertedInt)) convertedInt = 0;
                if (convertedInt != 0) result = (decimal)convertedInt / 100;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Only '|' is swapped for 'C'; every other character passes through.
        /// </summary>
        public static char CharReplacer(char ch)
        {
            return ch == '|' ? 'C' : ch;
        }

        /// <summary>
        /// Encodes the text with the ISO-8859-8 code page and reads those bytes back as UTF-8;
        /// characters the code page cannot represent are replaced during encoding, and with no
        /// catch a null argument throws.
        /// </summary>
        public static string GetCleanStringNonDiacritics(string accentedStr)
        {
            string ret;
            byte[] tempBytes = System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(accentedStr);
            ret = System.Text.Encoding.UTF8.GetString(tempBytes);
            return ret;
        }

        /// <summary>
        /// Expects day.month.year text: "05.03.2021" becomes 5 March 2021. Any other part count,
        /// unparsable parts (Convert2Int turns them into 0, which the DateTime constructor
        /// rejects), an invalid date or null input all end in DateTime.MaxValue.
        /// </summary>
        public static DateTime Convert2DatumStringParameter(string parameters)
        {
            try
            {
                string[] p = parameters.Split('.');
                if (p.Length == 3)
                {
                    int intDay = Convert2Int(p[0]);
                    int intMonth = Convert2Int(p[1]);
                    int intYear = Convert2Int(p[2]);

                    return new DateTime(intYear, intMonth, intDay);
                }
            }
            catch
            {
                return DateTime.MaxValue;
            }

            return DateTime.MaxValue;
        }
    }

    /// <summary>
    /// The Converter helpers in the form the data layer calls them, on the value itself:
    /// row["Pk_Id"].Convert2Long().
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// Each extension below forwards unchanged to the Converter method of the same name, so the
        /// same 0 and 1900 fallbacks apply.
        /// </summary>
        public static decimal Convert2Decimal(this Object obj)
        {
            return Converter.Convert2Decimal(obj);
        }

        public static short Convert2Short(this Object obj)
        {
            return Converter.Convert2Short(obj);
        }

        public static int Convert2Int(this Object obj)
        {
            return Converter.Convert2Int(obj);
        }

        public static long Convert2Long(this Object obj)
        {
            return Converter.Convert2Long(obj);
        }

        public static DateTime Convert2Datum(this Object obj)
        {
            return Converter.Convert2Datum(obj);
        }
    }

    public static class StringExtension
    {
        /// <summary>
        /// Returns the last showTailLength characters, or the whole string when it is not longer:
        /// "123456" with 4 gives "3456".
        /// </summary>
        public static string GetStringTail(this string source, int showTailLength)
        {
            if (showTailLength >= source.Length)
            {
                return source;
            }
            return source.Substring(source.Length - showTailLength);
        }

        public static string GetMaskedNumber(this string data, int visibleRight, char cMask, Converter.GetMaskedNumerType getMaskedNumerType)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            try
            {
                // Starts from a string made entirely of the mask character and copies real
                // characters in by position, so any index the loops leave untouched stays masked.
                var maskedNumber = new StringBuilder(new String(cMask, data.Length));
                int len = data.Length - 1;
                int visible = visibleRight;
                int visiteLength = len - visibleRight;

                if (getMaskedNumerType == Converter.GetMaskedNumerType.HiddenFromRight)
                {
                    // Walks the index len - visibleRight down to 0: for length 10 and visibleRight
                    // 4 it copies indices 5 to 0. When visibleRight is at least the length nothing
                    // is copied and the result is fully masked.
                    while (len - visibleRight >= 0)
                    {
                        maskedNumber[len - visibleRight] = data[len - visibleRight];
                        len--;
                    }
                }
                else if (getMaskedNumerType == Converter.GetMaskedNumerType.VisibeFromRight)
                {
                    // Copies indices visiteLength + visible down to visiteLength + 1, the last
                    // visibleRight characters: for length 10 and visibleRight 4, indices 9 to 6.
                    // When visibleRight is not smaller than the length, visiteLength is negative
                    // and everything stays masked.
                    while (visible > 0 && visiteLength >= 0)
                    {
                        maskedNumber[visiteLength + visible] = data[visiteLength + visible];
                        visible--;
                    }
                }

                return maskedNumber.ToString();
            }
            catch
            {
                // An index outside the string, e.g. from a negative visibleRight, lands here and
                // the input is returned unmasked.
                return data;
            }
        }

        public static string GetStringPart(this string value, int startposition, int lenposition)
        {
            var part = value; 
            try
            {
                 // Clamps the length to what remains after startposition: "ABCDEF" with 2 and 10
                 // gives "CDEF". A start outside the string, a negative length or null makes this
                 // throw, and the catch leaves part as the whole input.
                 part = value.Substring(startposition, lenposition > (value.Length - startposition) ? (value.Length - startposition) : lenposition);
            }
            catch { }

            return part;
        }
    }
}
