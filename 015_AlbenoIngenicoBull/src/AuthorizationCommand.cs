/*
 * Sends one authorization request to the payment terminal and blocks the caller until a reply
 * comes back through the communicator or the wait runs out. Callers run Initialize to subscribe to
 * the communicator, set values with AddParameter, then call Execute. Execute maps the parameters
 * to a request, sends it and waits on the synchronization manager. While the active flag is set,
 * CommunicatorOnMessageReceived turns an AuthorisationResponse into an AuthorizationResponse and
 * calls Set, or passes terminal errors to Throw. Afterwards callers read ResponseStatus and
 * ResponseValue, and terminal display texts are forwarded through OnDisplayMessageHandler.
 */
using System;
using System.Collections;
using System.Threading;
using ECR_API.Message;
using ECR_API.Message.E2P;
using ECR_API.Message.P2E;
using Albeno.Commons.Threading;

namespace Albeno.IngenicoBull
{
// ReSharper disable once InconsistentNaming
    internal class AuthorizationCommand : ICommand
    {
        #region Parameter names

        /// <summary>
        /// These names are the keys of the parameters table, and Execute unboxes each value to a
        /// fixed type. Terminal, source and sequence ids must be ushort, Amount and
        /// SecondaryAmountCashBack decimal, TransactionNumber uint and AuthorizationType an
        /// AuthorizationType value.
        /// </summary>
        public const string ParameterTerminalId = "TerminalId";
        public const string ParameterSourceId = "SourceId";
        public const string ParameterSequenceNumber = "SequenceNumber";
        public const string ParameterAuthorizationType = "AuthorizationType";
        public const string ParameterAmount = "Amount";
        public const string ParameterInstallments = "Installments";
        public const string ParameterAuthorizationCode = "AuthorizationCode";
        public const string ParameterTransactionNumber = "TransactionNumber";
        public const string ParameterAmountExponent = "AmountExponent";
        public const string ParameterAmountCurrency = "AmountCurrency";
        public const string ParameterPrimaryAccountNumber = "PrimaryAccountNumber";
        public const string ParameterExpiry = "Expiry";
        public const string CardDataSource = "CardDataSource";
        public const string ParameterSecondaryAmountCashBack = "SecondaryAmountCashBack";

        #endregion

        #region Members

        /// <summary>
        /// A Hashtable returns null for a missing key, so Execute finds out whether an optional
        /// parameter was given by testing for null.
        /// </summary>
        private readonly IDictionary parameters;
        private readonly IRequestFactory requestFactory;
        private readonly ICommunicator communicator;
        private readonly int timeout;
        /// <summary>
        /// Written by the receiving thread in CommunicatorOnMessageReceived, reset by Execute
        /// before sending, and read by callers through ResponseStatus after Execute returns.
        /// </summary>
        private CommandResponseStatusType responseStatus;
        private readonly SynchronizationManager synchronizationManager;
        private object responseValue;
        /// <summary>
        /// True only between the start of Execute and the end of its wait, or until one of its
        /// catch blocks runs; messages that arrive outside that window are ignored.
        /// </summary>
        private bool active;
        /// <summary>
        /// The constructor always overwrites these initial values from the configuration.
        /// </summary>
        private bool recipientPrintedByTerminal = true;
        private readonly int amountExponent = 2;
        private readonly uint amountCurrency = 941;
        public event OnDisplayMessageHandler OnDisplayMessageHandler;

        #endregion

        #region Constructor

        public AuthorizationCommand(IRequestFactory requestFactory,
            ICommunicator communicator, ITerminalConfiguration configuration)
        {
            parameters = new Hashtable();
            synchronizationManager = new SynchronizationManager(false);

            this.requestFactory = requestFactory;
            this.communicator = communicator;

            // Kept as the raw configured number; Execute multiplies it by 1000 before passing it
            // to Wait.
            timeout = configuration.AuthorizationTimeout;
            recipientPrintedByTerminal = configuration.RecipientPrintedByTerminal;
            amountExponent = configuration.AmountExponent;
            amountCurrency = configuration.AmountCurrency;
        }

        #endregion

        #region ICommand Members

        public void Initialize()
        {
            Logger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            // Each call adds one more subscription, so Initialize belongs before Execute. If it is
            // never called, replies never reach this command and every Execute ends with a Timeout
            // status.
            communicator.MessageReceived += CommunicatorOnMessageReceived;
            communicator.DisplayMessageReceived += communicator_DisplayMessageReceived; ;
        }

