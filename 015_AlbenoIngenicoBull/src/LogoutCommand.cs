/*
 * Sends a logout administrative request to the terminal and blocks until the terminal answers,
 * reporting only success or rejection. Execute marks the command active, builds the request from
 * the stored parameters, sends it through the shared communicator and waits on a synchronization
 * manager. The receive-side handler releases that wait when an administrative response arrives, or
 * passes it an exception when an error comes in. Initialize has to run before Execute so the
 * handler is subscribed, and ResponseValue is always null.
 */
using System.Collections;
using System.Text;
using Albeno.Commons.Threading;
using ECR_API;
using ECR_API.Message;
using ECR_API.Message.E2P;

namespace Albeno.IngenicoBull
{
    internal class LogoutCommand : ICommand
    {
        /// <summary>
        /// Parameter names; TerminalId, SourceId and SequenceNumber must be stored as ushort, while
        /// CashierId is only formatted into text.
        /// </summary>
        public const string ParameterTerminalId = "TerminalId";
        public const string ParameterSourceId = "SourceId";
        public const string ParameterSequenceNumber = "SequenceNumber";
        public const string ParameterCashierId = "CashierId";

        private readonly int timeout;
        private readonly IDictionary parameters;
        private readonly IRequestFactory requestFactory;
        private readonly ICommunicator communicator;
        private CommandResponseStatusType responseStatus;
        private readonly SynchronizationManager synchronizationManager;
        /// <summary>
        /// Gates the handler: messages arriving outside Execute, including ones meant for other
        /// commands sharing the communicator, are ignored.
        /// </summary>
        private bool active;

        public LogoutCommand(IRequestFactory requestFactory, ICommunicator communicator, int timeout)
        {
            this.parameters = new Hashtable();
            this.synchronizationManager = new SynchronizationManager(false);
            this.timeout = timeout;
            this.requestFactory = requestFactory;
            this.communicator = communicator;
        }

        public void Initialize()
        {
            Logger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            this.communicator.MessageReceived += this.CommunicatorOnMessageReceived;
        }

        public event OnDisplayMessageHandler OnDisplayMessageHandler;

        public void AddParameter(string name, object value)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Setting parameter {0} to {1}", name, value);
            }
            this.parameters[name] = value;
        }

        /// <summary>
        /// Runs on the communicator's delivery path; only exact Error and AdministrativeResponse
        /// types matter, and anything else is logged and dropped.
        /// </summary>
        private void CommunicatorOnMessageReceived(object sender, ECR_API.Message.P2EMessage message)
        {
            Logger.Log.Debug("Message has been received by LogoutCommand.");

            Logger.Log.Debug("Checking if the command is activated.");
            if (!this.active)
            {
                Logger.Log.Debug("LogoutCommand is not active. Aborting message handling.");
                return;
            }

            if (message.GetType() == typeof (ECR_API.Message.P2E.Error))
            {
                Logger.Log.Warn("Error message has been received. Throwing an exception with the synchronization manager.");
                this.synchronizationManager.Throw(new ErrorResponseException(((ECR_API.Message.P2E.Error) message).DisplayMessage));
            }

            // Unlike the close-day command, the response's CommandType is not checked, so any
            // administrative response arriving while active completes this command.
            if (message.GetType() == typeof (ECR_API.Message.P2E.AdministrativeResponse))
            {
                var administrativeResponse = message as ECR_API.Message.P2E.AdministrativeResponse;

                if (administrativeResponse.CommandResponse == ECR_API.Message.CommandResponseField.CommunicationProblem)
                {
                    Logger.Log.Warn("AdministrativeResponse.CommandResponse value was CommunicationProblem. Throwing an exception.");
                    this.synchronizationManager.Throw(new ServiceNotAvailableException("Terminal responded notifying status CommunicationProblem."));
                }

                // CommunicationProblem, like every code except SuccessfullyExecuted, ends as
                // Rejected after being reported to the synchronization manager.
                if (administrativeResponse.CommandResponse != ECR_API.Message.CommandResponseField.SuccessfullyExecuted)
                {
                    Logger.Log.Debug("AdministrativeResponse.CommandResponse value was not SuccessfullyExecuted. Setting ResponseStatus to Rejected.");
                    this.responseStatus = CommandResponseStatusType.Rejected;
                }
                else
                {
                    Logger.Log.Debug("Setting ResponseStatus to Success.");
                    this.responseStatus = CommandResponseStatusType.Success;
                }

                Logger.Log.Debug("Receiving thread notifies the synchroinzation manager the operation is complete.");
                // Wakes Execute after the status is stored.
                this.synchronizationManager.Set();
            }
            else
            {
                Logger.Log.Debug("Wrong response type has been received. Aborting message handling.");
            }
        }

        public void Execute()
        {
            Logger.Log.Debug("Executing LogoutCommand command.");

            try
            {
                Logger.Log.Debug("Activating command.");
                this.active = true;

                Logger.Log.Debug("Creating request.");
                // Unboxing requires each of the three values to have been added as ushort; any
                // other boxed type or a missing entry throws before anything is sent.
                AdministrativeRequest request = this.requestFactory.CreateAdministrativeRequest(
                    (ushort)this.parameters[ParameterTerminalId],
                    (ushort)this.parameters[ParameterSourceId],
                    (ushort)this.parameters[ParameterSequenceNumber],
                    AdministrativeCommandTypeField.Logout);

                // The cashier goes into Info as "C" plus the id, so 15 becomes "C15".
                request.Info = this.GetInfo();

                Logger.Log.Debug("Sending request.");
                this.communicator.Send(request);

                Logger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                // The timeout is scaled by 1000 before being passed to Wait, so 45 becomes 45000.
                this.synchronizationManager.Wait(timeout*1000);

                Logger.Log.Debug("Deactivating command.");
                this.active = false;
            }
            catch (SynchronizationManagerException ex)
            {
                Logger.Log.Error("SynchronizationManagerException has been caught during the LogoutCommand execution.", ex);

                Logger.Log.Debug("Deactivating command.");
                this.active = false;

                Logger.Log.Warn("Rethrowing the inner, original exception.", ex.InnerException);
                // Clears active before rethrowing the wrapped exception, so later messages no
                // longer affect this command.
                throw ex.InnerException;
            }

            Logger.Log.Debug("LogoutCommand execution has been finished.");
        }

        private string GetInfo()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("C{0}", this.parameters[ParameterCashierId]);
            return builder.ToString();
        }

        public CommandResponseStatusType ResponseStatus
        {
            get { return this.responseStatus; }
        }

        public object ResponseValue
        {
            // Logout yields no data; only ResponseStatus carries the outcome.
            get { return null; }
        }
    }
}
