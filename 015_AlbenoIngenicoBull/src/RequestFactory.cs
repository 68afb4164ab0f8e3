/*
 * Builds ECR_API request messages from a terminal ID, a source ID and a sequence number, logging
 * the arguments at debug level before constructing each one. LoginCommand uses the administrative
 * variant with the Login command type, and the authorisation variant also fixes the printer flag.
 */
using ECR_API.Message;
using ECR_API.Message.E2P;

namespace Albeno.IngenicoBull
{
    internal class RequestFactory : IRequestFactory
    {
        #region IRequestFactory Members
        /// <summary>
        /// Passes the values straight to the message constructor and does no range checking of its
        /// own.
        /// </summary>
        public AdministrativeRequest CreateAdministrativeRequest(ushort terminalId, ushort sourceId, ushort sequenceNumber,
                                                                 AdministrativeCommandTypeField commandType)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Creating new AdministrativeRequest instance for terminalId = {0}, sourceId = {1} sequenceNumber = {2}, commandType = {3}", terminalId, sourceId, sequenceNumber, commandType);
            }

            return new AdministrativeRequest(terminalId, sourceId, sequenceNumber, commandType);
        }

        public AuthorisationRequest CreateAuthorisationRequest(ushort terminalId, ushort sourceId,
                                                               ushort sequenceNumber,
                                                               TransactionTypeField transactionType, bool recipientPrintedByTerminal)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Creating new AuthorisationRequest instance for terminalId = {0}, sourceId = {1} sequenceNumber = {2}, transactionType = {3}", terminalId, sourceId, sequenceNumber, transactionType);
            }

            // Maps the flag to the printer field: true becomes Required and false becomes No. The
            // flag is not written to the debug log.
            return new AuthorisationRequest(terminalId, sourceId, sequenceNumber, transactionType,
                                            recipientPrintedByTerminal ? PrinterFlagField.Required : PrinterFlagField.No);
        }

        #endregion

    }
}
