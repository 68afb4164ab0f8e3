namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Origin codes that UI.Controls.Receipts gives a line's item discount: 1 by amount, 2 by count,
    /// 3 by batch (distribution).
    /// </summary>
    public enum DiscountOriginOffIndicator
    {
        PopustIznosArtikla = 1,
        BrojPopustaMax = 2,
        Distribuicija = 3
    }
}
