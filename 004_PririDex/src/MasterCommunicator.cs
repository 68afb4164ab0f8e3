/*
 * Carries out one terminal operation for an AuthorizationRequest on the ePayInterface that it
 * shares with Communicator, and wraps the reply in a response manager. The constructor reads the
 * default terminal language from configuration. Send first fills in a missing terminal name and
 * language on the request, then chooses a branch by AuthorizationRequestType. A successful sale or
 * void is confirmed automatically, while each of the other branches makes one call. The branches
 * return different IResponseManager types, and a type that has no branch gives null.
 */
using System;
using Dratetia.ePay;
using Dratetia.ePay.Messages;

namespace PririDex
{
    public class MasterCommunicator : IMasterCommunicator
    {
        /// <summary>
        /// This is the same instance that Communicator sets up and connects; this class only issues
        /// operations on it.
        /// </summary>
        private readonly ePayInterface ePayInterface;

        private string terminalLanguage;

        public MasterCommunicator(ePayInterface ePayInterface, DratetiaConfiguration dratetiaConfig)
        {
            this.ePayInterface = ePayInterface;

            this.InitTerminalLanguage(dratetiaConfig);

            EpLogger.Log.Debug("MasterCommunicator constructor on init finished.");
        }

        /// <summary>
        /// An exception while reading InputV2.Language, such as one caused by a null InputV2, falls
        /// back to EN. A Language that is simply null or empty does not, and Send then leaves
        /// request.terminalLanguage empty as well.
        /// </summary>
        private void InitTerminalLanguage(DratetiaConfiguration dratetiaConfig)
        {
            try
            {
                terminalLanguage = dratetiaConfig.InputV2.Language;
            }
            catch (Exception ex)
            {
                //Set it to English version.
                EpLogger.Log.Debug("MasterCommunicator constructor on terminalLanguage Exception. Setting terminalLanguage as EN.", ex);
                terminalLanguage = "EN";
            }
        }

