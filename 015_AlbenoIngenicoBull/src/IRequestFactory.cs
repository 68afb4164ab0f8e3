using ECR_API.Message;
using ECR_API.Message.E2P;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// IRequestFactory is an abstraction for a factory that creates
    /// request message instances.
    /// </summary>
    internal interface IRequestFactory
    {
        /// <summary>
        /// Creates an administrative request message instance.
        /// </summary>
        /// <param name="terminalId"></param>
        /// <param name="sourceId"></param>
        /// <param name="sequenceNumber"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        AdministrativeRequest CreateAdministrativeRequest(ushort terminalId, 
                                                          ushort sourceId, 
                                                          ushort sequenceNumber,
                                                          AdministrativeCommandTypeField commandType);

        /// <summary>
        /// Creates an authorisation request message instance.
        /// </summary>
        /// <param name="terminalId"></param>
        /// <param name="sourceId"></param>
        /// <param name="sequenceNumber"></param>
        /// <param name="transactionType"></param>
        /// <param name="recipientPrintedByTerminal"></param>
        /// <returns></returns>
        AuthorisationRequest CreateAuthorisationRequest(ushort terminalId, 
                                                        ushort sourceId, 
                                                        ushort sequenceNumber,
                                                        TransactionTypeField transactionType, 
                                                        bool recipientPrintedByTerminal);
    }
}
