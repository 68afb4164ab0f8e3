namespace Albeno.Pos.Devices
{
    using Albeno.Pos.Formats;
    using System;

    partial class Fiscals
    {
        /// <summary>
        /// Going through double drops trailing zeros of the decimal, so 1.500 prints as "1.5" in
        /// the neutral format.
        /// </summary>
        public static string Count(decimal count)
        {
            return ((double)count).ToString(Digits.Neutral);
        }

        /// <summary>
        /// Omogućava dobijanja decimalnog broja iz fiskalnog formata za štampu.
        /// </summary>
        /// <param name="count">Iznos.</param>
        /// <returns>Iznos kao decimalan broj.</returns>
        public static decimal CountSafe(decimal count)
        {
            // The round trip through double normalizes scale and can lose digits past double
            // precision.
            return (decimal)((double)count);
        }

        /// <summary>
        /// Formatira iznos sa dve decimale.
        /// </summary>
        /// <param name="count">Iznos koji se formatira.</param>
        /// <returns>Formatiran iznos.</returns>
        private static string CountN2(decimal count)
        {
            return ((double)count).ToString("N2", Digits.Neutral);
        }

        /// <summary>
        /// Normalizes a paid amount through double, the same way as CountSafe.
        /// </summary>
        public static decimal PaidFilter(decimal paid)
        {
            return (decimal)((double)paid);
        }

        /// <summary>
        /// True when version ends with the suffix and the part before it parses to at least start,
        /// e.g. "1.20X" with suffix "X" and start 1.1 is true; a non-numeric prefix throws.
        /// </summary>
        public static bool Version(string version, decimal start, string sufix)
        {
            return version.EndsWith(sufix) && (decimal.Parse(version.Substring(0, version.Length - sufix.Length), Digits.Neutral) >= start);
        }
    }
}
