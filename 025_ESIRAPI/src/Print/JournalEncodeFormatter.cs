/*
 * Removes the single space after each listed label, so "Instant placanje: 100" becomes "Instant
 * placanje:100"; other text is left as it is.
 */
using System;

namespace ESIR_API.Print
{
    class JournalEncodeFormatter : IJournalEncodeFormatter
    {
        private readonly String[] ListReplace = new String[]
        {
            "Opciono polje kupca:", "Drugo bezgotovinsko placanje:", "Instant placanje:"
        };
        
        public string Replace(string input)
        {
            foreach (string filter in ListReplace)
            {
                input = input.Replace(String.Format("{0} ", filter), filter);
            }
            return input;
        }
    }
}
