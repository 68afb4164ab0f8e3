/*
 * Logs in to the terminal by sending an administrative Login request and blocking until the
 * communicator's receive handler reports a result or the wait times out. Initialize must be called
 * first to attach the handler, and AddParameter must supply every value that Execute and GetInfo
 * read. The active flag, responseStatus and the synchronization manager are shared between the
 * thread calling Execute and the thread raising MessageReceived. Execute sets active, sends, and
 * waits. The handler ignores messages while inactive, and otherwise records the status or passes
 * an exception through the manager.
 */
using System.Collections;
using System.Text;
using Albeno.Commons.Threading;
using ECR_API.Message;
using ECR_API.Message.E2P;
using ECR_API.Message.P2E;

namespace Albeno.IngenicoBull
{
    internal class LoginCommand : ICommand
    {
        #region Command Members
        public void Initialize()
        {
            Logger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            // Each call adds another subscription, so a second Initialize would run the handler
            // twice per message.
            communicator.MessageReceived += CommunicatorOnMessageReceived;
        }

        public event OnDisplayMessageHandler OnDisplayMessageHandler;
        public const string ParameterTerminalId = "TerminalId";
        public const string ParameterSourceId = "SourceId";
        public const string ParameterSequenceNumber = "SequenceNumber";
        public const string ParameterCashierId = "CashierId";
        public const string ParameterPassword = "Password";
        public const string ParameterDisplayMessage = "DisplayMessage";

        /// <summary>
        /// Values are keyed by the Parameter constants. A Hashtable returns null for a missing key
        /// rather than throwing.
        /// </summary>
        private readonly IDictionary parameters;
        private readonly IRequestFactory requestFactory;
        private readonly IHashCalculator calculator;
        private readonly ICommunicator communicator;
        /// <summary>
        /// Written by the receiving thread and read by callers after Execute returns. Until a
        /// response arrives it holds the enum's default value.
        /// </summary>
        private CommandResponseStatusType responseStatus;
        private readonly SynchronizationManager synchronizationManager;
        /// <summary>
        /// Gates the handler so that terminal messages arriving outside an Execute call do not
        /// touch the status or the synchronization manager.
        /// </summary>
        private bool active;
        /// <summary>
        /// Multiplied by 1000 before it is passed to Wait, so 120 becomes 120000.
        /// </summary>
        private readonly int timeout;

        public LoginCommand(IRequestFactory requestFactory, IHashCalculator calculator, ICommunicator communicator, int timeout)
        {
            parameters = new Hashtable();
            synchronizationManager = new SynchronizationManager(false);
            this.timeout = timeout;
            this.requestFactory = requestFactory;
            this.calculator = calculator;
            this.communicator = communicator;
        }

        public void AddParameter(string name, object value)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Setting parameter {0} to {1}", name, value);
            }

            // Setting an existing name overwrites it, so the last value set wins.
            parameters[name] = value;
        }
        #endregion
        #region event handlers
        private void CommunicatorOnMessageReceived(object sender, P2EMessage message)
        {
            Logger.Log.Debug("Message has been received by LoginCommand.");
            Logger.Log.Debug("Checking if the command is activated.");

            if (!active)
            {
                Logger.Log.Debug("LoginCommand is not active. Aborting message handling.");
                return;
            }

            // After Throw the method continues, and the type check below returns because an Error
            // is not an AdministrativeResponse.
            if (message.GetType() == typeof(Error))
            {
                Logger.Log.Warn("Error message has been received. Throwing an exception with the synchronization manager.");
                synchronizationManager.Throw(new ErrorResponseException(((Error)message).DisplayMessage));
            }

            if (message.GetType() != typeof(AdministrativeResponse))
            {
                Logger.Log.Debug("Wrong response type has been received. Aborting message handling.");
                return;
            }

            var response = message as AdministrativeResponse;
            if (response.CommandResponse == CommandResponseField.CommunicationProblem)
            {
                Logger.Log.Warn("AdministrativeResponse.CommandResponse value was CommunicationProblem. Throwing an exception.");
                // Execution continues past Throw. Since CommunicationProblem is not
                // SuccessfullyExecuted, the status also becomes Rejected and Set is called.
                synchronizationManager.Throw(new ServiceNotAvailableException("Terminal responded notifying status CommunicationProblem."));
            }
            if (response.CommandResponse != CommandResponseField.SuccessfullyExecuted)
            {
                Logger.Log.Debug("AdministrativeResponse.CommandResponse value was not SuccessfullyExecuted. Setting ResponseStatus to Rejected.");
                responseStatus = CommandResponseStatusType.Rejected;
            }
            else
            {
                Logger.Log.Debug("Setting ResponseStatus to Success.");
                responseStatus = CommandResponseStatusType.Success;
            }
            Logger.Log.Debug("Receiving thread notifies the synchroinzation manager the operation is complete.");
            // Releases the Wait in Execute for both the Success and the Rejected outcomes.
            synchronizationManager.Set();
        }
        #endregion
        public void Execute()
        {
            Logger.Log.Debug("Executing LoginCommand command.");
            try
            {
                Logger.Log.Debug("Activating command.");
                // Set before Send so that a reply arriving quickly is not discarded by the
                // handler.
                active = true;

                Logger.Log.Debug("Creating request.");
                // Unboxing requires each value to have been stored as a ushort. A boxed int throws
                // InvalidCastException, and a missing key gives null and throws
                // NullReferenceException.
                var request = requestFactory.CreateAdministrativeRequest((ushort)parameters[ParameterTerminalId],
                                                                           (ushort)parameters[ParameterSourceId],
                                                                           (ushort)parameters[ParameterSequenceNumber],
                                                                           AdministrativeCommandTypeField.Login);
                request.Info = GetInfo();
                Logger.Log.Debug("Sending request.");
                communicator.Send(request);
                Logger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                synchronizationManager.Wait(timeout*1000);
                Logger.Log.Debug("Deactivating command.");
                active = false;
            }
            catch (SynchronizationManagerException ex)
            {
                Logger.Log.Error("SynchronizationManagerException has been caught during the LoginCommand execution.", ex);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                Logger.Log.Warn("Rethrowing the inner, original exception.", ex.InnerException);
                throw ex.InnerException;
            }
            Logger.Log.Debug("LoginCommand execution has been finished.");
        }

        /// <summary>
        /// Builds the login info string from the cashier ID, the hashed password and an optional
        /// display message. For example, cashier 7 with hash abc gives "L7;Pabc", and adding the
        /// display message Hi gives "L7;PabcDHi", with no separator before D.
        /// </summary>
        private string GetInfo()
        {
            var result = new StringBuilder();
            result.AppendFormat("L{0};", parameters[ParameterCashierId]);
            result.AppendFormat("P{0}", calculator.Calculate((string)parameters[ParameterPassword]));
            // The D part is left out when no display message was added, because the lookup then
            // returns null.
            if (parameters[ParameterDisplayMessage] != null)
            {
                result.AppendFormat("D{0}", parameters[ParameterDisplayMessage]);
            }
            return result.ToString();
        }

        public CommandResponseStatusType ResponseStatus
        {
            get { return responseStatus; }
        }

        /// <summary>
        /// A login carries no result value, so this always returns null.
        /// </summary>
        public object ResponseValue
        {
            get { return null; }
        }
    }
}
