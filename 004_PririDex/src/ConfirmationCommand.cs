/*
 * Runs one terminal request through the communicator and turns the asynchronous reply into a
 * blocking call with a result. A caller calls Initialize once to subscribe to MessageReceived,
 * stores named values with AddParameter, then calls Execute. Execute builds an
 * AuthorizationRequest through the request factory, sends it and waits on the synchronization
 * manager. The event handler stores the reply and releases the wait with Set, or passes an
 * exception with Throw. Afterwards the caller reads ResponseValue and ResponseStatus, and the
 * active flag limits the handler to the time Execute is running.
 */
using System;
using Dratetia.ePay.Messages;
using Albeno.Commons.Threading;
using System.Collections;

namespace PririDex
{

    public class ConfirmationCommand : ICommand
    {
        // Dependency injection fields.
        private readonly IRequestFactory requestFactory;
        private readonly SynchronizationManager synchronizationManager;
        /// <summary>
        /// Nothing clears these values, so a value stored for one Execute is still used by the next
        /// one unless it is overwritten.
        /// </summary>
        private readonly IDictionary parameters;
        private readonly ICommunicator communicator;

        // Other fields;
        private bool active;
        /// <summary>
        /// Reset to null at the start of each Execute and set only by a reply without an error, so
        /// it stays null after a timeout or a failed reply.
        /// </summary>
        private object responseValue;
        /// <summary>
        /// Given in seconds; Execute multiplies it by 1000 for the wait.
        /// </summary>
        private readonly int timeout;
        /// <summary>
        /// Starts as Rejected, so reading ResponseStatus before any Execute gives Rejected.
        /// </summary>
        private CommandResponseStatusType responseStatus = CommandResponseStatusType.Rejected;

        public ConfirmationCommand(IRequestFactory requestFactory, ICommunicator communicator, int timeout)
        {
            this.parameters = new Hashtable();
            this.synchronizationManager = new SynchronizationManager(false);
            this.requestFactory = requestFactory;
            this.communicator = communicator;
            this.timeout = timeout;
        }

