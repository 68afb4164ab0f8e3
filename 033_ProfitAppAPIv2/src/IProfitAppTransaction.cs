/*
 * Result of a payment, cashback or cancel post: the parsed reply, the outcome status, the error
 * texts and the JSON body that was sent.
 */
namespace ProfitAppAPIv2
{
    public interface IProfitAppTransaction
    {
        ProfitAppTransactionResponse ProfitAppTransactionResponse { get; set; }
        ProfitAppStatusType ProfitAppStatus { get; set; }
        string Error { get; set; }
        string PayLoad { get; set; }
        string ErrorService { get; set; }
    }
}
