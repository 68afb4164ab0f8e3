/*
 * Centres text within a width by padding it with spaces, and puts the odd extra space on the
 * right: length 3 in width 10 gets 3 spaces left and 4 right.
 */
using System;

namespace Albeno.Pos.LoyaltyWeb
{
    class FormatStringPad : IFormatStringPad
    {
        public String CenterString(String s, Int32 width)
        {
            // Text at or beyond the width is returned unchanged and is never truncated.
            if (s.Length >= width)
            {
                return s;
            }
            Int32 leftPadLength = (width - s.Length) / 2;
            Int32 rightPadLength = width - s.Length - leftPadLength;
            return new String(' ', leftPadLength) + s + new String(' ', rightPadLength);
        }
    }
}
