/*
 * Connects to the payment terminal over a serial port through the ECR_API master and turns its
 * typed callbacks into two events. Administrative, authorisation, error, card, PIN-entry and
 * record messages are raised unchanged through MessageReceived as their base P2EMessage type,
 * where commands filter them. PIN-entry and transaction-processing status messages are also turned
 * into short display texts raised through DisplayMessageReceived. Connect, Disconnect and Send
 * wrap every exception they catch into this library's own exception types. Handlers are attached
 * in the constructor, so no later registration step is needed.
 */
using System;
using System.IO.Ports;
using ECR_API.Message;
using ECR_API.Message.Composer;
using ECR_API.Message.Decomposer;
using ECR_API;
using ECR_API.Master;

namespace Albeno.IngenicoBull
{
    internal class Communicator : ICommunicator
    {
        /// <summary>
        /// The single ECR master all traffic goes through; created in the constructor and never
        /// replaced.
        /// </summary>
        private readonly ECRMaster master;

        /// <summary>
        /// Progress states a terminal may report; the display classes below map the library's own
        /// TransactionProcessingStatusField and PINEntryStatusField instead.
        /// </summary>
        public enum TransactionProgressStatusField
        {
            /// <summary>
            /// 'POS-terminal' may display that the transaction is ‘processing’.
            /// </summary>
            ProcessingStarted,

            /// <summary>
            /// 'POS-terminal' may display that the transaction is complete.
            /// </summary>
            ProcessingEnded,

            /// <summary>
            /// 'POS-terminal' may display that the transaction is being ‘authorised’.
            /// </summary>
            AuthorizationStarted,

            /// <summary>
            /// 'POS-terminal' may display that the transaction authorization is complete.
            /// </summary>
            AuthorizationEnded,

            /// <summary>
            /// 'POS-terminal' may display that the PIN entry was successful
            /// </summary>
            PinEntrySuccessful,

            /// <summary>
            /// 'POS-terminal' may display that the PIN entry was not successful and that it failed
            /// </summary>
            PinEntryFailed,

            /// <summary>
            /// 'POS-terminal' may display messages to support PIN entry, such as 'enter PIN' or 'incorrect PIN'.
            /// </summary>
            PinEntryInProgress,

            /// <summary>
            /// 'POS-terminal' may display receipt is printing.
            /// </summary>
            PrintingStarted,

            /// <summary>
            /// 'POS-terminal' may display printing has finished.
            /// </summary>
            PrintingEnded
        }

        /// <summary>
        /// Turns a transaction processing status into a display text; only three statuses have
        /// text, and all others yield an empty string, which is still raised as a display event.
        /// </summary>
        internal class TransactionProgressStatus : ITransactionProgressStatus
        {
            private readonly ECR_API.Message.TransactionProcessingStatusField statusField;
            internal TransactionProgressStatus(ECR_API.Message.TransactionProcessingStatusField statusField)
            {
                this.statusField = statusField;
            }

            /// <summary>
            /// Checks the three known statuses in turn and returns the first match's fixed text;
            /// any other value falls through to the empty string.
            /// </summary>
            public string  Message()
            {
                if (statusField == ECR_API.Message.TransactionProcessingStatusField.AuthorizationInProgress)
                {
                    return "OBRADA U TOKU...";
                }
                else if (statusField == ECR_API.Message.TransactionProcessingStatusField.AuthorizationHasBeenCompleted)
                {
                    return "OBRADA ZAVRŠENA";
                }
                else if (statusField == ECR_API.Message.TransactionProcessingStatusField.TransactionApproved)
                {
                    return "TRANSAKCIJA IZVRŠENA";
                }
                return "";
            }
        }

        /// <summary>
        /// PIN-entry counterpart of TransactionProgressStatus: successful entry, wrong PIN and PIN
        /// required map to fixed texts, and every other status maps to an empty string.
        /// </summary>
        internal class PinEnrtyStatus : ITransactionProgressStatus
        {
            private readonly ECR_API.Message.PINEntryStatusField statusField;
            internal PinEnrtyStatus(ECR_API.Message.PINEntryStatusField statusField)
            {
                this.statusField = statusField;
            }

