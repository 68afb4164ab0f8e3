namespace Albeno.Pos.UtilityBillPayment
{
    /// <summary>
    /// How the exchange with the utility bill payment server ended.
    /// </summary>
    internal enum ErrorType
    {
        NoError,
        Timeout,
        Error
    }
}
