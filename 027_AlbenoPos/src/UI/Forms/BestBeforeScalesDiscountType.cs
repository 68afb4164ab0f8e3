namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Best-before scales discount bases: none, the regular price, or the regular discount price.
    /// </summary>
    internal enum BestBeforeScalesDiscountType
    { 
        None = 0,
        OnRegularPrice = 1,
        OnRegularDiscountPrice = 2
    }
}
