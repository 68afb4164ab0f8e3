namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Public entry point for terminal operations: sales with or without installments, cash back,
    /// voids, day closing and totals queries. Every call takes a printer flag and returns the
    /// terminal's response.
    /// </summary>
    public interface ITerminalManager
    {
        IAuthorisationResponse Authorise(decimal amount, string printerFlag);

        IAuthorisationResponse Authorise(decimal amount, int installments, string printerFlag);

        IAuthorisationResponse CashBack(decimal amount, string printerFlag, decimal amount2);

        IAuthorisationResponse Void(string transactionNumber, string printerFlag);

        IAuthorisationResponse CloseDay(string printerFlag);

        IAuthorisationResponse CurrentIssuerTotals(string printerFlag, bool getHostBatchNumbers);
    }
}
