/*
 * Links a message composer, a decomposer and a transport into one session with the terminal.
 * Outgoing messages get a two-digit id and a header, are framed by the composer and go to the
 * subclass's TransmitMessage under a lock. Incoming bytes reach the subclass's
 * DataReceivedHandler. Once it has a complete message it calls HandleDecomposed, which parses it
 * and queues the matching typed event, or a receive error, on a TaskExecutor. Subscribers
 * therefore run on the executor's thread, not the transport's. The executor rejects tasks unless
 * it is running, so events can be delivered only between Connect and Disconnect.
 */
using System;
using ECR_API.Message.E2P;
using ECR_API.Message.P2E;
using ECR_API.Message;
using ECR_API.Exceptions;
using ECR_API.Tasks;

namespace ECR_API
{
    public abstract class ECRMaster
    {
        private readonly E2PMessageComposer composer;
        private readonly P2EMessageDecomposer decomposer;
        private CommunicationInterface comm;
        private TaskExecutor eventExecutor;

        private volatile object handleReceivedLock = new object();
        /// <summary>
        /// Serialises TransmitMessage so frames from concurrent Send calls are not interleaved on
        /// the transport.
        /// </summary>
        private volatile object sendMessageLock = new object();

        /// <summary>
        /// Receives text descriptions of parse failures and unrecognised messages, on the executor
        /// thread.
        /// </summary>
        public event ReceiveErrorHandler ReceiveErrorHandler;

        #region Response message event handlers
        /// <summary>
        /// Each event gets one decoded message type. If a message arrives while its event has no
        /// subscriber, it is dropped without raising a receive error.
        /// </summary>
        public event P2EMessageHandler<AdministrativeResponse> AdministrativeResponseMessageHandler;
        public event P2EMessageHandler<AuthorisationResponse> AuthorisationResponseMessageHandler;
        public event P2EMessageHandler<BreakResponse> BreakResponseMessageHandler;
        public event P2EMessageHandler<CardInsertEvent> CardInsertMessageHandler;
        public event P2EMessageHandler<CardRemovedEvent> CardRemovedMessageHandler;
        public event P2EMessageHandler<CheckTrack2Event> CheckTrack2EventMessageHandler;
        public event P2EMessageHandler<TransactionProcessingStatusChangedEvent> TransactionProcessingStatusChangedEventMessageHandler;
        public event P2EMessageHandler<DynamicCurrencyConversionSelectionEvent> DynamicCurrencyConversionSelectionEventMessageHandler;
        public event P2EMessageHandler<IssuerInitiatedInstallmentPaymentSelectedEvent> IssuerInitiatedInstallmentPaymentSelectedEventMessageHandler;
        public event P2EMessageHandler<InstantPaymentInitiatedEvent> InstantPaymentInitiatedEventMessageHandler;
        public event P2EMessageHandler<EMVApplicationEvent> EMVApplicationEventMessageHandler;
        public event P2EMessageHandler<Error> ErrorMessageHandler;
        public event P2EMessageHandler<Hold> HoldMessageHandler;
        public event P2EMessageHandler<PINEntryEvent> PINEntryEventMessageHandler;
        public event P2EMessageHandler<TerminalStatusResponse> TerminalStatusResponseMessageHandler;
        public event P2EMessageHandler<ConfirmAmountRequest> ConfirmAmountRequestMessageHandler;
        public event P2EMessageHandler<RecordReadyEvent> RecordReadyEventMessageHandler;
        #endregion

        #region Concerete implementation member properties
        /// <summary>
        /// Lets subclasses reach the decomposer, the transport and the executor, so that
        /// DataReceivedHandler can reassemble frames and report results.
        /// </summary>
        protected P2EMessageDecomposer Decomposer { get { return decomposer; } }
        protected CommunicationInterface Comm { get { return comm; } }
        protected TaskExecutor EventExecutor { get { return eventExecutor; } }
        #endregion

        #region Construction

        /// <summary>
        /// The transport's DataReceived is wired up here, before Connect. The executor is created
        /// Idle, so Connect must start it before any message can be queued.
        /// </summary>
        public ECRMaster(E2PMessageComposer composer, P2EMessageDecomposer decomposer, CommunicationInterface comm)
        {
            this.composer = composer;
            this.decomposer = decomposer;
            this.comm = comm;

            comm.DataReceived += new CommDataReceivedEventHandler(DataReceivedHandler);

            eventExecutor = new TaskExecutor();
        }
        #endregion

        #region Public interface
        /// <summary>
        /// Decomposer state is reset before connecting so leftovers from a previous session are not
        /// joined to new data; the executor starts first, so a message the terminal sends as soon as
        /// the transport connects is queued, and stops again when the transport cannot connect.
        /// </summary>
        public virtual void Connect()
        {
            Decomposer.Reset();
            EventExecutor.Start();
            try
            {
                comm.Connect();
            }
            catch
            {
                EventExecutor.Stop();
                throw;
            }
        }

        /// <summary>
        /// The transport closes first, then the executor moves to Stopping. The worker still drains
        /// tasks that are already queued, so handlers may run after Disconnect returns.
        /// </summary>
        public virtual void Disconnect()
        {
            comm.Disconnect();
            EventExecutor.Stop();
        }

        /// <summary>
        /// Composing runs outside the lock. Validate throws ECRMessageArgumentException for header
        /// fields that are too wide, and the id lookup throws ECRException for an unregistered
        /// message class; in both cases nothing is transmitted.
        /// </summary>
        public void Send(E2PMessage message) //throws ECRMessageArgumentException
        {
            byte[] messageBytes = composer.Compose(ECRMessage.EncodeMessageWithId(message));
            lock (sendMessageLock)
            {
                TransmitMessage(messageBytes);
            }
        }
        #endregion

