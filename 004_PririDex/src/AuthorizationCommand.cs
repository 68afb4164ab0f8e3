/*
 * Runs one payment authorization against the terminal as a blocking call. Execute turns the stored
 * parameters into an AuthorizationRequest through the request factory, sends it through the
 * communicator, and waits on a SynchronizationManager. The communicator's MessageReceived handler
 * runs on another thread and either stores the reply and releases the wait or hands the manager an
 * exception. Initialize must run before Execute; otherwise no handler is subscribed, no reply can
 * be recorded, and ResponseStatus stays Timeout. The active flag and the responseValue and
 * responseStatus fields are shared between the two threads.
 */
using System;
using System.Collections;
using Albeno.Commons.Threading;

namespace PririDex
{
    public class AuthorizationCommand : ICommand
    {
        #region Private Variables

        private readonly IRequestFactory requestFactory;
        private readonly SynchronizationManager synchronizationManager;

        private readonly IDictionary parameters;
        private readonly ICommunicator communicator;

        /// <summary>
        /// Written by Execute and read by the receiving thread. A reply that arrives while this is
        /// false, before or after an Execute, is dropped.
        /// </summary>
        private bool active;

        /// <summary>
        /// Null until a reply is accepted. Execute resets it to null at the start of every run, so
        /// after a timeout or an error it stays null.
        /// </summary>
        private object responseValue;

        /// <summary>
        /// Given in seconds. Execute multiplies it by 1000, so a value of 30 waits 30000
        /// milliseconds.
        /// </summary>
        private readonly int timeout;
        /// <summary>
        /// Rejected before the first Execute; each Execute overwrites it.
        /// </summary>
        private CommandResponseStatusType responseStatus = CommandResponseStatusType.Rejected;

        #endregion

        public AuthorizationCommand(IRequestFactory requestFactory, ICommunicator communicator, int timeout)
        {
            parameters = new Hashtable();
            synchronizationManager = new SynchronizationManager(false);
            this.requestFactory = requestFactory;
            this.communicator = communicator;
            this.timeout = timeout;
        }

        public void Initialize()
        {
            EpLogger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            // Each call adds another subscription, so calling Initialize twice runs the handler
            // twice for each message.
            communicator.MessageReceived += communicator_MessageReceived;
        }


        /// <summary>
        /// A repeated name replaces the earlier value, and values persist across Execute calls
        /// because the table is never cleared. A null name makes the Hashtable throw, and that
        /// error is only logged here.
        /// </summary>
        public void AddParameter(string name, object value)
        {
            try
            {
                EpLogger.Log.Debug("Setting parameter: " + name + " to value:" + value);
                parameters[name] = value;
            }
            catch (Exception ex)
            {
                EpLogger.Log.Debug("Setting parameter error exception", ex);
            }
        }

        private void communicator_MessageReceived(object sender, IResponseManager message)
        {
            EpLogger.Log.Debug("Message has been received by AuthorizationCommand.");
            EpLogger.Log.Debug("Checking if the command is activated.");
            if (!active)
            {
                EpLogger.Log.Debug("AuthorizationCommand is not active. Aborting message handling.");
                return;
            }

            // A null reply sets Rejected and hands a NullResponseException to the synchronization
            // manager instead of throwing on this receiving thread. Execute catches
            // SynchronizationManagerException and rethrows its inner exception.
            if (message == null)
            {
                responseStatus = CommandResponseStatusType.Rejected;
                EpLogger.Log.Debug("Null message has been received. Throwing an exception with the synchronization manager.");
                synchronizationManager.Throw(new NullResponseException("Null message has been received. Throwing an exception with the synchronization manager."));
                return;
            }

            AuthorisationResult authorisationResult = message.Result();

            // A non-empty error text in the result also rejects the reply, with that text carried
            // in an ErrorResponseException.
            if (!string.IsNullOrEmpty(authorisationResult.ResponseError))
            {
                responseStatus = CommandResponseStatusType.Rejected;

                EpLogger.Log.Debug(authorisationResult.ResponseError);
                synchronizationManager.Throw(new ErrorResponseException(authorisationResult.ResponseError));
                return;
            }

            IAuthorisationResponse authorisationResponse = authorisationResult.Response;

            //reading the ResponseStatus method of the IAuthorisationResponse interface into the commands ResponseStatus
            responseStatus = authorisationResponse.ResponseStatusType;
            // Both branches only log. The reply is stored and the wait is released whether the
            // status is Success or Rejected.
            if (responseStatus != CommandResponseStatusType.Success)
            {
                EpLogger.Log.WarnFormat("AuthorisationResponse. Setting responseStatus to Rejected. TransactionDetails value was {0}", authorisationResponse.ResponseStatusType);
            }
            else
            {
                EpLogger.Log.Debug("Setting ResponseStatus to Success.");
                EpLogger.Log.Debug("Reading response into AuthorizationResponse object.");
            }
            responseValue = authorisationResponse;
            EpLogger.Log.Debug("Receiving thread notifies the synchroinzation manager the operation is complete.");
            // Set must come after responseValue and responseStatus are written, because it
            // releases Execute, which then returns and lets callers read them.
            synchronizationManager.Set();
        }

