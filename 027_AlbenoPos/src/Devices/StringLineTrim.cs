/*
 * Cuts strings to a maximum character width. HeadersTrim applies the same cut to each of the
 * thirteen header lines, Line0 to Line12, and writes the shortened text back into the Headers
 * object it was given.
 */
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.Devices
{
    class StringLineTrim: IStringLineTrim
    {
        /// <summary>
        /// The 30 initializer is overwritten by the constructor argument, so it has no effect when
        /// the shown constructor is used.
        /// </summary>
        int widthMax = 30;
        internal StringLineTrim(int widthMax)
        {
            this.widthMax = widthMax;
        }

        #region IStringLineTrim Members

        /// <summary>
        /// Keeps the first widthMax characters. With width 30, a 42-character line becomes its
        /// first 30 characters, and lines of 30 or fewer come back unchanged. The input must not be
        /// null, because Length is read first.
        /// </summary>
        public string Trim(string input)
        {
            int length = input.Length;
            if (length > widthMax)
            {
                return input.Substring(0, widthMax);
            }
            return input;
        }

        public void HeadersTrim(Headers headers)
        {
            // Null or empty lines are skipped, which also keeps Trim from reading Length on null;
            // the other lines are replaced in place on the passed object.
            if (!string.IsNullOrEmpty(headers.Line0))
            {
                headers.Line0 = Trim(headers.Line0);
            }

            if (!string.IsNullOrEmpty(headers.Line1))
            {
                headers.Line1 = Trim(headers.Line1);
            }

            if (!string.IsNullOrEmpty(headers.Line2))
            {
                headers.Line2 = Trim(headers.Line2);
            }

            if (!string.IsNullOrEmpty(headers.Line3))
            {
                headers.Line3 = Trim(headers.Line3);
            }

            if (!string.IsNullOrEmpty(headers.Line4))
            {
                headers.Line4 = Trim(headers.Line4);
            }

            if (!string.IsNullOrEmpty(headers.Line5))
            {
                headers.Line5 = Trim(headers.Line5);
            }

            if (!string.IsNullOrEmpty(headers.Line6))
            {
                headers.Line6 = Trim(headers.Line6);
            }

            if (!string.IsNullOrEmpty(headers.Line7))
            {
                headers.Line7 = Trim(headers.Line7);
            }

            if (!string.IsNullOrEmpty(headers.Line8))
            {
                headers.Line8 = Trim(headers.Line8);
            }

            if (!string.IsNullOrEmpty(headers.Line9))
            {
                headers.Line9 = Trim(headers.Line9);
            }

            if (!string.IsNullOrEmpty(headers.Line10))
            {
                headers.Line10 = Trim(headers.Line10);
            }

            if (!string.IsNullOrEmpty(headers.Line11))
            {
                headers.Line11 = Trim(headers.Line11);
            }

            if (!string.IsNullOrEmpty(headers.Line12))
            {
                headers.Line12 = Trim(headers.Line12);
            }
        }

        #endregion
    }
}