        /// <summary>
        /// Expects a decomposed message whose first two bytes are the decimal message id, followed
        /// by the message body.
        /// </summary>
        protected void HandleDecomposed(byte[] decomposedMessage)
        {
            try
            {
                P2EMessage parsedMessage = ECRMessage.DecodeMessageFromId(decomposedMessage);

                // Types are compared exactly, so a class derived from one of these types would
                // fall through to the unknown-message branch. The RecordReadyEvent branch is the
                // exception.
                Type messageType = parsedMessage.GetType();
                if (typeof(AuthorisationResponse) == messageType)
                {
                    ExecuteHandler(AuthorisationResponseMessageHandler, (AuthorisationResponse)parsedMessage);
                }
                else if (typeof(AdministrativeResponse) == messageType)
                {
                    ExecuteHandler(AdministrativeResponseMessageHandler, (AdministrativeResponse)parsedMessage);
                }
                else if (typeof(Hold) == messageType)
                {
                    ExecuteHandler(HoldMessageHandler, (Hold)parsedMessage);
                }
                else if (typeof(Error) == messageType)
                {
                    ExecuteHandler(ErrorMessageHandler, (Error)parsedMessage);
                }
                else if (typeof(TerminalStatusResponse) == messageType)
                {
                    ExecuteHandler(TerminalStatusResponseMessageHandler, (TerminalStatusResponse)parsedMessage);
                }
                else if (typeof(ConfirmAmountRequest) == messageType)
                {
                    ExecuteHandler(ConfirmAmountRequestMessageHandler, (ConfirmAmountRequest)parsedMessage);
                }
                else if (typeof(CardInsertEvent) == messageType)
                {
                    ExecuteHandler(CardInsertMessageHandler, (CardInsertEvent)parsedMessage);
                }
                else if (typeof(PINEntryEvent) == messageType)
                {
                    ExecuteHandler(PINEntryEventMessageHandler, (PINEntryEvent)parsedMessage);
                }
                else if (typeof(CardRemovedEvent) == messageType)
                {
                    ExecuteHandler(CardRemovedMessageHandler, (CardRemovedEvent)parsedMessage);
                }
                else if (typeof(EMVApplicationEvent) == messageType)
                {
                    ExecuteHandler(EMVApplicationEventMessageHandler, (EMVApplicationEvent)parsedMessage);
                }
                else if (typeof(CheckTrack2Event) == messageType)
                {
                    ExecuteHandler(CheckTrack2EventMessageHandler, (CheckTrack2Event)parsedMessage);
                }
                else if (typeof(TransactionProcessingStatusChangedEvent) == messageType)
                {
                    ExecuteHandler(TransactionProcessingStatusChangedEventMessageHandler, (TransactionProcessingStatusChangedEvent)parsedMessage);
                }
                else if (typeof(DynamicCurrencyConversionSelectionEvent) == messageType)
                {
                    ExecuteHandler(DynamicCurrencyConversionSelectionEventMessageHandler, (DynamicCurrencyConversionSelectionEvent)parsedMessage);
                }
                else if (typeof(IssuerInitiatedInstallmentPaymentSelectedEvent) == messageType)
                {
                    ExecuteHandler(IssuerInitiatedInstallmentPaymentSelectedEventMessageHandler, (IssuerInitiatedInstallmentPaymentSelectedEvent)parsedMessage);
                }
                else if (typeof(InstantPaymentInitiatedEvent) == messageType)
                {
                    ExecuteHandler(InstantPaymentInitiatedEventMessageHandler, (InstantPaymentInitiatedEvent)parsedMessage);
                }
                else if (typeof(BreakResponse) == messageType)
                {
                    ExecuteHandler(BreakResponseMessageHandler, (BreakResponse)parsedMessage);
                }
                else if (typeof(RecordReadyEvent).IsAssignableFrom(messageType))
                {
                    ExecuteHandler(RecordReadyEventMessageHandler, (RecordReadyEvent)parsedMessage);
                }
                else
                {
                    // Reached when the decoded object matches none of the branches above.
                    RaiseReceiveError(string.Format("Unknown message received: {0}!", messageType.Name));
                }
            }
            catch (ECRException e)
            {
                // An ECRException from parsing becomes a receive error. Other exception types are
                // not caught here and reach HandleDecomposed's caller.
                RaiseReceiveError(e.Message);
            }
        }

        /// <summary>
        /// The handler delegate is read now and stored in the task. Subscribers that attach later
        /// do not receive this message, and subscribers that detach before it runs still do.
        /// </summary>
        private void ExecuteHandler<T>(P2EMessageHandler<T> handler, T message) where T : P2EMessage
        {
            if (handler != null)
            {
                // AddTask throws InvalidOperationException when the executor is not running, and
                // this method does not catch it.
                EventExecutor.AddTask(new P2EMessageTask<T>(handler, message));
            }
        }

        /// <summary>
        /// Does nothing when no one subscribes to ReceiveErrorHandler. Otherwise the description is
        /// delivered on the executor thread, in order with the message events.
        /// </summary>
        protected void RaiseReceiveError(string errorDescription)
        {
            if (ReceiveErrorHandler != null)
            {
                EventExecutor.AddTask(new ReceiveErrorTask(ReceiveErrorHandler, errorDescription));
            }
        }

        /// <summary>
        /// Called with one complete composed frame while sendMessageLock is held.
        /// </summary>
        protected abstract void TransmitMessage(byte[] message);

        /// <summary>
        /// Receives raw chunks from the transport on the transport's thread. Complete messages are
        /// handed on through HandleDecomposed.
        /// </summary>
        protected abstract void DataReceivedHandler(byte[] data);
    }
}
