/*
 * Runs a close-day administrative command against the payment terminal and gathers the per-card
 * sales totals the terminal reports while the command is active. Execute marks the command active,
 * sends a CloseDay request through the shared communicator and blocks on a synchronization
 * manager. Meanwhile the communicator's receive path calls CommunicatorOnMessageReceived, which
 * resets and fills a CardTotals buffer from record messages. On the matching administrative
 * response it sets the status, converts the response together with the buffered totals into
 * ResponseValue and releases the wait. Initialize must come first so messages reach the handler.
 */
using System;
using System.Collections;
using System.Text;
using Albeno.Commons.Threading;
using ECR_API;
using ECR_API.Message;
using ECR_API.Message.E2P;

namespace Albeno.IngenicoBull
{
    internal class CloseDayCommand : ICommand
    {
        /// <summary>
        /// Keys for AddParameter; the first three are unboxed as ushort in Execute, and CashierId
        /// is formatted into the request's Info text.
        /// </summary>
        public const string ParameterTerminalId = "TerminalId";
        public const string ParameterSourceId = "SourceId";
        public const string ParameterSequenceNumber = "SequenceNumber";
        public const string ParameterCashierId = "CashierId";

        /// <summary>
        /// Wait limit, multiplied by 1000 before being passed to the synchronization manager.
        /// </summary>
        private readonly int timeout;
        private readonly IDictionary parameters;
        private readonly IRequestFactory requestFactory;
        private readonly ICommunicator communicator;
        private CommandResponseStatusType responseStatus;
        private readonly SynchronizationManager synchronizationManager;
        /// <summary>
        /// True only while Execute runs; the handler ignores every message while it is false, since
        /// each command subscribed to the communicator receives all messages.
        /// </summary>
        private bool active;

        /// <summary>
        /// Accumulates Bid, Tid and card totals across record messages; it is reset only when a
        /// StartOfLog sentinel arrives, otherwise entries from earlier messages stay in it.
        /// </summary>
        private CardTotals cardTotaler;

        public CloseDayCommand(IRequestFactory requestFactory, ICommunicator communicator, int timeout)
        {
            this.parameters = new Hashtable();
            this.synchronizationManager = new SynchronizationManager(false);
            this.timeout = timeout;
            this.requestFactory = requestFactory;
            this.communicator = communicator;
            this.cardTotaler = new CardTotals();
        }

        public void Initialize()
        {
            Logger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            // Each call adds another subscription, so the handler would then run once per call for
            // every message.
            this.communicator.MessageReceived += this.CommunicatorOnMessageReceived;
        }

        public event OnDisplayMessageHandler OnDisplayMessageHandler;

