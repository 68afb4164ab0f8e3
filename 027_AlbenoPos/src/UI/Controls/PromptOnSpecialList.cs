/*
 * Holds a fixed set of special characters split from a string; the parameterless constructor gives
 * an empty array.
 */
using System;

namespace Albeno.Pos.UI.Controls
{
    class PromptOnSpecialList : IPromptOnSpecialList
    {
        readonly char[] specials;

        internal PromptOnSpecialList(string buffer)
        {
            specials = buffer.ToCharArray();
        }

        internal PromptOnSpecialList()
            : this(String.Empty)
        {
        }

        public char[] Specials
        {
            get { return specials; }
        }
    }
}
