namespace Albeno.Pos
{
    /// <summary>
    /// Values of an item's DiscountBlockType: 0 leaves the item open to discounts (the database's
    /// TipBlokadePopusta 0), BlockOFF keeps discounts off it.
    /// </summary>
    internal static class DiscountBlockType
    {
        public const int None = 0;
        public const int EnableOFF = 0;
        public const int BlockOFF = 1;
    }
}
