/*
 * Helpers that turn objects into XML strings and back using XmlSerializer over in-memory writers
 * and readers, round decimals to a fixed number of places, and decide from error text whether a
 * failure counts as a connectivity problem.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Albeno.Fiscal
{
    public static class Extensions
    {
        /// <summary>
        /// Serijalizuje objekat u string.
        /// </summary>
        /// <param name="objectInstance"></param>
        /// <returns></returns>
        public static string XmlSerializeToString(this object objectInstance)
        {
            // The serializer is built from the runtime type, so a derived instance is written as
            // its own type; a null instance throws at GetType.
            var serializer = new XmlSerializer(objectInstance.GetType());
            var sb = new StringBuilder();

            // StringWriter reports UTF-16, so the XML declaration in the result says
            // encoding="utf-16".
            using (TextWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, objectInstance);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserijalizuje objekat iz stringa.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectData"></param>
        /// <returns></returns>
        public static T XmlDeserializeFromString<T>(this string objectData)
        {
            return (T)XmlDeserializeFromString(objectData, typeof(T));
        }

        /// <summary>
        /// Deserijalizuje objekat iz stringa.
        /// </summary>
        /// <param name="objectData"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object XmlDeserializeFromString(this string objectData, System.Type type)
        {
            var serializer = new XmlSerializer(type);
            object result;

            using (TextReader reader = new StringReader(objectData))
            {
                // Deserialize throws InvalidOperationException when the XML is malformed or its
                // root does not match the type.
                result = serializer.Deserialize(reader);
            }

            return result;
        }

        public static decimal ForceRound(this decimal value, int i)
        {
            // Multiplying by 1.0000m raises the scale so the result keeps trailing zeros, e.g. 5m
            // becomes 5.00 for i=2; decimal.Round uses banker's rounding, so 2.345 gives 2.34 and
            // 2.355 gives 2.36.
            return decimal.Round(value * 1.0000m, i);
        }

        public static bool IsConnectivityProblem(this string errorMessage)
        {
            // The checks are case-sensitive substring matches, and a null message throws.
            if (
                errorMessage.Contains("endpoint") ||
                errorMessage.Contains("connection") ||
                errorMessage.Contains("timeout") ||
                errorMessage.Contains("Initial Cash Deposit must be registered before invoice fiscalization")
            )
            {
                return true;
            }

            var start = errorMessage.IndexOf("Code=");
            var end = errorMessage.IndexOf("RequestUUID");

            // Uses the first "Code=" and the first "RequestUUID"; e.g. "Code=950 RequestUUID"
            // gives start 0, end 9 and text "950 ", which parses to 950.
            if (start != -1 && end != -1 && start < end - 5)
            {
                var ecode = 0;
                try
                {
                    var codeText = errorMessage.Substring(start + 5, end - start - 5);

                    // A failed parse leaves ecode at 0, so the result falls through to false.
                    int.TryParse(codeText, out ecode);
                    if (ecode >= 900)
                    {
                        return true;
                    }
                }
                catch { }
            }

            return false;
        }
    }
}
