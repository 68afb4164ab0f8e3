/*
 * Builds one AuthorizationRequest from a request type and optional fields; the nullable and string
 * parameters cover values that TerminalManager supplies for only some request types.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    public interface IRequestFactory
    {
        AuthorizationRequest CreateAuthorizationRequest(
            AuthorizationRequestType requestType,
            string terminalName,
            int? amount,
            int? invoiceNumber,
            int? authorizedAmount,
            int? actualAmount,
            string terminalLanguage,
            string installments,
            string customEcrPayload,
            string restrictions,
            string gracePeriod);
    }
}
