namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// EFT transaction codes with explicit values that are not in declaration order; for example,
    /// PurchaseWithCashBack is 4 but follows SalesInstallments at 20.
    /// </summary>
    internal enum EftTransactionType
    { 
        Sale = 1, 
        SalesInstallments = 20,
        PurchaseWithCashBack = 4,
        VoidLast = 10,
        Replenishment = 52,
        Gift = 502,
        InstantPayment = 650,
        ProfitAppCashBack = 651
    }
}
