namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Card payment kinds; GiftCardTorlevikS, at 0, is the only member.
    /// </summary>
    internal enum CardPayType
    { 
        GiftCardTorlevikS = 0
    }
}