            public string Message()
            {
                if (statusField == ECR_API.Message.PINEntryStatusField.PINEntryHasBeenSuccesfull)
                {
                    return "UNOS PIN-a USPEŠAN";
                }
                else if (statusField == ECR_API.Message.PINEntryStatusField.WrongPIN)
                {
                    return "POGREŠAN PIN";
                }
                else if (statusField == ECR_API.Message.PINEntryStatusField.PINEntryRequired)
                {
                    return "UNESITE PIN";
                }
                return "";
            }
        }


        /// <summary>
        /// Common shape of both display mappers, so OnDisplayMessageReceived can take either.
        /// </summary>
        internal interface ITransactionProgressStatus
        {
            string Message();
        }

        /// <summary>
        /// Carries each forwarded terminal message; subscribers check the concrete type themselves.
        /// </summary>
        public event ReceiveHandler MessageReceived;
        /// <summary>
        /// Carries display text strings derived from status messages.
        /// </summary>
        public event OnDisplayReceiveHandler DisplayMessageReceived;

        public Communicator(ITerminalConfiguration configuration)
        {
            Logger.Log.Debug("Creating ECRMaster implementation (SerialECRMaster) instance.");
            // The serial link opens on the configured port with fixed settings: 9600 baud, no
            // parity, 8 data bits, one stop bit and no handshake.
            this.master = new SerialECRMaster(new SerialMessageComposer(), new SerialMessageDecomposer(),
                new ECR_API.Communication.SerialCommunicationInterface(configuration.Port, 9600, Parity.None, 8, StopBits.One, Handshake.None));

            Logger.Log.Debug("Registering response and error handlers.");
            // Only messages from these registered callbacks reach MessageReceived.
            this.master.AdministrativeResponseMessageHandler += this.MasterOnAdministrativeResponseMessageHandler;
            this.master.AuthorisationResponseMessageHandler += this.MasterOnAuthorisationResponseMessageHandler;
            this.master.ErrorMessageHandler += this.MasterOnErrorMessageHandler;
            this.master.CardInsertMessageHandler += this.MasterOnCardInsertMessageHandler;
            this.master.CardRemovedMessageHandler += this.MasterOnCardRemovedMessageHandler;
            this.master.PINEntryEventMessageHandler += this.MasterOnPinEntryEventMessageHandler;
            this.master.RecordReadyEventMessageHandler += this.MasterOnRecordReadyEventMessageHandler;
            
            // Processing-status changes only produce display text and are not forwarded through
            // MessageReceived.
            master.TransactionProcessingStatusChangedEventMessageHandler += master_TransactionProcessingStatusChangedEventMessageHandler;
        }

        void master_TransactionProcessingStatusChangedEventMessageHandler(ECR_API.Message.P2E.TransactionProcessingStatusChangedEvent message)
        {
            Logger.Log.Info(string.Format("Communicator has received the master_TransactionProcessingStatusChangedEventMessageHandler message. {0}", message.TransactionStatus));
            OnDisplayMessageReceived(new TransactionProgressStatus(message.TransactionStatus));
        }

        public void Connect()
        {
            Logger.Log.Info("Connecting the communicator.");

            try
            {
                // ECRException maps to CommunicationException; anything else, including
                // non-library failures, maps to IngenicoBullException, with the original kept as
                // the inner exception.
                master.Connect();
            }
            catch (ECR_API.Exceptions.ECRException ex)
            {
                Logger.Log.Error("ECRException exception has been caught while trying to connect to the COM port.", ex);
                throw new CommunicationException("ECRException exception has been caught while trying to connect to the COM port.", ex);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Generic Exception has been caught while trying to connect to the COM port.", ex);
                throw new IngenicoBullException("Generic Exception has been caught while trying to connect to the COM port.", ex);
            }
        }

        public void Disconnect()
        {
            Logger.Log.Info("Disconnecting the communicator.");

            try
            {
                // Every failure is wrapped in IngenicoBullException, with the caught exception
                // kept as the inner exception.
                this.master.Disconnect();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Generic Exception exception has been caught while trying to disconnect from the COM port.", ex);
                throw new IngenicoBullException("Generic Exception exception has been caught while trying to disconnect from the COM port.", ex);
            }
        }

