namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Error kinds on totals: Null is 0, then Other and ScoBenefitPayment.
    /// </summary>
    internal enum OnTotalsNcrScoError
    {
        Null = 0, 
        Other = 1,
        ScoBenefitPayment = 2
    }
}
