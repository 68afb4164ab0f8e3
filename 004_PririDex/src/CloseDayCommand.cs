/*
 * Runs an administrative request through the same request-send-wait cycle as the authorization
 * command. Execute builds the request from the stored type and terminal name, sends it, and blocks
 * until the MessageReceived handler on the receiving thread records a result or hands the
 * synchronization manager an exception. Only the reply's status survives, wrapped in an
 * AdministrativeResponse. Initialize must run before Execute for the handler to be subscribed. The
 * file also holds Command, a plain parameter table with a response slot.
 */
using System;
using System.Collections;
using Albeno.Commons.Threading;

namespace PririDex
{
    public class CloseDayCommand : ICommand
    {
        #region Private Variables

        private readonly IRequestFactory requestFactory;
        private readonly SynchronizationManager synchronizationManager;

        private readonly IDictionary parameters;
        private readonly ICommunicator communicator;

        private bool active;

        private object responseValue;

        private readonly int timeout;
        /// <summary>
        /// Execute does not reset this before sending. Until the handler or the timeout catch
        /// writes it, it still holds the previous run's status, or Rejected on the first run.
        /// </summary>
        private CommandResponseStatusType responseStatus = CommandResponseStatusType.Rejected;

        #endregion

        public CloseDayCommand(IRequestFactory requestFactory, ICommunicator communicator, int timeout)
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
            communicator.MessageReceived += communicator_MessageReceived;
        }


        /// <summary>
        /// Follows the same rules as in the authorization command: a repeated name overwrites,
        /// values persist between runs, and a null name is only logged.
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
            // Messages arriving outside Execute are dropped, since active is true only while a
            // request is in flight.
            if (!active)
            {
                EpLogger.Log.Debug("AuthorizationCommand is not active. Aborting message handling.");
                return;
            }

            if (message == null)
            {
                responseStatus = CommandResponseStatusType.Rejected;
                 EpLogger.Log.Debug("Null message has been received. Throwing an exception with the synchronization manager.");
                synchronizationManager.Throw(new NullResponseException("Null message has been received. Throwing an exception with the synchronization manager."));
                return;
            }

            AuthorisationResult authorisationResult = message.Result();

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


            // Only the status is carried over; every other field of the reply, including amounts
            // and card data, is discarded.
            IAdministrativeResponse administrativeResponse = new AdministrativeResponse();
            administrativeResponse.ResponseStatusType = responseStatus;

            EpLogger.Log.Debug("Setting ResponseStatus to Success.");
            responseValue = administrativeResponse;

            // Set releases the waiting Execute after responseValue is stored, so the log line
            // after it may print once Execute has already moved on.
            synchronizationManager.Set();
            EpLogger.Log.Debug("Reading response into AuthorizationResponse object.");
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
                responseValue = null;

                // The request is built only when an AuthorizationType parameter exists. In that
                // case terminalName must also be present, because ToString is called on its value
                // directly and a missing entry throws NullReferenceException.
                if (parameters[AuthorizationRequestParameters.ParameterAuthorizationType] != null)
                {
                    // All nine optional values are null, so the request carries just the type and
                    // terminal name.
                    request = requestFactory.CreateAuthorizationRequest((AuthorizationRequestType) parameters[AuthorizationRequestParameters.ParameterAuthorizationType], parameters[AuthorizationRequestParameters.ParameterTerminalName].ToString(), null, null, null, null, null, null, null, null, null);
                }

                responseValue = null;

                EpLogger.Log.Debug("Sending request.");
                communicator.Send(request);

                EpLogger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                // The timeout is given in seconds, so a value of 60 waits 60000 milliseconds.
                synchronizationManager.Wait(timeout*1000);

                EpLogger.Log.Debug("Deactivating command.");
                active = false;
            }
            catch (SynchronizationManagerTimeoutException amte)
            {
                EpLogger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", amte);
                EpLogger.Log.Debug("Deactivating command.");
                active = false;
                // This is the only place Timeout is set. It overwrites any status the handler
                // wrote just before the wait ran out.
                responseStatus = CommandResponseStatusType.Timeout;
            }
            catch (SynchronizationManagerException ame)
            {
                EpLogger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", ame);
                EpLogger.Log.Debug("Deactivating command.");
                active = false;

                EpLogger.Log.Warn("Rethrowing the inner, original exception.", ame.InnerException);
                // The inner exception reaches the caller, and responseValue stays null.
                throw ame.InnerException;
            }

            EpLogger.Log.Debug("AuthorizationCommand execution has been finished.");
        }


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


    /// <summary>
    /// Keeps a parameter table and a response slot that subclasses fill through the protected
    /// fields. It does not subscribe to a communicator or send anything.
    /// </summary>
    public class Command
    {
        #region Private Variables

        protected IDictionary parameters;
        protected IAuthorisationResponse responseValue;
        #endregion

        public Command()
        {
            parameters = new Hashtable();
        }

        public void AddParameter(string name, object value)
        {
            // Unlike the commands above, there is no try/catch here. A null name lets the
            // Hashtable's ArgumentNullException reach the caller, and a repeated name overwrites.
            parameters[name] = value;
        }

        public object ResponseValue
        {
            get { return responseValue; }
        }
    }
}