        public void Send(E2PMessage message)
        {
            Logger.Log.Info("Communicator sends the message.");

            try
            {
                // Catch order runs from most to least specific: timeout and communication errors
                // get their own wrappers before the general ECRException, and finally any other
                // exception.
                this.master.Send(message);
            }
            catch (ECR_API.Exceptions.ECRTimeoutException ex)
            {
                Logger.Log.Error("ECRTimeoutException exception has been caught while trying to send data to the COM port.", ex);
                throw new CommunicationTimeoutException("ECRTimeoutException exception has been caught while trying to send data to the COM port.", ex);
            }
            catch (ECR_API.Exceptions.ECRCommunicationException ex)
            {
                Logger.Log.Error("ECRCommunicationException exception has been caught while trying to send data to the COM port.", ex);
                throw new CommunicationErrorException("ECRCommunicationException exception has been caught while trying to send data to the COM port.", ex);
            }
            catch (ECR_API.Exceptions.ECRException ex)
            {
                Logger.Log.Error("ECRException exception has been caught while trying to send data to the COM port.", ex);
                throw new CommunicationException("ECRException exception has been caught while trying to send data to the COM port.", ex);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Generic Exception has been caught while trying to send data to the COM port.", ex);
                throw new IngenicoBullException("Generic Exception has been caught while trying to send data to the COM port.", ex);
            }
        }

        private void MasterOnAdministrativeResponseMessageHandler(ECR_API.Message.P2E.AdministrativeResponse message)
        {
            Logger.Log.Info("Communicator has received the AdministrativeResponse message.");
            // Forwarded unchanged; the active command decides whether it is the reply it waits
            // for.
            this.OnMessageReceived(message);
        }

        private void MasterOnAuthorisationResponseMessageHandler(ECR_API.Message.P2E.AuthorisationResponse message)
        {
            Logger.Log.Info("Communicator has received the AuthorisationResponse message.");
            this.OnMessageReceived(message);
        }

        private void MasterOnErrorMessageHandler(ECR_API.Message.P2E.Error message)
        {
            Logger.Log.Info("Communicator has received the Error message.");
            this.OnMessageReceived(message);
        }

        private void MasterOnCardInsertMessageHandler(ECR_API.Message.P2E.CardInsertEvent message)
        {
            Logger.Log.Info("Communicator has received the CardInsertEvent message.");
            // Card insertion and removal are forwarded like responses; the close-day and logout
            // commands log them as a wrong type and keep waiting.
            this.OnMessageReceived(message);
        }

        private void MasterOnCardRemovedMessageHandler(ECR_API.Message.P2E.CardRemovedEvent message)
        {
            Logger.Log.Info("Communicator has received the CardRemovedEvent message.");
            this.OnMessageReceived(message);
        }

        private void MasterOnPinEntryEventMessageHandler(ECR_API.Message.P2E.PINEntryEvent message)
        {
            Logger.Log.Info("Communicator has received the PINEntryEvent message. >> " +  message.PINEntryStatus);
            // PIN events go both ways: first to MessageReceived, then as display text.
            this.OnMessageReceived(message);
            OnDisplayMessageReceived(new PinEnrtyStatus(message.PINEntryStatus));
        }

        private void MasterOnRecordReadyEventMessageHandler(ECR_API.Message.P2E.RecordReadyEvent message)
        {
            Logger.Log.Info("Communicator has received the RecordReadyEvent message.");
            // The object's concrete runtime type is kept, which the close-day command's exact
            // matching on RecordDataSentinel and SalesTotalsCardTotals relies on.
            this.OnMessageReceived(message);
        }

        private void OnMessageReceived(ECR_API.Message.P2EMessage message)
        {
            Logger.Log.Debug("Invoking MessageReceived event.");
            // With no subscribers, the message is dropped without error.
            if (this.MessageReceived != null)
                this.MessageReceived(this, message);
        }

        private void OnDisplayMessageReceived(ITransactionProgressStatus progressStatus)
        {
            // The text is computed even when nobody listens, and may be empty for unmapped
            // statuses.
            var message = progressStatus.Message();
            Logger.Log.Debug("Invoking MessageReceived event. " + message);
            if (this.DisplayMessageReceived != null)
                this.DisplayMessageReceived(this, message);
        }
    }
}