        public void Execute()
        {
            EpLogger.Log.Debug("Executing AuthorizationCommand command.");

            try
            {
                EpLogger.Log.Debug("Activating command.");
                active = true;

                EpLogger.Log.Debug("Creating request.");
                AuthorizationRequest request = null;
                // Clearing the results first means a stale reply from an earlier run cannot be
                // read back. Timeout remains the status if no handler reports in time.
                responseValue = null;
                responseStatus = CommandResponseStatusType.Timeout;

                int? amount = null;
                int? invoiceNumber = null;
                int? authorizedAmount = null;
                int? actualAmount = null;

                string terminalLanguage = null;
                string installments = null;
                string customEcrPayload = null;
                string restrictions = null;
                string gracePeriod = null;
                AuthorizationRequestType authorizationType = AuthorizationRequestType.PerformSale;
                string  terminalName = String.Empty;

                // A missing key makes the Hashtable return null, so absent parameters keep the
                // defaults above. Numeric values must be stored as boxed int; any other type fails
                // the unboxing cast with InvalidCastException.
                if (parameters[AuthorizationRequestParameters.ParameterAmount] != null)
                    amount = (int?) parameters[AuthorizationRequestParameters.ParameterAmount];

                if (parameters[AuthorizationRequestParameters.ParameterInvoiceNumber] != null)
                    invoiceNumber = (int?) parameters[AuthorizationRequestParameters.ParameterInvoiceNumber];

                if (parameters[AuthorizationRequestParameters.ParameterAuthorizedAmount] != null)
                    authorizedAmount = (int?) parameters[AuthorizationRequestParameters.ParameterAuthorizedAmount];

                if (parameters[AuthorizationRequestParameters.ParameterActualAmount] != null)
                    actualAmount = (int?) parameters[AuthorizationRequestParameters.ParameterActualAmount];

                // String parameters accept any object and use its ToString text.
                if (parameters[AuthorizationRequestParameters.ParameterTerminalLanguage] != null)
                    terminalLanguage = parameters[AuthorizationRequestParameters.ParameterTerminalLanguage].ToString();

                if (parameters[AuthorizationRequestParameters.ParameterInstallments] != null)
                    installments = parameters[AuthorizationRequestParameters.ParameterInstallments].ToString();

                if (parameters[AuthorizationRequestParameters.ParameterCustomEcrPayload] != null)
                    customEcrPayload = parameters[AuthorizationRequestParameters.ParameterCustomEcrPayload].ToString();

                if (parameters[AuthorizationRequestParameters.ParameterRestrictions] != null)
                    restrictions = parameters[AuthorizationRequestParameters.ParameterRestrictions].ToString();

                if (parameters[AuthorizationRequestParameters.ParameterGracePeriod] != null)
                    gracePeriod = parameters[AuthorizationRequestParameters.ParameterGracePeriod].ToString();

                // Defaults to PerformSale. A stored value must be a boxed AuthorizationRequestType
                // or its underlying integer for the unboxing cast to succeed.
                if (parameters[AuthorizationRequestParameters.ParameterAuthorizationType] != null)
                    authorizationType = (AuthorizationRequestType)parameters[AuthorizationRequestParameters.ParameterAuthorizationType];

                if (parameters[AuthorizationRequestParameters.ParameterTerminalName] != null)
                    terminalName = parameters[AuthorizationRequestParameters.ParameterTerminalName].ToString();

                
                // Passes every value to the factory in the eleven-argument order, with nulls for
                // the ones not supplied.
                request = requestFactory.CreateAuthorizationRequest(authorizationType, terminalName, amount, invoiceNumber, authorizedAmount, actualAmount, terminalLanguage, installments, customEcrPayload, restrictions, gracePeriod);

                EpLogger.Log.Debug("Sending request.");
                communicator.Send(request);

                EpLogger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                synchronizationManager.Wait(timeout*1000);

                EpLogger.Log.Debug("Deactivating command.");
                active = false;
            }
            catch (SynchronizationManagerTimeoutException amte)
            {
                EpLogger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", amte);
                EpLogger.Log.Debug("Deactivating command.");
                active = false;
                // Rewritten to Timeout because the handler, still seeing active as true, may have
                // set another status between the wait giving up and this catch running.
                responseStatus = CommandResponseStatusType.Timeout;
            }
            catch (SynchronizationManagerException ame)
            {
                EpLogger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", ame);
                EpLogger.Log.Debug("Deactivating command.");
                active = false;
                EpLogger.Log.Warn("Rethrowing the inner, original exception.", ame.InnerException);
                // Callers see the inner exception rather than the SynchronizationManagerException
                // wrapper. responseStatus keeps whatever the handler last wrote.
                throw ame.InnerException;
            }
            EpLogger.Log.Debug("AuthorizationCommand execution has been finished.");
        }

        /// <summary>
        /// Returns the IAuthorisationResponse stored by the handler, typed as object. It is null
        /// after a timeout or an error reply.
        /// </summary>
        public object ResponseValue
        {
            get { return responseValue; }
        }

        public CommandResponseStatusType ResponseStatus
        {
            get
            {
                return responseStatus;
            }
        }
    }
}
