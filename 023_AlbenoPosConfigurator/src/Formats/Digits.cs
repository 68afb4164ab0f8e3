/*
 * Keeps shared NumberFormatInfo objects: a fixed neutral pair that uses a dot for decimals, and a
 * local pair that can be switched. The static constructor selects comma decimals for the local
 * pair, and Initialize(languageId) switches it: ids 4 and 11 select comma decimals, id 1 selects
 * dot decimals, and any other id keeps the current choice. The Full variants add a group
 * separator, so 1234.5 formatted "N1" with LocalFull gives "1.234,5" by default. The switch
 * changes static fields, so every later reader in the process sees it.
 */
namespace Albeno.Pos.Configurator.Formats {
    #region Using Directives

    using System;
    using System.Globalization;

    #endregion

    internal class Digits {
        #region Static Variables / Constructors

        private static readonly NumberFormatInfo local1;
        private static readonly NumberFormatInfo localFull1;

        private static readonly NumberFormatInfo local4;
        private static readonly NumberFormatInfo localFull4;

        /// <summary>
        /// Not readonly, because Initialize(languageId) points them at the set for languages 1 or
        /// 4.
        /// </summary>
        private static NumberFormatInfo local;
        private static NumberFormatInfo localFull;

        private static readonly NumberFormatInfo neutral;
        private static readonly NumberFormatInfo neutralFull;

        static Digits() {
            local1 = new NumberFormatInfo();
            localFull1 = new NumberFormatInfo();

            local4 = new NumberFormatInfo();
            localFull4 = new NumberFormatInfo();

            local = new NumberFormatInfo();
            localFull = new NumberFormatInfo();

            neutral = new NumberFormatInfo();
            neutralFull = new NumberFormatInfo();

            Initialize();
        }

        private static void Initialize() {
            local4.NumberDecimalSeparator = ",";
            local4.NumberGroupSeparator = String.Empty;
            localFull4.NumberDecimalSeparator = ",";
            localFull4.NumberGroupSeparator = ".";

            local1.NumberDecimalSeparator = ".";
            local1.NumberGroupSeparator = String.Empty;
            localFull1.NumberDecimalSeparator = ".";
            localFull1.NumberGroupSeparator = ",";

            // By default, the local pair is the comma-decimal set until Initialize(languageId)
            // chooses another.
            local = local4;
            localFull = localFull4;

            neutral.NumberDecimalSeparator = ".";
            neutral.NumberGroupSeparator = String.Empty;
            neutralFull.NumberDecimalSeparator = ".";
            neutralFull.NumberGroupSeparator = ",";
        }

        #endregion

        #region Properties

        public static NumberFormatInfo Local {
            get { return local; }
        }

        public static NumberFormatInfo LocalFull {
            get { return localFull; }
        }

        public static NumberFormatInfo Neutral {
            get { return neutral; }
        }

        public static NumberFormatInfo NeutralFull {
            get { return neutralFull; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only selects between the existing objects. No separator is changed here, so the neutral
        /// pair never changes.
        /// </summary>
        public static void Initialize(int languageId) {
            if (languageId == 4 || languageId == 11) {
                local = local4;
                localFull = localFull4;
            } else {
                if (languageId == 1) {
                    local = local1;
                    localFull = localFull1;
                }
            }
        }

        #endregion
    }
}
