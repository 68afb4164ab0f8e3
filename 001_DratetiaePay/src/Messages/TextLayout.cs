/*
 * Layout flags packed by field: horizontal 0x3, vertical 0x30, newline 0x300, section 0x3000; each
 * centre combines both sides.
 */
using System;

namespace Dratetia.ePay.Messages
{
    [Flags]
    public enum TextLayout
    {
        Left = 1,
        Right = 2,
        HorizontalCenter = 3,
        Top = 0x10,
        Bottom = 0x20,
        VerticalCenter = 0x30,
        NewlineBefore = 0x100,
        NewlineAfter = 0x200,
        Header = 0x1000,
        Footer = 0x2000,
        Body = 0x3000    
    }
}