        private void OnDisplayMessageReceived(string message)
        {
            Logger.Log.Debug("Invoking MessageReceived event.");
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate being invoked.
            OnDisplayMessageHandler displaymessageHandler = OnDisplayMessageHandler;

            if (displaymessageHandler != null)
            {
                displaymessageHandler(this, message);
            }
        }

        public void communicator_DisplayMessageReceived(object sender, string message)
        {
            OnDisplayMessageReceived(message);
        }

        /// <summary>
        /// Adds a parameter to the command.
        /// </summary>
        public void AddParameter(string name, object value)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Setting parameter {0} to {1}", name, value);
            }

            // A repeated name replaces the earlier value. The value is stored boxed, so its
            // runtime type must match the cast Execute applies later; for example, an int terminal
            // id fails to unbox as ushort.
            parameters[name] = value;
        }

        /// <summary>
        /// Handles a p2e message.
        /// </summary>
        private void CommunicatorOnMessageReceived(object sender, P2EMessage message)
        {
            Logger.Log.Debug("Message has been received by AuthorizationCommand.");
            Logger.Log.Debug("Checking if the command is activated.");
            // Replies that arrive when no Execute is waiting are dropped rather than stored for
            // the next call.
            if (!active)
            {
                Logger.Log.Debug("AuthorizationCommand is not active. Aborting message handling.");
                return;
            }

             #region Errors

            // In case of errors, throws an exception using the synchronization manager.
            if (message.GetType() == typeof (Error))
            {
                Logger.Log.Warn(
                    "Error message has been received. Throwing an exception with the synchronization manager.");
                // After Throw, the handler goes on, but the exact-type check below returns at
                // once, because an Error is not an AuthorisationResponse.
                synchronizationManager.Throw(new ErrorResponseException(((Error) message).DisplayMessage));
            }

            #endregion

            #region Errors

            // GetType is compared for an exact match, so a subclass of AuthorisationResponse would
            // also be ignored here.
            if (message.GetType() != typeof (AuthorisationResponse))
            {
                Logger.Log.Debug("Wrong response type has been received. Aborting message handling.");
                return;
            }

            var authorisationResponse = message as AuthorisationResponse;
            var response = new AuthorizationResponse();

            #endregion

            #region Check for errors

            // A host communication error goes to Throw, but the handler does not return. Since
            // this flag is not one of the accepted flags, the status becomes Rejected and the
            // response is still converted and signalled below.
            if (authorisationResponse.TransactionFlag == TransactionFlagField.TerminalHostCommunicationError)
            {
                Logger.Log.Warn(
                    "AuthorisationResponse.TransactionFlag value was TerminalHostCommunicationError. Throwing an exception.");
                synchronizationManager.Throw(
                    new ServiceNotAvailableException("Terminal responded notifying status CommunicationProblem."));
            }

            // Only TransactionAccepted, TransactionAcceptedByAuthorisationCode and ForBiDi count
            // as success; any other flag value gives Rejected.
            if (
                (authorisationResponse.TransactionFlag != TransactionFlagField.TransactionAccepted)
                &&
                (authorisationResponse.TransactionFlag != TransactionFlagField.TransactionAcceptedByAuthorisationCode)
                &&
                (authorisationResponse.TransactionFlag != TransactionFlagField.ForBiDi)
                )
            {
                if (Logger.Log.IsWarnEnabled)
                {
                    Logger.Log.WarnFormat(
                        "AuthorisationResponse.TransactionFlag value was {0}. Setting ResponseStatus to Rejected.",
                        authorisationResponse.TransactionFlag);
                }
                responseStatus = CommandResponseStatusType.Rejected;
            }
            else
            {
                Logger.Log.Debug("Setting ResponseStatus to Success.");
                responseStatus = CommandResponseStatusType.Success;

                Logger.Log.Debug("Reading response into AuthorizationResponse object.");
            }

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Setting ResponseValue to {0}.", response);
            }

            // The converter always stamps the status chosen above onto the result, so
            // ResponseValue and ResponseStatus agree.
            response = AuthorizationResponseConverter.Convert(authorisationResponse, responseStatus);
            responseValue = response;

            #endregion

            Logger.Log.Debug("Receiving thread notifies the synchroinzation manager the operation is complete.");
            // Set releases the Wait in Execute; without it, Execute would block until the timeout
            // even though a reply arrived.
            synchronizationManager.Set();
        }

        /// <summary>
        /// Executes the Authorization command.
        /// The command will be blocked till the appropriate response arrives or the timeout expires.
        /// </summary>
        public void Execute()
        {
            Logger.Log.Debug("Executing AuthorizationCommand command.");

            try
            {
                #region Activating the command and sending the request to the POS

                Logger.Log.Debug("Activating command.");
                // The flag is raised before Send, so a reply that arrives immediately after
                // sending is not dropped by the check in the message handler.
                active = true;

                Logger.Log.Debug("Creating request.");

                // Creating request.
                TransactionTypeField transactionType = TransactionTypeField.Authorization;

                // Payment
                if (parameters[ParameterInstallments] != null)
                {
                    // Installment is only the starting choice; a matching AuthorizationType below
                    // replaces it. For example, Installments 6 with VoidLast gives Void, while
                    // Installments 6 with a type not listed below stays Installment.
                    transactionType = TransactionTypeField.Installment;
                }
                // AuthorizationType must be set. Unboxing a missing (null) entry to the enum
                // throws a NullReferenceException, which none of the catch blocks below handle, so
                // it reaches the caller.
                if ((AuthorizationType) parameters[ParameterAuthorizationType] == AuthorizationType.VoidLast)
                {
                    transactionType = TransactionTypeField.Void;
                }
                else if ((AuthorizationType) parameters[ParameterAuthorizationType] == AuthorizationType.Replenishment)
                {
                    transactionType = TransactionTypeField.LoyaltyAccumulation;
                }
                else if ((AuthorizationType) parameters[ParameterAuthorizationType] == AuthorizationType.Activate)
                {
                    transactionType = TransactionTypeField.LoyaltyObtent;
                }
				else if ((AuthorizationType)parameters[ParameterAuthorizationType] == AuthorizationType.CashBack) 
                {
                    transactionType = TransactionTypeField.CashBack;
                }
                else if ((AuthorizationType) parameters[ParameterAuthorizationType] == AuthorizationType.RetrievalTransactionData)
                {
                    transactionType = TransactionTypeField.PaymentWithIntercarConsultationParameter;
                }

                // The three ids are unboxed straight to ushort; a boxed value of any other numeric
                // type throws InvalidCastException here.
                var request = requestFactory.CreateAuthorisationRequest(
                    (ushort) parameters[ParameterTerminalId],
                    (ushort) parameters[ParameterSourceId],
                    (ushort) parameters[ParameterSequenceNumber],
                    transactionType,
                    recipientPrintedByTerminal);

                // Setting extra values.
                request.AmountExponent = amountExponent;
                // Exponent and currency come from the configuration for every request, whatever
                // parameters were added.
                request.AmountCurrency = amountCurrency;

                if (parameters[ParameterAmount] != null)
                {
                    // Turns the decimal amount into minor units using the configured exponent;
                    // with exponent 2, 12.34 becomes 1234, and 12.345 is cut down to
                    // 1234.
                    request.TransactionAmount1 = (ulong) ((decimal) parameters[ParameterAmount]*GetAmountScale());
                }

                if (parameters[ParameterSecondaryAmountCashBack] != null)
                {
                    // The cashback amount is scaled the same way as the main amount; a negative
                    // decimal cannot convert to ulong and throws OverflowException.
                    request.TransactionAmount2 = (ulong)((decimal)parameters[ParameterSecondaryAmountCashBack] * GetAmountScale());
                }

                if (parameters[ParameterInstallments] != null)
                {
                    // Installment info is sent only when an installment count was given; see
                    // GetInfo for the format.
                    request.Info = GetInfo();
                }

                if (parameters[ParameterAuthorizationCode] != null)
                {
                    request.AuthorisationCode = (string) parameters[ParameterAuthorizationCode];
                }


                if (parameters[ParameterTransactionNumber] !=null)
                {
                    // The stored value must be a boxed uint, or null, for this nullable unboxing
                    // to succeed.
                    request.TransactionNumber =(uint?) parameters[ParameterTransactionNumber];
                }
                
                if ((parameters[ParameterPrimaryAccountNumber] != null) && (parameters[ParameterExpiry] != null))
                {
                    // Account number and expiry are joined as "number=expiry" and sent only
                    // together; if just one of them is given, neither is sent and CardDataSource
                    // stays unset.
                    request.ISOTrack1 = string.Format("{0}={1}", parameters[ParameterPrimaryAccountNumber],
                                                      parameters[ParameterExpiry]);
                    request.CardDataSource = (CardDataSourceField) 'M';
                }

                // The results from a previous Execute are cleared before Send, so a run with no
                // reply reports Rejected with a null value and not the old result.
                responseStatus = CommandResponseStatusType.Rejected;
                responseValue = null;


                Logger.Log.Debug("Sending request.");

                // Handing the request over to the communicator for delivery.
                communicator.Send(request);

                // The timeout is scaled before the wait; a configured value of 90 gives Wait
                // 90000.
                Logger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                // Awaiting signalization.
                synchronizationManager.Wait(timeout*1000);

                // Lowering the flag after the wait makes any late reply for this request be
                // ignored.
                Logger.Log.Debug("Deactivating command.");
                // Deactivate the command.
                active = false;

                #endregion
            }
                #region Catches
            catch (CommunicationTimeoutException e)
            {
                Logger.Log.Error(
                    "CommunicationTimeoutException /CommandResponseStatusType.Timeout/ exception has been caught while trying to send data to the COM port.",
                    e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                responseStatus = CommandResponseStatusType.Timeout;
                // All communication failures are reported as Timeout and wrapped in
                // IngenicoBullApiException, with the original exception kept as the inner
                // exception.
                throw new IngenicoBullApiException(
                    "ECRTimeoutException exception (CommunicationTimeoutException) has been caught while trying to send data to the COM port.",
                    e);
            }
            catch (CommunicationErrorException e)
            {
               Logger.Log.Error(
                    "CommunicationErrorException /CommandResponseStatusType.Timeout/ exception has been caught while trying to send data to the COM port.",
                    e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                responseStatus = CommandResponseStatusType.Timeout;
                throw new IngenicoBullApiException(
                    "ECRTimeoutException exception (CommunicationErrorException) has been caught while trying to send data to the COM port.",
                    e);
            }
            catch (CommunicationException e)
            {
               Logger.Log.Error(
                    "CommunicationException /CommandResponseStatusType.Timeout/ exception has been caught while trying to send data to the COM port.",
                    e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                responseStatus = CommandResponseStatusType.Timeout;
                throw new IngenicoBullApiException(
                    "ECRTimeoutException exception (CommunicationException) has been caught while trying to send data to the COM port.",
                    e);
            }
            catch (IngenicoBullException e)
            {
                Logger.Log.Error(
                    "IngenicoBullException /CommandResponseStatusType.Timeout/ exception has been caught while trying to send data to the COM port.",
                    e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                responseStatus = CommandResponseStatusType.Timeout;
                throw new IngenicoBullApiException(
                    "ECRTimeoutException exception (IngenicoBullException) has been caught while trying to send data to the COM port.",
                    e);
            }
            catch (SynchronizationManagerTimeoutException e)
            {
                Logger.Log.Error(
                    "SynchronizationManagerException /SynchronizationManagerTimeoutException/ has been caught during the AuthorizationCommand execution.",
                    e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                // A wait timeout is not rethrown: Execute returns normally with status Timeout and
                // ResponseValue still null.
                responseStatus = CommandResponseStatusType.Timeout;
            }
            catch (SynchronizationManagerException e)
            {
                Logger.Log.Error(
                    "SynchronizationManagerException has been caught during the AuthorizationCommand execution.",
                    e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                Logger.Log.Warn("Rethrowing the inner, original exception.", e.InnerException);
                // Only the inner exception is rethrown, so callers see the exception type that was
                // passed to the synchronization manager and not its wrapper.
                throw e.InnerException;
            }

            #endregion

            // Reached only after a signalled wait or a swallowed wait timeout; every other path
            // leaves by an exception.
            Logger.Log.Debug("AuthorizationCommand execution has been finished.");
        }

        #endregion

        #region Property Members

        public CommandResponseStatusType ResponseStatus
        {
            // After Execute this holds Success or Rejected when a reply was handled, Rejected when
            // none was, and Timeout after a timeout or communication failure.
            get { return responseStatus; }
        }

        public object ResponseValue
        {
            // Holds an AuthorizationResponse once the handler has processed a reply; otherwise it
            // is null.
            get { return responseValue; }
        }

        #endregion

        #region Non-Public Members

        private string GetInfo()
        {
            // The d2 format pads the installment count to two digits, so 3 gives "IS03" and 12
            // gives "IS12". It needs an integral value; other types make string.Format throw
            // FormatException.
            return string.Format("IS{0:d2}", parameters[ParameterInstallments]);
        }

        /// <summary>
        /// Returns ten raised to the configured amount exponent.
        /// </summary>
        private decimal GetAmountScale()
        {
            // Ten raised to amountExponent by repeated multiplication, so exponent 2 gives 100 and
            // exponent 3 gives 1000. A zero or negative exponent skips the loop and gives 1.
            decimal scale = 1;
            for (int i = 0; i < amountExponent; i++)
            {
                scale *= 10;
            }
            return scale;
        }

        #endregion
    }
}
