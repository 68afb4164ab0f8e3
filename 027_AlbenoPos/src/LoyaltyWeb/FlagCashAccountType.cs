namespace Albeno.Pos.LoyaltyWeb
{
    /// <summary>
    /// Receipt type used by the cash account print service.
    /// </summary>
    enum FlagCashAccountType    // Priznanica iz CashAccountPrint service
    {
        None = 0,
        PrintToPrinter = 1,
        OnLineFiscalization = 2,
        
    }
}
