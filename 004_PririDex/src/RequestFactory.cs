using Dratetia.ePay.Messages;

namespace PririDex
{
    /// <summary>
    /// Represents the Dratetia request factory.
    /// </summary>
    public class RequestFactory : IRequestFactory
    {

        /// <summary>
        /// .
        /// </summary>
        /// <param name="requestType">.</param>
        /// <param name="terminalName">.</param>
        /// <param name="amount">.</param>
        /// <param name="invoiceNumber">.</param>
        /// <param name="authorizedAmount">.</param>
        /// <param name="actualAmount">.</param>
        /// <param name="terminalLanguage">.</param>
        /// <param name="installments">.</param>
        /// <param name="customEcrPayload">.</param>
        /// <param name="restrictions">.</param>
        /// <param name="gracePeriod">.</param>
        /// <returns>.</returns>
        public AuthorizationRequest CreateAuthorizationRequest(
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
            string gracePeriod)
        {
            // Each request type is built with only the fields that its terminal operation reads.
            // Any type not listed here is built as a sale.
            if (
                requestType == AuthorizationRequestType.PerformVoid
                )
            {
                // Request for the void operation.
                return new AuthorizationRequest(requestType, terminalName, invoiceNumber, authorizedAmount, actualAmount, terminalLanguage, customEcrPayload);
            }

            if (
                requestType == AuthorizationRequestType.ConfirmTransaction ||
                requestType == AuthorizationRequestType.RejectTransaction ||
                requestType == AuthorizationRequestType.ReprintSlip
                )
            {
                // Request for an operation on a given invoice.
                return new AuthorizationRequest(requestType, terminalName, invoiceNumber);
            }

            if (
                requestType == AuthorizationRequestType.PerformDailyClosing ||
                requestType == AuthorizationRequestType.ReprintLastSlip
                )
            {
                // Request for the daily closing or last slip reprint operation.
                return new AuthorizationRequest(requestType, terminalName);
            }

            // Request for the sale operation.
            return new AuthorizationRequest(requestType, terminalName, amount, terminalLanguage, installments, customEcrPayload, restrictions, gracePeriod);
        }
    }
}
