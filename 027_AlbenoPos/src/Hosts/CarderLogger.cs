/*
 * Writes the outcome of a refund-on-error cancellation to the host's API protocol log, tagged with
 * the receipt guid and card id. A warning is written if that log insert itself returns an error.
 */
using System;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.StartLife;

namespace Albeno.Pos.Hosts
{
    class CarderLogger
    {
        private readonly Host host;
        private readonly Guid receiptGuid;
        private readonly int cardId;

        internal CarderLogger(Host host, Guid receiptGuid, int cardId)
        {
            this.host = host;
            this.receiptGuid = receiptGuid;
            this.cardId = cardId;
        }

        internal void InsertLog(string request, string response, ApiResponseStatusType statusType)
        {
            // Ok is labelled "Error" and any other status "Exception". RefundOnError passes Ok
            // after a service reply and Error after a thrown exception.
            string statusTypeText = (statusType == ApiResponseStatusType.Ok ? "Error" : "Exception");

            Errors err = host.InsertPosInsertApiProtocolError(null, receiptGuid, request, response, ApiProtocolLogType.CarderRefundOnError,
                cardId.ToString(), statusType);

            if (err != null)
            {
                SCO.OnLogger.OnWarnLog(string.Format("{0} while executing RefundOnError method. InsertPosInsertApiProtocol has returned: {1}", statusTypeText, err.Message));
            }
        }
    }
}
