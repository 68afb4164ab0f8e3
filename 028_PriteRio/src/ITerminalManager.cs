/*
 * Public terminal contract: apart from Connect and Disconnect, every operation (sale, installment
 * sale, void or day close) returns an IAuthorizationResponse.
 */
namespace PriteRio
{
    public interface ITerminalManager
    {
        void Connect();
        void Disconnect();
        IAuthorizationResponse CloseDay();
        IAuthorizationResponse Authorize(decimal amount);
        IAuthorizationResponse Authorize(decimal amount, int installments, decimal installmentAmount);
        IAuthorizationResponse VoidLast(string authorizationCode, string transactionNumber);
    }
}
