/*
 * Wraps a search marker: GetStringIndex finds it culture-sensitively and returns -1 when it is
 * absent, while StartIndex and EndIndex both return the marker length, e.g. 6 for "@IKOF=".
 */
using System;

namespace ESIR_API.Fiscals
{
    class HelperIndexOf
    {
        private string search;

        internal HelperIndexOf(string search)
        {
            this.search = search;
        }

        internal int GetStringIndex(string input)
        {
            return input.IndexOf(search, StringComparison.CurrentCulture);
        }

        internal int StartIndex
        {
            get
            {
                return search.Length;
            }
        }

        internal int EndIndex
        {
            get
            {
                return search.Length;
            }
        }
    }
}
