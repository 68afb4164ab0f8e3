namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// HUB3 payment kinds: Cash is 0 and Card is 1.
    /// </summary>
    internal enum HUB3PaymentType
    { 
        Cash = 0,
        Card = 1
    }
}
