/*
 * Holds shared number formats for amounts: the static constructor sets decimal and group
 * separators on instances the field initializers have already built, and the properties hand those
 * same instances out. Local and LocalFull are references to the comma-decimal pair, while Neutral
 * and NeutralFull use a dot decimal.
 */
using System.Globalization;


namespace ESIR_API.Configurator
{
    internal class Digits
    {
        static Digits()
        {
            Initialize();
        }

        private static void Initialize()
        {
            // Comma decimal, no grouping: 1234.5 formatted "N2" with Local gives "1234,50", and
            // with LocalFull below it gives "1.234,50".
            Digits.local4.NumberDecimalSeparator = ",";
            Digits.local4.NumberGroupSeparator = string.Empty;

            Digits.localFull4.NumberDecimalSeparator = ",";
            Digits.localFull4.NumberGroupSeparator = ".";

            Digits.local1.NumberDecimalSeparator = ".";
            Digits.local1.NumberGroupSeparator = string.Empty;

            Digits.localFull1.NumberDecimalSeparator = ".";
            Digits.localFull1.NumberGroupSeparator = ",";

            local = local4;
            localFull = localFull4;

            // Neutral pair: the same value prints "1234.50" with Neutral and "1,234.50" with
            // NeutralFull.
            Digits.neutral.NumberDecimalSeparator = ".";
            Digits.neutral.NumberGroupSeparator = string.Empty;

            Digits.neutralFull.NumberDecimalSeparator = ".";
            Digits.neutralFull.NumberGroupSeparator = ",";
        }

        private static readonly NumberFormatInfo local1 = new NumberFormatInfo();
        private static readonly NumberFormatInfo localFull1 = new NumberFormatInfo();
        private static readonly NumberFormatInfo local4 = new NumberFormatInfo();
        private static readonly NumberFormatInfo localFull4 = new NumberFormatInfo();
        /// <summary>
        /// Not readonly because Initialize repoints these at other instances; callers all share the
        /// object returned, so changing its settings changes what every later user sees.
        /// </summary>
        private static NumberFormatInfo local = new NumberFormatInfo();
        private static NumberFormatInfo localFull = new NumberFormatInfo();
        private static readonly NumberFormatInfo neutral = new NumberFormatInfo();
        private static readonly NumberFormatInfo neutralFull = new NumberFormatInfo();

        public static NumberFormatInfo Local
        {
            get { return Digits.local; }
        }

        public static NumberFormatInfo LocalFull
        {
            get { return Digits.localFull; }
        }

        public static NumberFormatInfo Neutral
        {
            get { return neutral; }
        }

        public static NumberFormatInfo NeutralFull
        {
            get { return neutralFull; }
        }

        /// <summary>
        /// Points Local and LocalFull back at the comma-decimal instances.
        /// </summary>
        public static void Initialize(int languageId)
        {
            Digits.local = Digits.local4;
            Digits.localFull = Digits.localFull4;
        }
    }
}
