/*
 * Supplies shared NumberFormatInfo objects: a neutral pair that always uses a dot decimal
 * separator, and a local pair that switches with the language. Each pair has a plain form without
 * a group separator and a "Full" form with one; for example, 1234.5 under N2 prints as "1.234,50"
 * with the default LocalFull. The static constructor builds every variant before first use, and
 * Initialize(languageId) only repoints local and localFull afterwards.
 */
using System.Globalization;

namespace Albeno.Pos.Formats
{
    class Digits
    {
        static readonly NumberFormatInfo local1 = new NumberFormatInfo();
        static readonly NumberFormatInfo localFull1 = new NumberFormatInfo();
        static readonly NumberFormatInfo local4 = new NumberFormatInfo();
        static readonly NumberFormatInfo localFull4 = new NumberFormatInfo();

        static NumberFormatInfo local = new NumberFormatInfo();
        static NumberFormatInfo localFull = new NumberFormatInfo();

        static readonly NumberFormatInfo neutral = new NumberFormatInfo();
        static readonly NumberFormatInfo neutralFull = new NumberFormatInfo();

        /// <summary>
        /// Runs before any property read, so Local and LocalFull never return the blank instances
        /// created by the field initializers.
        /// </summary>
        static Digits() { Initialize(); }
        static void Initialize()
        {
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

        /// <summary>
        /// A caller that keeps the returned reference keeps the old pair after
        /// Initialize(languageId) swaps it.
        /// </summary>
        public static NumberFormatInfo Local
        {
            get { return local; }
        }

        public static NumberFormatInfo LocalFull
        {
            get { return localFull; }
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
        /// Languages.Serbian and Languages.Macedonian select comma decimals with dot grouping.
        /// Languages.English selects dot decimals with comma grouping. Any other id keeps the
        /// current pair.
        /// </summary>
        public static void Initialize(int languageId)
        {
            if (languageId == (int)Languages.Serbian || languageId == (int)Languages.Macedonian)
            {
                local = local4;
                localFull = localFull4;
            }
            else if (languageId == (int)Languages.English)
            {
                local = local1;
                localFull = localFull1;
            }
        }
    }
}
