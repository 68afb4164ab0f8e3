/*
 * Operation codes for terminal requests, with explicit values in gapped groups (1–6, 10–11, 20,
 * 30–33, 96–99); IAuthorisationTypeConverter turns one into the adapter's TransactionType string.
 */
namespace Albeno.HypercomAsseco
{
    public enum AuthorisationType
    {
        Sale = 1,
        Preauthorisation = 2,
        CashAdvance = 3,
        PreauthorisationCompletion = 4,
        Refund = 5,
        OfflineSale = 6,
        VoidTransaction = 10,
        CancelPreviousTransaction = 11,
        SaleWithInstallments = 20,
        Settlement = 30,
        BatchStatus = 31,
        CurrentTotals = 32,
        CurrentIssuerTotals = 33,
        CustomerAuthStart = 96,
        CustomerAuthStop = 97,
        CardRead = 98,
        InputData = 99
    }
}
