namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Checks a transaction flag; TransactionFlagValidator throws for values it does not accept.
    /// </summary>
    internal interface ITransactionFlagValidator
    {
        void Validate(TransactionFlagType transactionFlag);
    }
}
