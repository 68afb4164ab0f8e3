namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Origin codes of a line's discount (DraftItem.OriginOff) that the bill discount reads and sets:
    /// 1 is a discount given by hand (UI.Controls.Receipts), 4 the loyalty card's (InternalCardDiscountManager).
    /// </summary>
    public enum OriginOffType
    {
        ManualBillDiscount = 1,
        LoyaltyCardSenior = 4
    }
}
