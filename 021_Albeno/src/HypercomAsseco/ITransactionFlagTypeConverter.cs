namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Parses the adapter's TransactionFlag string into a TransactionFlagType.
    /// </summary>
    internal interface ITransactionFlagTypeConverter
    {
        TransactionFlagType Convert(string status);
    }
}