        /// <summary>
        /// .
        /// </summary>
        public void Initialize()
        {
            EpLogger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            // Must run before Execute, because without this subscription nothing calls Set or
            // Throw for this command and the wait can only end by timeout. Calling it twice adds
            // the handler twice.
            this.communicator.MessageReceived += (new ReceiveMessageHandler(communicator_MessageReceived));
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="name">.</param>
        /// <param name="value">.</param>
        public void AddParameter(string name, object value)
        {
            try
            {
                EpLogger.Log.Debug("Setting parameter: " + name + " to value:" + value);
                // The Hashtable indexer overwrites a name that is already present. A null name
                // makes it throw ArgumentNullException, which the catch below only logs.
                this.parameters[name] = value;
            }
            catch (Exception e)
            {
                EpLogger.Log.Debug("Setting parameter error exception", e);
            }
        }
        
        /// <summary>
        /// .
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="message">.</param>
        private void communicator_MessageReceived(object sender, IResponseManager message)
        {
            EpLogger.Log.Debug("Message has been received by AuthorizationCommand.");
            EpLogger.Log.Debug("Checking if the command is activated.");

            // A reply that arrives while no Execute is running is ignored and changes neither the
            // stored response nor the status.
            if (this.active == false)
            {
                EpLogger.Log.Debug("AuthorizationCommand is not active. Aborting message handling.");
                return;
            }

            if (message == null)
            {
                // Terminal will not return transaction details.
                responseStatus = CommandResponseStatusType.Rejected;

                // Send here error message.
                EpLogger.Log.Debug("Null message has been received. Throwing an exception with the synchronization manager.");
                // The exception handed to Throw ends the wait in Execute, which then rethrows the
                // InnerException of the SynchronizationManagerException it catches. A null reply
                // comes from MasterCommunicator when the request type matches none of its
                // branches.
                this.synchronizationManager.Throw(new NullResponseException("Null message has been received. Throwing an exception with the synchronization manager."));
                return;
            }

            // ResponseManagerBaseEx.Result reports each of its failures through ResponseError
            // rather than by throwing, so the check below is the usual failure path.
            AuthorisationResult message_result = message.Result();

            // A non-empty ResponseError, such as the text built by ErrorReasonManager, leaves
            // responseValue at null and surfaces from Execute as an ErrorResponseException.
            if (!string.IsNullOrEmpty(message_result.ResponseError))
            {
                responseStatus = CommandResponseStatusType.Rejected;

                // Send here error message.
                EpLogger.Log.Debug(message_result.ResponseError);
                this.synchronizationManager.Throw(new ErrorResponseException(message_result.ResponseError));
                return;
            }

            IAuthorisationResponse result = message_result.Response;

            // The terminal's status is kept as reported, and the response is stored and the wait
            // released even when the status is not Success. Execute then returns normally, so the
            // caller must check ResponseStatus.
            responseStatus = result.ResponseStatusType;
            if (responseStatus != CommandResponseStatusType.Success)
            {
                EpLogger.Log.WarnFormat("AuthorisationResponse. Setting responseStatus to Rejected. TransactionDetails value was {0}", result.ResponseStatusType);
            }
            else
            {
                // Setting the result as a success (true) and read the data into AuthorisationResponse.
                EpLogger.Log.Debug("Setting ResponseStatus to Success.");
                EpLogger.Log.Debug("Reading response into AuthorizationResponse object.");
            }

            EpLogger.Log.Debug("Setting ResponseStatus to Success.");
            this.responseValue = result;
            this.synchronizationManager.Set();
            EpLogger.Log.Debug("Reading response into AuthorizationResponse object.");
        }

        /// <summary>
        /// .
        /// </summary>
        public void Execute()
        {
            EpLogger.Log.Debug("Executing AuthorizationCommand command.");
            try
            {
                // Activating this command.
                EpLogger.Log.Debug("Activating command.");
                // Set before sending because, with the Communicator shown, MessageReceived is
                // raised inside Send on the same thread; if the flag were set afterwards, the
                // handler would drop the reply.
                this.active = true;

                // Creating request.
                EpLogger.Log.Debug("Creating request.");
                AuthorizationRequest request = null;

                //// Reset.
                this.responseValue = null;

                // Set the parameters.
                int? amount = null;
                int? invoiceNumber = null;
                int? authorizedAmount = null;
                int? actualAmount = null;
                string terminalLanguage = null;
                string installments = null;
                string customEcrPayload = null;
                string restrictions = null;
                string gracePeriod = null;

                if (parameters["amount"] != null)
                {
                    // Unboxing to int? needs the stored value to be a boxed int. A boxed long or a
                    // string makes the cast throw InvalidCastException, which neither catch below
                    // handles.
                    amount = (int?) parameters["amount"];
                }

                if (parameters["invoiceNumber"] != null)
                {
                    invoiceNumber = (int?) parameters["invoiceNumber"];
                }

                if (parameters["authorizedAmount"] != null)
                {
                    authorizedAmount = (int?)parameters["authorizedAmount"];
                }

                if (parameters["actualAmount"] != null)
                {
                    actualAmount = (int?)parameters["actualAmount"];
                }

                if (parameters["terminalLanguage"] != null)
                {
                    terminalLanguage = parameters["terminalLanguage"].ToString();
                }

                if (parameters["installments"] != null)
                {
                    installments = parameters["installments"].ToString();
                }

                if (parameters["customEcrPayload"] != null)
                {
                    customEcrPayload = parameters["customEcrPayload"].ToString();
                }

                if (parameters["restrictions"] != null)
                {
                    restrictions = parameters["restrictions"].ToString();
                }

                if (parameters["gracePeriod"] != null)
                {
                    gracePeriod = parameters["gracePeriod"].ToString();
                }

                // Request creation based on the authorization type.
                if (parameters["AuthorizationType"] != null)
                {
                    // AuthorizationType must hold an AuthorizationRequestType. The factory decides
                    // which of the gathered values the request keeps; for example, a PerformVoid
                    // request keeps invoiceNumber and both amounts but drops installments.
                    request = this.requestFactory.CreateAuthorizationRequest(
                        (AuthorizationRequestType)parameters["AuthorizationType"],
                        parameters["terminalName"] != null ? parameters["terminalName"].ToString() : null,
                        amount,
                        invoiceNumber,
                        authorizedAmount,
                        actualAmount,
                        terminalLanguage,
                        installments,
                        customEcrPayload,
                        restrictions,
                        gracePeriod);
                }

                //// Reset.
                this.responseValue = null;

                // Send the request to the communicator.
                EpLogger.Log.Debug("Sending request.");
                // With the Communicator shown, this call sends the request through
                // MasterCommunicator and raises MessageReceived before it returns.
                communicator.Send(request);

                // Wait for the "worker" thread to be ready before proceeding further (i.e. receiving thread will notify the current thread about operation being completed).
                EpLogger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                // The timeout is in seconds, so a value of 120 becomes 120000 passed to Wait.
                this.synchronizationManager.Wait(this.timeout * 1000);

                // Clean up after the communication is completed.
                EpLogger.Log.Debug("Deactivating command.");
                this.active = false;
            }
            catch (SynchronizationManagerTimeoutException toe)
            {
                EpLogger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", toe);

                // Clean up after the exception is thrown, which in turn means that we cannot continue requesting the data from the device.
                EpLogger.Log.Debug("Deactivating command.");
                this.active = false;
                // A timeout leaves responseValue at null and Execute returns normally, so callers
                // can tell this case apart only through ResponseStatus.
                responseStatus = CommandResponseStatusType.Timeout;
            }
            catch (SynchronizationManagerException sme)
            {
                EpLogger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", sme);

                // Clean up after the exception is thrown, which in turn means that we cannot continue requesting the data from the device.
                EpLogger.Log.Debug("Deactivating command.");
                this.active = false;

                // Rethrow the exception from the inner level.
                EpLogger.Log.Warn("Rethrowing the inner, original exception.", sme.InnerException);
                // The caller receives the NullResponseException or ErrorResponseException created
                // by the handler, not the synchronization exception that carries it.
                throw sme.InnerException;
            }

            EpLogger.Log.Debug("AuthorizationCommand execution has been finished.");
        }

        /// <summary>
        /// .
        /// </summary>
        public object ResponseValue
        {
            get {
                return this.responseValue;
            }
        }


        /// <summary>
        /// .
        /// </summary>
        public CommandResponseStatusType ResponseStatus
        {
            get { return this.responseStatus; }
        }

    }
}
