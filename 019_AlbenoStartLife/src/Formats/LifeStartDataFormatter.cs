/*
 * Turns dates, decimals and booleans into fixed strings that do not depend on the machine's
 * culture.
 */
using System;
using System.Globalization;

namespace Albeno.StartLife.Formats
{
    public class LifeStartDataFormatter : ILifeStartDataFormatter
    {
        public string DateFormat(DateTime buffer)
        {
            // Day, month and four-digit year separated by dots, then a 24-hour time;
            // InvariantCulture keeps the separators fixed.
            return buffer.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Always two decimals with a point, e.g. 7600 gives "7600.00", whatever the current culture.
        /// </summary>
        public string DecimalFormat(decimal buffer)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", buffer); // "7600.00";
        }
        
        public string BooleanFormat(bool buffer)
        {
            // Gives lowercase "true"/"false", unlike bool.ToString, which gives "True"/"False".
            if (!buffer)
                return "false";
            else
                return "true";
        }
    }
}
