/*
 * Builds an item's display name with its measure unit in brackets, after stripping line breaks
 * from the name.
 */
using System;
namespace ESIR_API
{
    public class TradeItemNameMeasureUnitParse : ITradeItemNameParse
    {
        private string name;

        private string measureUnit;

        public TradeItemNameMeasureUnitParse(string name, string measureUnit)
        {
            this.name = ReplaceNewlines(name, string.Empty);
            // A null unit becomes empty, so NameDisplay returns the name alone; for example,
            // "Milk" with "l" gives "Milk [l]".
            this.measureUnit = measureUnit ?? string.Empty;
        }

        public string NameDisplay()
        {
            if (string.IsNullOrEmpty(measureUnit))
                return name;
            return string.Format("{0} [{1}]", name, measureUnit);
        }

        private string ReplaceNewlines(string input, string replaceWith)
        {
            string result;
            try
            {
                // CRLF is removed first, so the pair counts as one break; a null input throws here
                // and comes back null from the catch.
                result = input.Replace("\r\n", replaceWith)
                              .Replace("\n", replaceWith)
                              .Replace("\r", replaceWith);
            }
            catch
            {
                result = input;
            }
            return result;
        }
    }
}
