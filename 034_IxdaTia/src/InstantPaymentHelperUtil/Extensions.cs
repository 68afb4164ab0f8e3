/*
 * Reads an XML element's text, giving null instead of throwing when the element is missing.
 */
using System.Xml.Linq;

namespace InstantPaymentHelperUtil
{
    public static class Extensions
    {
        public static string GetValueOrDefault(this XElement element)
        {
            return element == null ? null : element.Value;
        }
    }
}
