/*
 * Implements the POS terminal interfaces over an ITerminalManager. It forwards connect, confirm,
 * state check, authorisation, void and copy-last calls and converts their replies with
 * DratetiaAuthorizationResponseConverter. Manager exceptions are mapped onto POS exception types:
 * ErrorResponseException and AuthorizationFailureException become
 * PosTerminalTransactionRejectedException, and other DratetiaException types become
 * PosTerminalException. Confirm and CheckState return error results instead of throwing. Settings
 * are read from IPosTerminalConfiguration on each property access rather than copied.
 */
using System;

using PririDex;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Adapter from the Dratetia terminal manager to the POS terminal interfaces. Login, totals,
    /// activation and cash-back do nothing or return null.
    /// </summary>
    internal class DratetiaEcrApiPosTerminal : IPosTerminal, IPosTerminalTransaction
    {
        #region Private Members


        private readonly IPosTerminalConfiguration configuration;
        private readonly ITerminalManager manager;

        private string cashierId;


        #endregion

        #region Constructor


        public DratetiaEcrApiPosTerminal(IPosTerminalConfiguration configuration, ITerminalManager manager)
        {
            this.configuration = configuration;
            this.manager = manager;
        }


        #endregion

        #region IPosTerminal Members


        /// <summary>
        /// Any exception from the manager is logged with the detailed message pointing at
        /// DratetiaConfig.xml. The caller gets a PosTerminalEcrClientException carrying only the
        /// short message, without the original as inner exception.
        /// </summary>
        public void Connect()
        {
            try
            {
                manager.Connect();
            }
            catch (Exception exception)
            {
                EpLogger.Log.Error("Neuspelo povezivanje sa pos terminalom. Proveriti konfiguracioni fajl /DratetiaConfig.xml/, restartujte terminal.", exception);
                throw new PosTerminalEcrClientException("Neuspelo povezivanje sa pos terminalom.");
            }
        }


        /// <summary>
        /// Disconnect failures are logged and not rethrown, so callers see no exception from this
        /// method.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                manager.Disconnect();
            }
            catch (Exception exception)
            {
                EpLogger.Log.Error("DratetiaEcrApiPosTerminal disconnect method has thrown an exception -->", exception);
            }
        }


        public bool InstallmentsCapability
        {
            get
            {
                return configuration.InstallmentsCapability;
            }
        }

        public int TransactionTimeout
        {
            get
            {
                return configuration.TransactionTimeout;
            }
        }

        public string PrinterFlag
        {
            get
            {
                return configuration.PrintToPrinter;
            }
        }

        public int LoginRepeat
        {
            set
            {
            }
        }


        public void Login(string cashierId, string password)
        {
        }


        public void Logout()
        {
        }


        public AuthorizationReponse CurrentIssuerTotals()
        {
            return null;
        }


        /// <summary>
        /// Never throws DratetiaException. It is mapped to ConfirmStatus.Error with the message, and
        /// InvoiceNo is always echoed.
        /// </summary>
        public PosTerminalTransactionResult Confirm(PosTerminalTransactionParameters confirmParameters)
        {
            PosTerminalTransactionResult result = new PosTerminalTransactionResult();
            result.InvoiceNo = confirmParameters.InvoiceNo;

            // Only DratetiaException and its subclasses are turned into an error result; other
            // exception types propagate to the caller.
            try
            {
                IAuthorisationResponse response = manager.ConfirmTransaction(confirmParameters.InvoiceNo);
                // CommandResponseStatusType.Success maps to ConfirmStatus.Success, and any other
                // status maps to Decline.
                result.Status = response.ResponseStatusType == CommandResponseStatusType.Success ? ConfirmStatus.Success : ConfirmStatus.Decline;

                Albeno.Pos.SCO.OnLogger.OnInfoLog(string.Format("ConfirmTransaction command for [InvoiceNo = {0}] has returned [status = {1}]", confirmParameters.InvoiceNo, response.ResponseStatusType));
                return result;
            }
            catch (DratetiaException exception)
            {
                Albeno.Pos.SCO.OnLogger.OnErrorLog("ConfirmTransaction command has thrown an exception.", exception);

                result.Error = exception.Message;
                result.Status = ConfirmStatus.Error;

                return result;
            }
        }


        public PosTerminalCheckStateResponse CheckState()
        {
            try
            {
                // The terminal's four state fields are copied one to one and then logged.
                ICheckStateResponse response = manager.CheckState();
                PosTerminalCheckStateResponse result = new PosTerminalCheckStateResponse();
                result.HasErrorOccured = response.HasErrorOccured;
                result.ErrorCode = response.ErrorCode;
                result.ErrorMessage = response.ErrorMessage;
                result.Tag = response.Tag;

                Albeno.Pos.SCO.OnLogger.OnInfoLog(string.Format("CheckState command response parameters. HasErrorOccured = {0}, ErrorCode = {1}, ErrorMessage = {2}, Tag = {3}", result.HasErrorOccured, result.ErrorCode, result.ErrorMessage, result.Tag));
                return result;
            }
            catch (DratetiaException exception)
            {
                Albeno.Pos.SCO.OnLogger.OnErrorLog("CheckState command has thrown an exception.", exception);

                // On a DratetiaException a failed state is built instead of thrown:
                // HasErrorOccured true, ErrorCode 9990, Tag 0, and the exception message.
                PosTerminalCheckStateResponse result = new PosTerminalCheckStateResponse();
                result.HasErrorOccured = true;
                result.ErrorCode = 9990;
                result.ErrorMessage = exception.Message;
                result.Tag = 0;

                return result;
            }
        }


        public AuthorizationReponse CurrentTotals()
        {
            return null;
        }


        /// <summary>
        /// Returns null after logging, without calling the manager, so callers must handle a null
        /// day-close result.
        /// </summary>
        public AuthorizationReponse CloseDay()
        {
            try
            {
                Albeno.Pos.SCO.OnLogger.OnInfoLog("CloseDay not inplemented.");
                return null;
            }
            catch (DratetiaException exception)
            {
                throw new PosTerminalException("Close day has failed.", exception);
            }
        }


        /// <summary>
        /// ErrorResponseException must be caught before DratetiaException. Order matters if they
        /// derive from it, since the general handler would hide the specific ones.
        /// </summary>
        public AuthorizationReponse Authorize(decimal amount)
        {
            // manager.Authorise runs inside the try, so its exceptions are mapped here, while the
            // converter catches its own failures and returns an empty response.
            // ErrorResponseException is rethrown as a rejection with the communication-lost
            // message, AuthorizationFailureException as a plain rejection, and any other
            // DratetiaException as PosTerminalException.
            try
            {
                AuthorizationReponse result = DratetiaAuthorizationResponseConverter.Convert(manager.Authorise(amount));
                return result;
            }
            catch (ErrorResponseException exception)
            {
                throw new PosTerminalTransactionRejectedException("Komunikacija sa pos terminalom prekinuta.", exception);
            }
            catch (AuthorizationFailureException exception)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected.", exception);
            }
            catch (DratetiaException exception)
            {
                throw new PosTerminalException("Problem with the pos terminal.", exception);
            }
        }


        /// <summary>
        /// The instalment count is not passed on. Instalments reach the result only through the
        /// response's InstalmentCount, read by the converter.
        /// </summary>
        public AuthorizationReponse Authorize(decimal amount, int installments)
        {
            return Authorize(amount);
        }

        
        /// <summary>
        /// Voids by the invoice number and authorised amount from the parameters, using the same
        /// exception mapping as Authorize.
        /// </summary>
        public AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters)
        {
            try
            {
                AuthorizationReponse result = DratetiaAuthorizationResponseConverter.Convert(manager.Void(voidLastParameters.InvoiceNo, voidLastParameters.AuthorizedAmount));
                return result;
            }
            catch (ErrorResponseException exception)
            {
                throw new PosTerminalTransactionRejectedException("Komunikacija sa pos terminalom prekinuta.", exception);
            }
            catch (AuthorizationFailureException exception)
            {
                throw new PosTerminalTransactionRejectedException("Transaction rejected.", exception);
            }
            catch (DratetiaException exception)
            {
                throw new PosTerminalException("Generic Dratetia problem.", exception);
            }
        }


        public AuthorizationReponse Activate(string pan, string expiry, decimal amount)
        {
            return null;
        }


        public AuthorizationReponse CashBack(decimal amount, decimal amount2)
        {
            return null;
        }


        /// <summary>
        /// sequenceNumber is not used because CopyLast takes no argument. The copy is converted the
        /// same way as an authorisation.
        /// </summary>
        public AuthorizationReponse LastTransactionData(ushort sequenceNumber)
        {
            try
            {
                return DratetiaAuthorizationResponseConverter.Convert(manager.CopyLast());
            }
            catch (ErrorResponseException exception)
            {
                throw new PosTerminalTransactionRejectedException("Komunikacija sa pos terminalom prekinuta.", exception);
            }
            catch (AuthorizationFailureException exception)
            {
                throw new PosTerminalTransactionRejectedException("Last transaction copy data not allowed", exception);
            }
            catch (DratetiaException exception)
            {
                throw new PosTerminalException("Generic Dratetia problem. (OnLastTransactionData)", exception);
            }
        }


        public event OnDisplayMessageHandler OnDisplayMessage;


        /// <summary>
        /// No start-processing message is supplied; an empty string is returned.
        /// </summary>
        public string DisplayMessageStartProcessing()
        {
            return string.Empty;
        }


        #endregion
    }
}
