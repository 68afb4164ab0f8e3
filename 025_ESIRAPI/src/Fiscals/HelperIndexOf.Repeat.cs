/*
 * Culture-sensitive substring search; StartIndex and EndIndex both give the search length, the
 * offset from a match's start to the text right after it.
 */
using System;

namespace ESIR_API.Fiscals
{
    internal class HelperIndexOf
    {
        string search;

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
            get { return search.Length; }
        }

        internal int EndIndex
        {
            get { return search.Length; }
        }
    }
}