        /// <summary>
        /// Changes the request it is given: an empty terminalName or terminalLanguage is replaced
        /// by the given name or by the configured language, and values already set are kept. With
        /// Communicator, terminalName is the device name cached after the first device-info query.
        /// </summary>
        public IResponseManager Send(AuthorizationRequest request, string terminalName)
        {
            if (string.IsNullOrEmpty(request.terminalName) == true)
            {
                request.terminalName = terminalName;
            }

            if (string.IsNullOrEmpty(request.terminalLanguage) == true)
            {
                request.terminalLanguage = this.terminalLanguage;
            }

            EpLogger.Log.Debug(string.Format("MasterCommunicator calling Send method. RequestType: {0}", request.AuthorizationRequestType));

            // Perform the sale.
            if (request.AuthorizationRequestType == AuthorizationRequestType.PerformSale)
            {
                EpLogger.Log.Debug(string.Format(
                    "MasterCommunicator AuthorizationRequest request parameters. terminalName: {0}, amount: {1}, terminalLanguage: {2}, installments: {3}",
                    request.terminalName,
                    (request.amount.HasValue == true) ? request.amount.Value : 0,
                    (string.IsNullOrEmpty(request.terminalLanguage) == true) ? string.Empty : request.terminalLanguage,
                    (string.IsNullOrEmpty(request.installments) == true) ? string.Empty : request.installments
                    ));
                // A missing amount is sent as 0.
                ePayTransactionResponse rsp = ePayInterface.PerformSale(
                    request.terminalName,
                    (request.amount.HasValue == true) ? request.amount.Value : 0,
                    request.terminalLanguage,
                    request.installments,
                    request.customEcrPayload,
                    request.restrictions,
                    request.gracePeriod);

                // A successful sale or void is confirmed at once with the invoice number from its
                // details. The confirmation's own response is not kept, and the returned manager
                // wraps only the sale or void response.
                if (rsp.HasErrorOccured == false)
                {
                    ePayInterface.ConfirmTransaction(request.terminalName, rsp.TransactionDetails.InvoiceNumber);
                }

                return new ResponseManagerBaseEx(rsp);
            }

            // Perform the void.
            if (request.AuthorizationRequestType == AuthorizationRequestType.PerformVoid)
            {
                EpLogger.Log.Debug(string.Format(
                    "MasterCommunicator AuthorizationRequest request parameters. terminalName: {0}, invoiceNumber: {1}, authorizedAmount: {2}, actualAmount: {3}, terminalLanguage: {4}",
                    request.terminalName,
                    (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0,
                    (request.authorizedAmount.HasValue == true) ? request.authorizedAmount.Value : 0,
                    (request.actualAmount.HasValue == true) ? request.actualAmount.Value : 0,
                    request.terminalLanguage
                    ));
                // A missing invoice number or amount is sent as 0, and a void takes no
                // installments, restrictions or grace period.
                ePayTransactionResponse rsp = ePayInterface.PerformVoid(
                    request.terminalName,
                    (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0,
                    (request.authorizedAmount.HasValue == true) ? request.authorizedAmount.Value : 0,
                    (request.actualAmount.HasValue == true) ? request.actualAmount.Value : 0,
                    request.terminalLanguage, request.customEcrPayload);

                if (rsp.HasErrorOccured == false)
                {
                    ePayInterface.ConfirmTransaction(request.terminalName, rsp.TransactionDetails.InvoiceNumber);
                }

                return new ResponseManagerBaseEx(rsp);
            }

            // Perform Daily Closing.
            if (request.AuthorizationRequestType == AuthorizationRequestType.PerformDailyClosing)
            {
                EpLogger.Log.Debug(string.Format("MasterCommunicator Performing DailyClosing. terminalName: {0}", request.terminalName));
                // Daily closing is not followed by a confirmation.
                ePayDailyClosingResponse rsp = ePayInterface.PerformDailyClosing(request.terminalName);

                return new ResponseManagerDailyClosing(rsp);
            }

            // Confirm transaction.
            if (request.AuthorizationRequestType == AuthorizationRequestType.ConfirmTransaction)
            {
                EpLogger.Log.Debug(string.Format(
                    "MasterCommunicator AuthorizationRequest request parameters. terminalName: {0}, invoiceNumber: {1}",
                    request.terminalName,
                    (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0
                    ));
                // A manual confirm or reject takes the invoice number from the request, or 0 when
                // it is missing.
                ePayTransactionConfirmResponse rsp = ePayInterface.ConfirmTransaction(request.terminalName, (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0);

                return new ResponseManagerTransactionConfirm(rsp);
            }

            // Reject transaction.
            if (request.AuthorizationRequestType == AuthorizationRequestType.RejectTransaction)
            {
                EpLogger.Log.Debug(string.Format(
                    "MasterCommunicator AuthorizationRequest request parameters. terminalName: {0}, invoiceNumber: {1}",
                    request.terminalName,
                    (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0
                    ));
                ePayTransactionRejectResponse rsp = ePayInterface.RejectTransaction(request.terminalName, (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0);

                return new ResponseManagerTransactionReject(rsp);
            }

            // Copy last.
            if (request.AuthorizationRequestType == AuthorizationRequestType.ReprintSlip)
            {
                EpLogger.Log.Debug(string.Format(
                    "MasterCommunicator AuthorizationRequest request parameters. terminalName: {0}, invoiceNumber: {1}",
                    request.terminalName,
                    (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0
                    ));
                // ReprintSlip reads the details of one invoice, while ReprintLastSlip reads the
                // last transaction; both are wrapped in ResponseManagerCopyLast.
                ePayGetTransactionDetailsResponse rsp = ePayInterface.GetTransactionDetails(request.terminalName, (request.invoiceNumber.HasValue == true) ? request.invoiceNumber.Value : 0);

                return new ResponseManagerCopyLast(rsp);
            }

            // Copy last last :)
            if (request.AuthorizationRequestType == AuthorizationRequestType.ReprintLastSlip)
            {
                EpLogger.Log.Debug(string.Format(
                    "MasterCommunicator AuthorizationRequest request parameters. terminalName: {0}",
                    request.terminalName));
                ePayGetTransactionDetailsResponse rsp = ePayInterface.GetLastTransactionDetails(request.terminalName);

                return new ResponseManagerCopyLast(rsp);
            }

            // Reached only when the type matches none of the seven branches above. Communicator
            // still raises MessageReceived with this null, and an active ConfirmationCommand then
            // fails with a NullResponseException.
            EpLogger.Log.Debug("MasterCommunicator Send method returned NULL IResponseManager (?!)");
            return null;
        }
    }
}
