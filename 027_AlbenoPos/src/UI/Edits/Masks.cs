/*
 * Each flag is a distinct power of two, so flags combine with OR and are tested with AND; No is
 * zero, meaning no flag is set.
 */
namespace Albeno.Pos.UI.Edits
{
    using System;

    internal class Masks
    {
        public const long Decimal = 1L;
        public const long Delete = 2L;
        public const long Digit = 4L;
        public const long Enter = 8L;
        public const long Letter = 0x10L;
        public const long Multiply = 0x20L;
        public const long No = 0L;
        public const long Packet = 0x40L;
        public const long Space = 0x80L;
    }
}
