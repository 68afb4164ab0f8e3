/*
 * Holds the number formats for the point of sale. There is a local pair whose separators depend on
 * the chosen language, and a fixed neutral pair with a dot decimal separator. The "Full" variants
 * have a group separator for display; the plain ones have none. The static constructor runs
 * Initialize before any property is read and selects the comma-decimal pair.
 * Initialize(languageId) may later swap the local pair, and each reader gets whichever objects are
 * current when it reads.
 */
using System.Globalization;

namespace Albeno.Pos.Formats
{
    internal class Digits
    {
        #region Fields (8) 

        private static readonly NumberFormatInfo local1 = new NumberFormatInfo();
        private static readonly NumberFormatInfo localFull1 = new NumberFormatInfo();
        private static readonly NumberFormatInfo local4 = new NumberFormatInfo();
        private static readonly NumberFormatInfo localFull4 = new NumberFormatInfo();
        /// <summary>
        /// These two are not readonly because they only point at one of the prebuilt pairs above.
        /// Their initial instances are replaced in Initialize before any property can return them.
        /// </summary>
        private static NumberFormatInfo local = new NumberFormatInfo();
        private static NumberFormatInfo localFull = new NumberFormatInfo();
        private static readonly NumberFormatInfo neutral = new NumberFormatInfo();
        private static readonly NumberFormatInfo neutralFull = new NumberFormatInfo();

        #endregion Fields 

        #region Constructors (1) 

        static Digits()
        {
            Initialize();
        }

        #endregion Constructors 

        #region Methods (2) 

        // Private Methods (1) 

        private static void Initialize()
        {
            local4.NumberDecimalSeparator = ",";
            local4.NumberGroupSeparator = string.Empty;

            localFull4.NumberDecimalSeparator = ",";
            localFull4.NumberGroupSeparator = ".";

            local1.NumberDecimalSeparator = ".";
            local1.NumberGroupSeparator = string.Empty;

            localFull1.NumberDecimalSeparator = ".";
            localFull1.NumberGroupSeparator = ",";

            // Default selection: unless Initialize(languageId) picks another pair,
            // 1234.5m.ToString("N2", LocalFull) gives "1.234,50" and Local gives "1234,50".
            local = local4;
            localFull = localFull4;

            neutral.NumberDecimalSeparator = ".";
            neutral.NumberGroupSeparator = string.Empty;

            neutralFull.NumberDecimalSeparator = ".";
            neutralFull.NumberGroupSeparator = ",";
        }

        // Public Methods (1) 

        public static void Initialize(int languageId)
        {
            // Ids 4 and 11 choose the comma-decimal pair and return early. Id 1 chooses the
            // dot-decimal pair. Any other id keeps the pair already selected.
            if (languageId == 4 || languageId == 11)
            {
                local = local4;
                localFull = localFull4;
                return;
            }

            if (languageId == 1)
            {
                local = local1;
                localFull = localFull1;
            }
        }

        #endregion Methods 

        #region Properties (4) 

        /// <summary>
        /// Returns the shared object itself, so a caller that changes its separators changes them
        /// for every later caller.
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

        #endregion Properties 
    }
}