        public void AddParameter(string name, object value)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Setting parameter {0} to {1}", name, value);
            }
            // A later value under the same name overwrites the earlier one; keys are compared as
            // ordinary case-sensitive strings.
            this.parameters[name] = value;
        }

        /// <summary>
        /// Called from the communicator for each terminal message; type checks use exact GetType
        /// equality, so subclasses of the listed message types fall through to the unmatched
        /// branch.
        /// </summary>
        private void CommunicatorOnMessageReceived(object sender, ECR_API.Message.P2EMessage message)
        {
            Logger.Log.Debug("Message has been received by CloseDayCommand.");

            Logger.Log.Debug("Checking if the command is activated.");
            if (!this.active)
            {
                Logger.Log.Debug("CloseDayCommand is not active. Aborting message handling.");
                return;
            }

            if (message.GetType() == typeof(ECR_API.Message.P2E.RecordReady.RecordDataSentinel))
            {
                Logger.Log.Debug("Message has been received by CloseDayCommand. ==> typeof(RecordDataSentinel)");
                // StartOfLog begins a new report, so totals from any earlier report are discarded
                // before the identifiers are taken.
                if (((ECR_API.Message.P2E.RecordReady.RecordDataSentinel)message).RecordReadyEventType == RecordReadyEventRecordField.StartOfLog)
                {
                    Logger.Log.Debug("On type message RecordDataSentinel ==> cardTotaler.Clears()");
                    this.cardTotaler.Clears();
                }
                
                // Every sentinel, not only StartOfLog, overwrites Bid and Tid, so the last one
                // received wins.
                this.cardTotaler.Bid = ((ECR_API.Message.P2E.RecordReady.RecordDataSentinel)message).BID;
                this.cardTotaler.Tid = ((ECR_API.Message.P2E.RecordReady.RecordDataSentinel)message).TID;

                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Setting parameter Bid:{0}, Tid:{1} ==> checking value of RecordReadyEventType: {2}", this.cardTotaler.Bid, this.cardTotaler.Tid, ((ECR_API.Message.P2E.RecordReady.RecordDataSentinel)message).RecordReadyEventType);
                }
                // Sentinels never complete the command; Execute keeps waiting.
                return;
            }

            else if (message.GetType() == typeof(ECR_API.Message.P2E.RecordReady.SalesTotalsCardTotals))
            {
                // Each SalesTotalsCardTotals message becomes one CardTotal appended to the buffer;
                // for example, three such messages for three card names give a list of three
                // entries.
                CardTotal cardTotal = new CardTotal();
                ECR_API.Message.P2E.RecordReady.SalesTotalsCardTotals salesTotalsCardTotals = message as ECR_API.Message.P2E.RecordReady.SalesTotalsCardTotals;
                Logger.Log.Debug("Message has been received by CloseDayCommand. ==> typeof(SalesTotalsCardTotals)");

                if (salesTotalsCardTotals != null)
                {

                    cardTotal.CardName = salesTotalsCardTotals.CardName;
                    // Message counts are cast to int while amounts are assigned directly.
                    cardTotal.DebitsNumberOf = (int)salesTotalsCardTotals.NumberOfDebits;
                    cardTotal.DebitsAmount = salesTotalsCardTotals.DebitAmount;
                    cardTotal.CreditsNumberOf = (int)salesTotalsCardTotals.NumberOfCredits;
                    cardTotal.CreditsAmount = salesTotalsCardTotals.CreditAmount;
                    cardTotal.AdjustmentsNumberOf = (int)salesTotalsCardTotals.NumberOfAdjustments;
                    cardTotal.AdjustmentsAmount = salesTotalsCardTotals.AdjustmentAmount;

                    this.cardTotaler.CardTotal.Add(cardTotal);

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Setting parameter CardName:{0}, DebitsNumberOf:{1}, DebitsAmount:{2}, CreditsNumberOf:{3}, CreditsAmount:{4}, AdjustmentsNumberOf:{5}, AdjustmentsAmount:{6}", 
                            cardTotal.CardName, cardTotal.DebitsNumberOf, cardTotal.DebitsAmount, cardTotal.CreditsNumberOf, cardTotal.CreditsAmount, cardTotal.AdjustmentsNumberOf, cardTotal.AdjustmentsAmount);
                    }
                }
                return;
            }
            else if (message.GetType() == typeof(ECR_API.Message.P2E.Error))
            {
                Logger.Log.Warn("Error message has been received. Throwing an exception with the synchronization manager.");
                // Passes an ErrorResponseException with the terminal's display text to the
                // synchronization manager's Throw; Execute's catch rethrows the inner exception of
                // any SynchronizationManagerException it receives.
                synchronizationManager.Throw(new ErrorResponseException(((ECR_API.Message.P2E.Error)message).DisplayMessage));
            }

            if (message.GetType() == typeof(ECR_API.Message.P2E.AdministrativeResponse))
            {
                var administrativeResponse = message as ECR_API.Message.P2E.AdministrativeResponse;
                // Responses for other administrative commands are ignored, leaving Execute waiting
                // for the CloseDay reply.
                if (administrativeResponse.CommandType != AdministrativeCommandTypeField.CloseDay)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Wrong response CommandType has been received [{0}]. Aborting message handling....waiting for CloseDay", administrativeResponse.CommandType);
                    }
                    return;
                }

                // CommunicationProblem is reported as ServiceNotAvailableException through the
                // synchronization manager.
                if (administrativeResponse.CommandResponse == ECR_API.Message.CommandResponseField.CommunicationProblem)
                {
                    Logger.Log.Warn("AdministrativeResponse.CommandResponse value was CommunicationProblem. Throwing an exception.");
                    synchronizationManager.Throw(new ServiceNotAvailableException("Terminal responded notifying status CommunicationProblem."));
                }
                // Any code other than SuccessfullyExecuted, not only CommunicationProblem, yields
                // Rejected; the response is still converted and the wait released.
                if (administrativeResponse.CommandResponse != ECR_API.Message.CommandResponseField.SuccessfullyExecuted)
                {
                    Logger.Log.Debug("AdministrativeResponse.CommandResponse value was not SuccessfullyExecuted. Setting ResponseStatus to Rejected.");
                    this.responseStatus = CommandResponseStatusType.Rejected;
                }
                else if (administrativeResponse.CommandResponse == ECR_API.Message.CommandResponseField.SuccessfullyExecuted)
                {
                    Logger.Log.Debug("Setting ResponseStatus to Success. (OnCloseDayCommand --> CommunicatorOnMessageReceived)");
                    this.responseStatus = CommandResponseStatusType.Success;
                }
                var administrativeResponseData = new AdminResponse();
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Setting ResponseValue to {0}.", administrativeResponseData);
                }
                // The converter merges the terminal's response with the buffered totals; the
                // resulting object becomes ResponseValue.
                administrativeResponseData = AdministrativeResponseConverter.Convert(administrativeResponse, this.cardTotaler);
                this.responseValue = administrativeResponseData;
                Logger.Log.Debug("Receiving thread notifies the synchroinzation manager the operation is complete.");
                // Releases Execute's Wait; responseStatus and responseValue are written before
                // this call, so they are in place when Execute resumes.
                this.synchronizationManager.Set();
            }
            else
            {
                Logger.Log.Debug("Wrong response type has been received. Aborting message handling.");
            }
        }

        public void Execute()
        {
            Logger.Log.Debug("Executing CloseDayCommand command.");

            try
            {
                Logger.Log.Debug("Activating command.");
                this.active = true;

                Logger.Log.Debug("Creating request.");
                // Parameters must have been added as boxed ushort values: a missing key unboxes
                // null and throws NullReferenceException, and a boxed int throws
                // InvalidCastException, both before anything is sent.
                AdministrativeRequest request = this.requestFactory.CreateAdministrativeRequest(
                    (ushort)this.parameters[ParameterTerminalId],
                    (ushort)this.parameters[ParameterSourceId],
                    (ushort)this.parameters[ParameterSequenceNumber],
                    AdministrativeCommandTypeField.CloseDay);

                // Info carries the cashier in the form built by GetInfo.
                request.Info = this.GetInfo();

                Logger.Log.Debug("Sending request.");
                this.communicator.Send(request);

                Logger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                // Blocks until the handler calls Set or the synchronization manager raises; a
                // timeout of 30 is passed as 30000.
                this.synchronizationManager.Wait(timeout*1000);

                Logger.Log.Debug("Deactivating command.");
                this.active = false;
            }
            catch (SynchronizationManagerException ex)
            {
                Logger.Log.Error("SynchronizationManagerException has been caught during the CloseDayCommand execution.", ex);

                Logger.Log.Debug("Deactivating command.");
                this.active = false;

                Logger.Log.Warn("Rethrowing the inner, original exception.", ex.InnerException);
                // Only SynchronizationManagerException is translated here; active is cleared
                // first, then its inner exception is rethrown so callers see the underlying error
                // type rather than the wrapper.
                throw ex.InnerException;
            }

            Logger.Log.Debug("CloseDayCommand execution has been finished.");
        }

        private string GetInfo()
        {
            var builder = new StringBuilder();
            // Prefixes the cashier id with C: cashier 7 gives "C7"; if no CashierId was added, the
            // null argument formats as empty, giving "C".
            builder.AppendFormat("C{0}", this.parameters[ParameterCashierId]);
            return builder.ToString();
        }

        /// <summary>
        /// Holds the enum's default value until a CloseDay response sets Success or Rejected.
        /// </summary>
        public CommandResponseStatusType ResponseStatus
        {
            get { return this.responseStatus; }
        }

      
        private object responseValue;

        /// <summary>
        /// Null until a CloseDay response has been converted; afterwards holds the converter's
        /// result.
        /// </summary>
        public object ResponseValue
        {
            get { return responseValue; }
        }
    }
}
