/*
 * Holds shared number formats for decimals in two styles: local, with a comma as decimal
 * separator, and neutral, with a point. Each style has a plain form with no group separator and a
 * full form with one. The static constructor fills every instance before any property can be read.
 * The properties hand out the shared instances themselves, so a change made through one is seen by
 * every caller.
 */
using System.Globalization;
namespace ESIR_API.Configurator
{
    internal class Digits
    {
        private static readonly NumberFormatInfo local1 = new NumberFormatInfo();
        private static readonly NumberFormatInfo localFull1 = new NumberFormatInfo();

        private static readonly NumberFormatInfo local4 = new NumberFormatInfo();
        private static readonly NumberFormatInfo localFull4 = new NumberFormatInfo();

        /// <summary>
        /// These are the only settable fields; both Initialize overloads point them at local4 and
        /// localFull4.
        /// </summary>
        private static NumberFormatInfo local = new NumberFormatInfo();
        private static NumberFormatInfo localFull = new NumberFormatInfo();

        private static readonly NumberFormatInfo neutral = new NumberFormatInfo();
        private static readonly NumberFormatInfo neutralFull = new NumberFormatInfo();

        static Digits()
        {
            Initialize();
        }

        private static void Initialize()
        {
            // With these settings 1234.5 formatted as N2 reads 1234,50 through Local and 1.234,50
            // through LocalFull; the neutral pair gives 1234.50 and 1,234.50.
            local4.NumberDecimalSeparator = ",";
            local4.NumberGroupSeparator = string.Empty;

            localFull4.NumberDecimalSeparator = ",";
            localFull4.NumberGroupSeparator = ".";

            local1.NumberDecimalSeparator = ".";
            local1.NumberGroupSeparator = string.Empty;

            localFull1.NumberDecimalSeparator = ".";
            localFull1.NumberGroupSeparator = ",";

            local = local4;
            localFull = localFull4;

            neutral.NumberDecimalSeparator = ".";
            neutral.NumberGroupSeparator = string.Empty;

            neutralFull.NumberDecimalSeparator = ".";
            neutralFull.NumberGroupSeparator = ",";
        }

        public static NumberFormatInfo Local { get => local; }

        public static NumberFormatInfo LocalFull { get => localFull; }

        public static NumberFormatInfo Neutral { get => neutral; }

        public static NumberFormatInfo NeutralFull { get => neutralFull; }
        public static void Initialize(int languageId)
        {
            local = local4;
            localFull = localFull4;
        }
    }
}
