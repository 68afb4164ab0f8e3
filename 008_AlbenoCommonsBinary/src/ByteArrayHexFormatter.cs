using System;
using System.Text;

namespace Albeno.Commons.Binary
{
    /// <summary>
    /// Provides method for producing a pretty hexadecimal representation of byte array.
    /// </summary>
    public class ByteArrayHexFormatter
    {
        /// <summary>
        /// Produces a pretty hexadecimal string representation of byte array.
        /// </summary>
        /// <param name="bytes">Array to be represented.</param>
        /// <returns>Pretty hexadecimal representation of given array.</returns>
        public static String Format(Byte[] bytes)
        {
            // A null array gives the text "null" instead of an exception.
            if (bytes == null)
                return "null";

            StringBuilder result = new StringBuilder();
            result.Append('{');
            for (int i = 0; i < bytes.Length; i++)
            {
                // The "X" format has no zero padding, so single-digit values get a leading zero
                // below. For example, 0x0A prints as 0x0A rather than 0xA.
                string hexValue = bytes[i].ToString("X");
                result.Append("0x");
                if (hexValue.Length == 1)
                    result.Append("0");

                result.Append(hexValue);

                // A separator is added only between bytes. An empty array prints as {}.
                if (i < bytes.Length - 1)
                    result.Append(", ");
            }
            result.Append('}');

            return result.ToString();
        }
    }
}
