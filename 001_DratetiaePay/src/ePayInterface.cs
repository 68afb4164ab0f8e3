/*
 * Wraps one ePayComm connection to the payment service and exposes it as typed commands. Nearly
 * every command follows one pattern: check that SetUp has run, validate the arguments, build a
 * request object, send it through _comm.SendAndReceive, and wrap either the reply or a
 * communication-failure response. A Stopwatch times each call for a trace log line.
 * Transaction-style replies also pass through Resolve, which can settle a pending confirm,
 * completion or voice authorisation by raising events to the ECR, sending follow-up commands and
 * resending the original request. Unsolicited messages from _comm are routed to the most specific
 * subscribed event, and CloseConnection and OpenConnection set _forceCloseSocket, which picks the
 * error code in every failure response.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Dratetia.ePay.Messages;
using Dratetia.ePay.Messages.Async;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay
{
    /// <summary>
    /// State is kept per instance: the connection, the settings it was built from and the logger
    /// sink. Log routing is the exception, because it goes through the static Logger, to which each
    /// instance subscribes in its constructor.
    /// </summary>
    public class ePayInterface
    {
        /// <summary>
        /// Internal so other classes in the assembly can log under the same source name. This class
        /// logs with _name, which holds the same text, except CloseConnection, which passes the
        /// literal.
        /// </summary>
        internal const string LOGGER_NAME = "ePayInterface";
        private const string _name = "ePayInterface";

        /// <summary>
        /// Created in SetUp and replaced on every later SetUp, and null before the first one. That
        /// is why CloseConnection, IsConnected and OpenConnection test it for null rather than
        /// checking IsSetUp.
        /// </summary>
        private ePayComm _comm;
        /// <summary>
        /// Set only in SetUp. Read by the three resolvers for their ResolveWaiting* and
        /// AllowResolvingDuringTransaction switches, and by the screen methods for VerboseLogging.
        /// </summary>
        private ePayInterfaceSettings _settings;
        /// <summary>
        /// Destination of every log entry forwarded by Logger_Logging; fixed at construction.
        /// </summary>
        private IePayLogger _logger;

        /// <summary>
        /// Fallback for unsolicited messages. It is raised for info, card reader and pin pad status
        /// messages only when their dedicated event has no subscriber. It is also raised for every
        /// other message type except amount-confirm requests, which never reach it.
        /// </summary>
        public event EventHandler<AsyncMessageEventArgs> AsyncMessageReceived;
        public event EventHandler<InfoMessageEventArgs> InfoMessageReceived;
        public event EventHandler<CardReaderStatusEventArgs> CardReaderStatusMessageReceived;
        public event EventHandler<PinPadStatusEventArgs> PinPadStatusMessageReceived;
        /// <summary>
        /// Raised synchronously when the terminal asks the ECR to confirm an amount. The handler
        /// fills ConfirmedAmount, CancelTransaction, CustomDataDictionary and AcquirerTid, and
        /// these values are sent straight back in the reply. With no subscriber the reply cancels
        /// the transaction.
        /// </summary>
        public event EventHandler<ConfirmAmountEventArgs> ConfirmAmount;
        /// <summary>
        /// Raised by ResolveWaitingConfirmCommand. The handler's ResolveWith decides whether the
        /// pending transaction is confirmed, rejected or left alone; confirming or rejecting is
        /// followed by a retry of the request.
        /// </summary>
        public event EventHandler<WaitingConfirmEventArgs> ResolveWaitingConfirm;
        /// <summary>
        /// Reports the outcome of a confirm or reject sent while resolving. Raised by both the
        /// confirm resolver and the completion resolver, with Error whenever the confirm reply's
        /// Confirmed flag is false.
        /// </summary>
        public event EventHandler<ResolvedWaitingConfirmDetailsEventArgs> ResolvedWaitingConfirmDetails;
        /// <summary>
        /// Raised by ResolveWaitingCompletionCommand. The handler chooses accept, reject or nothing
        /// and supplies ActualAmount, which must not be negative or the original response is
        /// returned.
        /// </summary>
        public event EventHandler<WaitingCompletionEventArgs> ResolveWaitingCompletion;
        /// <summary>
        /// Carries the completion reply, or a communication failure, back to the ECR, whose
        /// ResolveWith then chooses whether to confirm or reject that completion. Without a
        /// subscriber the flow stops right after the completion was sent.
        /// </summary>
        public event EventHandler<ResolvedWaitingCompletionDetailsEventArgs> ResolvedWaitingCompletionDetails;
        /// <summary>
        /// Raised by ResolveWaitingVoiceAuthorisationCommand. Choosing approve requires a non-blank
        /// ApprovalCode; otherwise the original response is returned.
        /// </summary>
        public event EventHandler<WaitingVoiceAuthorisationEventArgs> ResolveWaitingVoiceAuthorisation;
        /// <summary>
        /// Carries the voice authorisation reply and the EcrTag to the ECR, whose ResolveWith
        /// decides the follow-up confirm or reject.
        /// </summary>
        public event EventHandler<ResolvedWaitingVoiceAuthorisationDetailsEventArgs>
            ResolvedWaitingVoiceAuthorisationDetails;


        /// <summary>
        /// Guard tested by almost every public command. Only SetUp assigns it, always to true, and
        /// only after _comm has been built and hooked.
        /// </summary>
        public bool IsSetUp { get; private set; }


        /// <summary>
        /// Parameterless path: log entries go to an ePayConsoleLogger created here.
        /// </summary>
        [Obsolete("Logging method changed. In order to have logging other then console, use constructor that takes IePayLogger reference.")]
        public ePayInterface()
        {
            _logger = new ePayConsoleLogger();
            // Subscribing to the static Logger event sends log calls made anywhere through Logger
            // into this instance's _logger. Each constructed instance adds its own handler to that
            // shared event.
            Logger.Logging += Logger_Logging;
        }

        /// <summary>
        /// Preferred constructor: every forwarded log entry reaches the supplied IePayLogger.
        /// </summary>
        public ePayInterface(IePayLogger logger)
        {
            _logger = logger;
            Logger.Logging += Logger_Logging;
        }

        /// <summary>
        /// Adapter from the Logger.Logging signature to IePayLogger.OnLog; level, name, message and
        /// exception pass through unchanged.
        /// </summary>
        void Logger_Logging(LogLevel l, string name, string message, Exception e)
        {
            _logger.OnLog(l, name, message, e);
        }

        /// <summary>
        /// Must run before any command. Calling it again tears down the existing connection and
        /// builds a fresh one, so settings are changed by rebuilding rather than by altering a live
        /// ePayComm. A null settings argument throws on the first log line, before any field is
        /// touched.
        /// </summary>
        public void SetUp(ePayInterfaceSettings settings)
        {
            Logger.Info(_name, "Applying settings ... {0}", settings.ToString());
            // Stored before the connection is rebuilt; later Resolve and screen calls read these
            // values directly.
            _settings = settings;

            // remove previous handlers, rather just throw away old object
            if (_comm != null)
            {
                // Unhooked before Dispose, so messages the old connection still raises no longer
                // reach this instance's events.
                _comm.MessageReceived -= _comm_AsyncMessageReceived;
                _comm.Dispose();
                _comm = null;
            }

            // Every connection parameter comes from the settings; HoldConnectionOpen and
            // VerboseLogging are handed to ePayComm as given.
            _comm = new ePayComm(settings.IP, settings.Port, settings.Timeout, settings.ConnectTimeout, settings.HoldConnectionOpen, settings.VerboseLogging);
            // Attached before IsSetUp becomes true, so unsolicited messages are routed from the
            // moment commands are allowed.
            _comm.MessageReceived += _comm_AsyncMessageReceived;

            Logger.Info(_name, "Configured and ready for work.");
            // Set last, after the new connection and its handler are in place.
            IsSetUp = true;
        }

        /// <summary>
        /// Dispatches each unsolicited message by its runtime type. For info, card reader and pin
        /// pad status messages, the dedicated event wins, then AsyncMessageReceived, then a log
        /// line. Amount-confirm requests are answered at once, and any other type goes to
        /// AsyncMessageReceived or the log. Example: a pin pad status message with only
        /// AsyncMessageReceived subscribed arrives there as AsyncMessageEventArgs.
        /// </summary>
        private void _comm_AsyncMessageReceived(IePayAsnycMessage message)
        {
            if (message is ePayInfoMsg)
            {
                if (InfoMessageReceived != null)
                    InfoMessageReceived(this, new InfoMessageEventArgs(message as ePayInfoMsg));
                else if(AsyncMessageReceived != null)
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                else
                    Logger.Info(_name, "ePayInfoMsg received: {0}.", message as ePayInfoMsg);
            }
            else if (message is ePayCardReaderStatusMsg)
            {
                if (CardReaderStatusMessageReceived != null)
                    CardReaderStatusMessageReceived(this, new CardReaderStatusEventArgs(message as ePayCardReaderStatusMsg));
                else if (AsyncMessageReceived != null)
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                else
                    Logger.Info(_name, "ePayCRStatusMsg received: {0}.", message as ePayCardReaderStatusMsg);
            }
            else if (message is ePayPinPadStatusMsg)
            {
                if (PinPadStatusMessageReceived != null)
                    PinPadStatusMessageReceived(this, new PinPadStatusEventArgs(message as ePayPinPadStatusMsg));
                else if (AsyncMessageReceived != null)
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                else
                    Logger.Info(_name, "ePayPPStatusMsg received: {0}.", message as ePayPinPadStatusMsg);
            }
            else if (message is ePayConfirmAmountReq)
            {
                // Never offered to AsyncMessageReceived. RespondToConfirmAmountRequest always
                // sends a reply, cancelling when no handler is attached.
                RespondToConfirmAmountRequest(message as ePayConfirmAmountReq);
            }
            else
            {
                // Catch-all for message types not tested above.
                if (AsyncMessageReceived != null)
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                else
                    Logger.Info(_name, "IePayAsnycMessage received: {0}.", message);
            }
        }

        /// <summary>
        /// Builds and sends the reply to an amount-confirm request. The event args start at their
        /// defaults and the ECR handler may fill them. A handler exception or a negative
        /// ConfirmedAmount switches the reply to a cancel, but the reply is still sent. Example: a
        /// handler sets ConfirmedAmount to 1500 and returns; validation passes and the reply
        /// carries Amount 1500 with CancelTransaction as the handler left it.
        /// </summary>
        private void RespondToConfirmAmountRequest(ePayConfirmAmountReq req)
        {
            var eventArg = new ConfirmAmountEventArgs();
            eventArg.Request = req;

            // With no subscriber nobody can approve the amount, so the reply cancels the
            // transaction.
            if (ConfirmAmount == null)
            {
                Logger.Error(_name, "ePayConfirmAmountReq received but nobody is listening. Forcing transaction cancel. Request: {0}.", req);
                eventArg.CancelTransaction = true;
            }
            else
            {
                try
                {
                    ConfirmAmount(this, eventArg);
                    // Checked after the handler returns, so a negative amount is caught below
                    // exactly like a handler exception and forces a cancel.
                    ValidateAmount(eventArg.ConfirmedAmount);
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Exception occurred while ECR was preparing amount response. Forcing transaction cancel.",
                                 ex);
                    eventArg.CancelTransaction = true;
                }
            }

            // Timing starts after the handler has run, so the trace covers only building and
            // sending the reply.
            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                // TerminalName echoes the request's TerminalId, so the reply is addressed to the
                // terminal that asked.
                var rsp = new ConfirmAmountRsp
                {
                    TerminalName = req.TerminalId,
                    Amount = eventArg.ConfirmedAmount,
                    CancelTransaction = eventArg.CancelTransaction,
                    CustomData = eventArg.CustomDataDictionary,
    				AcquirerTid = eventArg.AcquirerTid
                };
                // Sent with Send, without waiting for an answer. A false return becomes an
                // exception, which is raised inside the message callback that called this method.
                if (!_comm.Send(rsp))
                    throw new Exception("Failed to send amount confirm response to ePay.");
            }
            finally
            {
                // Logged in finally, so the timing appears even when the send throws.
                Logger.Trace(_name, "Diagnostics: ePay.RespondToConfirmAmountRequest took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }
        }


        /// <summary>
        /// Legacy state query. The reply is first wrapped as ePayTransactionResponse so Resolve can
        /// act on a pending confirm, completion or voice authorisation. The resolved ActualResponse
        /// is then rewrapped as ePayCheckStateResponse.
        /// </summary>
        [Obsolete("Use new CheckTerminalState")]
        public ePayCheckStateResponse CheckState(string terminalName)
        {
            // Same guard as every command below: calling before SetUp throws a plain Exception
            // instead of returning a failure response.
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            // Created outside try and started inside it, so the finally can always read the
            // elapsed time.
            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new CheckStateReq
                {
                    TerminalName = terminalName,
                };

                IePayResponse rsp;
                // SendAndReceive returns false on a communication failure. The failure response
                // carries _forceCloseSocket, which reflects whether CloseConnection or
                // OpenConnection was the last connection call.
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayCheckStateResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayTransactionResponse(rsp);
                return new ePayCheckStateResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                // The finally logs elapsed time on every exit path, including the early
                // communication-failure return.
                Logger.Trace(_name, "Diagnostics: ePay.CheckState took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }


        /// <summary>
        /// Current state query. The reply is resolved like a transaction and then rebuilt from
        /// ActualResponse. If the request type implements ICheckStateReq, pending items are
        /// resolved even when AllowResolvingDuringTransaction is off.
        /// </summary>
        public ePayCheckTerminalStateResponse CheckTerminalState(string terminalName)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new TerminalCheckStateReq
                {
                    TerminalName = terminalName,
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayCheckTerminalStateResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayCheckTerminalStateResponse(rsp);
                return new ePayCheckTerminalStateResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.CheckTerminalState took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        
        /// <summary>
        /// Shared body for both detail queries. A null invoiceNumber leaves the request in its
        /// last-transaction form, and a value asks for that invoice. Uses a 30000 ms reply timeout
        /// and returns the reply without calling Resolve, so a pending confirm is reported rather
        /// than acted on.
        /// </summary>
        private ePayGetTransactionDetailsResponse GetTransactionDetails_Internal(string terminalName, int? invoiceNumber)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new GetTransactionDetailsReq
                          {
                              TerminalName = terminalName,
                              InvoiceNumber = invoiceNumber
                          };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp, 30000))
                    return ePayGetTransactionDetailsResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayGetTransactionDetailsResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetTransactionDetail took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }
        /// <summary>
        /// The int converts to int?, so this path always sends an invoice number.
        /// </summary>
        public ePayGetTransactionDetailsResponse GetTransactionDetails(string terminalName, int invoiceNumber)
        {
            return GetTransactionDetails_Internal(terminalName, invoiceNumber);
        }
        /// <summary>
        /// Null InvoiceNumber is the last-transaction form of the same request.
        /// </summary>
        public ePayGetTransactionDetailsResponse GetLastTransactionDetails(string terminalName)
        {
            return GetTransactionDetails_Internal(terminalName, null);
        }

        /// <summary>
        /// Sends the ECR authentication token, which is not validated. The reply is resolved and
        /// rewrapped like a transaction, so even this command can raise the resolution events.
        /// </summary>
        public ePayAuthenticateECRResponse AuthenticateECR(string terminalName, string authToken)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new ePayAuthenticateECRRequest
                {
                    TerminalName = terminalName,
                    AuthToken = authToken
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayAuthenticateECRResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayAuthenticateECRResponse(rsp);

                return new ePayAuthenticateECRResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.AuthorizeECR took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same TerminalReprintSlipReq as ReprintSlip, but with InvoiceNumber left unset. Shares
        /// the 120000 ms reply timeout and returns the print reply unresolved.
        /// </summary>
        public ePayPrintResponse ReprintLastSlip(string terminalName)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new TerminalReprintSlipReq
                {
                    TerminalName = terminalName
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp, 120000))
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayPrintResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ReprintLastSlip took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Reprints the slip of one invoice; the invoice number must be zero or greater, so a
        /// negative value throws before anything is sent.
        /// </summary>
        public ePayPrintResponse ReprintSlip(string terminalName, int invoiceNumber)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);
            

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new TerminalReprintSlipReq
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp, 120000))
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayPrintResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ReprintSlip took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Sends ECR-built ticket JSON for printing with a 60000 ms timeout. The JSON is passed
        /// through unchecked and the reply is returned unresolved.
        /// </summary>
        public ePayPrintResponse PrintCustomTicket(string terminalName, string json)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new TerminalPrintTicketReq
                {
                    TerminalName = terminalName, 
                    Json = json
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp, 60000))
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayPrintResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PrintTicket took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Sale with a cashback part. Terminal name, amount and payload are validated, and the
        /// optional strings are copied into the request unchanged. Communication failures go
        /// through transaction_ProperCommsFailure, so the result is always an
        /// ePayTransactionResponse.
        /// </summary>
        public ePayTransactionResponse PerformSaleWithCashback(string terminalName,
                                                               int amount,
                                                                int cashbackAmount,
                                                                string terminalLanguage = null,
                                                               string installments = null,
                                                               string customEcrPayload = null,
                                                               string restrictions = null,
                                                               string gracePeriod = null)
        {

            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);
            // Rejects a payload containing '|', which would split a field in the pipe-separated
            // messages.
            ValidateCustomEcrPayload(customEcrPayload);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new SaleWithCashbackReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    CashbackAmount = cashbackAmount,
                    TerminalLanguage = terminalLanguage,
                    Installments = installments,
                    Restrictions = restrictions,
                    CustomEcrPayload = customEcrPayload,
                    GracePeriod = gracePeriod
                };

                IePayResponse rsp;
                // Communication failure returns directly without Resolve, since there is no reply
                // to inspect.
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                // Resolve may replace the reply. If ePay reports a pending confirm, completion or
                // voice authorisation and the ECR chooses to settle it, the sale is sent again and
                // that retry's reply is returned instead.
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }



        /// <summary>
        /// Plain sale; the same flow as PerformSaleWithCashback without the cashback field.
        /// </summary>
        public ePayTransactionResponse PerformSale(string terminalName,
                                         int amount,
                                         string terminalLanguage = null,
                                         string installments = null,
                                         string customEcrPayload = null,
                                         string restrictions = null,
                                         string gracePeriod = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);
            ValidateCustomEcrPayload(customEcrPayload);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new SaleReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    Installments = installments,
                    Restrictions = restrictions,
                    CustomEcrPayload = customEcrPayload,
                    GracePeriod = gracePeriod
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Pre-authorisation carrying a PAN. Only the terminal name and amount are validated; the
        /// PAN and language go into the request unchanged.
        /// </summary>
        public ePayTransactionResponse PerformZalnoDexPreauth(string terminalName, int amount, string pan, string terminalLanguage)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);
        
            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new ZalnoDexPreAuthorizeReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    Pan = pan,
                    TerminalLanguage = terminalLanguage
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetZalnoDexPinBlock took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Amount-bearing Rbica request. The terminal name and amount are validated and
        /// customEcrPayload is copied as given.
        /// </summary>
        public ePayTransactionResponse PerformRbica(string terminalName,
                                        int amount,
                                        string terminalLanguage = null,
                                        string customEcrPayload = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new RbicaReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", stopwatch.ElapsedMilliseconds);

            }

        }

        /// <summary>
        /// Inquiry variant with no amount; only the terminal name is validated, and the reply is
        /// resolved like any transaction.
        /// </summary>
        public ePayTransactionResponse PerformRbicaInquiry(string terminalName,
                                string terminalLanguage = null,
                                string customEcrPayload = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new RbicaInquiryReq
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", stopwatch.ElapsedMilliseconds);

            }

        }

        /// <summary>
        /// Refund; originalRRN goes into OriginalReferenceNumber and may be left null.
        /// </summary>
        public ePayTransactionResponse PerformRefund(string terminalName,
                                         int amount,
                                         string terminalLanguage = null,
                                         string originalRRN = null,
                                         string customEcrPayload = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new RefundReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    OriginalReferenceNumber = originalRRN,
                    CustomEcrPayload = customEcrPayload
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformRefund took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Pre-authorisation. The completion method and the completion resolver both later need its
        /// invoice number, approval code and authorization sequence.
        /// </summary>
        public ePayTransactionResponse PerformPreAuthorization(string terminalName,
                                                               int amount,
                                                               string terminalLanguage = null,
                                                               string customEcrPayload = null,
                                                               string restrictions = null,
                                                               string gracePeriod = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new PreAuthorizeReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    Restrictions = restrictions,
                    CustomEcrPayload = customEcrPayload,
                    GracePeriod = gracePeriod
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformPreAuthorization took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Finishes or cancels a pre-authorisation: accept true completes it, false rejects it.
        /// Both amounts must be zero or more, and authorizedAmount goes into OriginalAmount.
        /// ResolveWaitingCompletionCommand builds the same CompletionReq from the terminal's
        /// completion data.
        /// </summary>
        public ePayTransactionResponse PerformPreAuthorizationCompletion(string terminalName,
                                                                         bool accept,
                                                                         int invoiceNumber,
                                                                         string approvalCode,
                                                                         string authorizationSequence,
                                                                         int authorizedAmount,
                                                                         int actualAmount,
                                                                        string terminalLangugage = null,
                                                                         string customEcrPayload = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(authorizedAmount);
            ValidateAmount(actualAmount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new CompletionReq
                {
                    TerminalName = terminalName,
                    Accept = accept,
                    InvoiceNumber = invoiceNumber,
                    ApprovalCode = approvalCode,
                    AuthorizationSequence = authorizationSequence,
                    OriginalAmount = authorizedAmount,
                    ActualAmount = actualAmount,
                    TerminalLanguage = terminalLangugage,
                    CustomEcrPayload = customEcrPayload
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformPreAuthorizationCompletion took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Completion referenced by original reference number instead of invoice data; only
        /// finalAmount is sent as an amount.
        /// </summary>
        public ePayTransactionResponse PerformCrossTerminalCompletion(string terminalName,
                                                                      int finalAmount,
                                                                      string originalRRN,
                                                                     string terminalLangugage = null
                                                                    )
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(finalAmount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new CTCompletionReq()
                {
                    TerminalName = terminalName,
                    FinalAmount = finalAmount,
                    TerminalLanguage = terminalLangugage,					
                    OriginalReferenceNumber = originalRRN
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformCrossTerminalCompletion took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Void of an invoice. Both amounts are validated and authorizedAmount is sent as
        /// OriginalAmount.
        /// </summary>
        public ePayTransactionResponse PerformVoid(string terminalName,
                                                   int invoiceNumber,
                                                   int authorizedAmount,
                                                   int actualAmount,
                                                   string terminalLanguage = null,
                                                   string customEcrPayload = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(authorizedAmount);
            ValidateAmount(actualAmount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new VoidReq
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber,
                    OriginalAmount = authorizedAmount,
                    ActualAmount = actualAmount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformVoid took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }


        /// <summary>
        /// Direct payment through a named acquirer. The terminal name and amount are checked, and
        /// acquirerId is copied as given.
        /// </summary>
        public ePayTransactionResponse PerformDirectPayment(string terminalName, string acquirerId, int amount, string terminalLanguage = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new DirectPaymentReq
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    AcquirerId = acquirerId,
                    TerminalLanguage = terminalLanguage
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(tr, req).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformDirectPayment took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Inquiry by direct payment identifier, returned without Resolve. On communication failure
        /// it passes false instead of _forceCloseSocket, so this failure does not depend on
        /// CloseConnection.
        /// </summary>
        public ePayDirectPaymentInquiryResponse PerformDirectPaymentInquiry(string terminalName, string dpUuid)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            
            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new DirectPaymentInquiryReq
                {
                    TerminalName = terminalName,
                    DirectPaymentUUID = dpUuid
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayDirectPaymentInquiryResponse.CommunicationFailure(false);

                return new ePayDirectPaymentInquiryResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformDirectPaymentInquiry took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Builds a failure reply by formatting a pipe-separated message and decoding it with
        /// Factory.Decode. The third field is -3 when the flag is set and -1 otherwise; for
        /// example, terminal T1 with the flag off gives 002|T1|-1|. The parameter shadows the
        /// property of the same name, and the only caller passes the property.
        /// </summary>
        IePayResponse CommsFailure(string terminalName, bool _forceCloseSocket)
        {
            var msg = string.Format("002|{0}|{1}|", terminalName, _forceCloseSocket ? -3 : -1);
            return Factory.Decode(msg);
        }

       
        /// <summary>
        /// Confirms a transaction that was not confirmed by ECR.
        /// If ECR has confirmed it then the command does nothing and returns success response.
        /// If ECR was offline during the transaction the ePay will attempt to contact acquirer bank
        /// and confirm the transaction if possible. ECR will receive AsyncMessageReceived with
        /// UnfinishedTransactionDetails in the message data.
        /// 
        /// Command returns ePayTransactionConfirmResponse.CommunicationFailure if communication 
        /// fails due to one of the reasons:
        ///     1. ECR disconnected during the transaction and did not re-establish the connection before 
        ///         the ePay has finished with the transaction.
        ///     2. Network issues with banks
        ///     
        /// TRANSACTION IS CONSIDERED TO BE CONFIRMED (ePay RESPONSE IS NOT IGNORED):
        ///     1. If requested transaction is already confirmed.
        ///     2. If communication with acquiring bank is not possible at the time and ECR confirms
        ///         the transaction with CONFIRM WAITING FOR APPROVAL flag individually.
        /// 
        /// TERMINAL STATE
        ///     If the transaction is approved by bank, after the confirm command the terminal will show
        ///     to cardholder that transaction was accepted.
        /// </summary>
        public ePayTransactionConfirmResponse ConfirmTransaction(string terminalName, int invoiceNumber)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);
            

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                // Confirm true is the only difference from RejectTransaction. The resolvers send
                // this same TrConfirmReq when settling a pending transaction.
                var req = new TrConfirmReq
                          {
                              TerminalName = terminalName,
                              InvoiceNumber = invoiceNumber,
                              Confirm = true
                          };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayTransactionConfirmResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayTransactionConfirmResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ConfirmTransaction took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Rejects a transaction that was not confirmed by ECR. This can only succeed when the bank
        /// has not yet contacted ePay and transaction is being executed by the card. If that is the case
        /// the terminal will be cancelled immediately and transaction rejected. The card will be left
        /// in the card reader until removed after command returns.
        /// 
        /// Command returns ePayTransactionRejectResponse.CommunicationFailure if communication 
        /// fails due to one of the reasons:
        ///     1. ECR disconnected during the transaction and did not re-establish the connection before 
        ///         the ePay has finished with the transaction.
        ///     2. Network issues with banks
        ///     
        /// 
        /// TERMINAL STATE
        ///     Transaction will be cancelled immediately, leaving the card in the card reader. From the 
        ///     cardholder point of view it appears as transaction failed.
        /// </summary>
        public ePayTransactionRejectResponse RejectTransaction(string terminalName, int invoiceNumber)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);
            
            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                // Same request as ConfirmTransaction with Confirm false.
                var req = new TrConfirmReq
                          {
                              TerminalName = terminalName,
                              InvoiceNumber = invoiceNumber,
                              Confirm = false
                          };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayTransactionRejectResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayTransactionRejectResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.RejectTransaction took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Performs the voice authorisation of single transaction.
        /// 
        /// Voice authorisation means that ECR, after receiving transaction result from ePay 
        /// with specific error, asks the cardholder 
        /// to call card issuer to approve the transaction. ECR may display a message with telephone
        /// number of the bank in question and ask the cardholder to call. Then cardholder informs
        /// ECR operator of the result of the voice authorisation with the approval code.
        /// 
        /// After voice authorisation has been completed ECR must inform that ePay either 
        /// that transaction was accepted or declined with this method,
        /// after which the ePay decides whether the transaction is accepted or not.
        /// 
        /// If transaction is not approved ECR may re-initiate the transaction or select another method of payment.
        /// If transaction is approved ePay will return approve ePayTransactionResult (similar to PerformSale).
        /// </summary>
        public ePayTransactionResponse VoiceAuthorisation(string terminalName, int invoiceNumber, bool approved, string approvalCode)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);
            // An approval code is required only when approving; a decline may pass null or blank.
            if (approved)
                ValidateApprovalCode(approvalCode);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var authReq = new VoiceAuthReq
                              {
                                  TerminalName = terminalName,
                                  InvoiceNumber = invoiceNumber,
                                  ApprovalCode = approvalCode,
                                  Approved = approved
                              };
                IePayResponse rsp;
                if (!_comm.SendAndReceive(authReq, out rsp))
                    return transaction_ProperCommsFailure();

                var tr = new ePayTransactionResponse(rsp);
                // Resolved with the VoiceAuthReq as the request to resend, so a settled pending
                // state leads to this voice authorisation being sent again.
                return new ePayTransactionResponse(Resolve(tr, authReq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.VoiceAuthorisation took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }


        /// <summary>
        /// Single card reader query with the default timeout. Only response codes 6 and 7 map to
        /// NotInserted and Inserted. A failed send, a reply of another type or any other code gives
        /// Unknown.
        /// </summary>
        public Dratetia.ePay.CardState GetCardState(string terminalName)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            // Built with property assignments instead of an initializer; the effect is the same.
            var req = new CRStateReq();
            req.TerminalName = terminalName;

            IePayResponse rsp;
            if (!_comm.SendAndReceive(req, out rsp))
                return Dratetia.ePay.CardState.Unknown;

            ePayCRStateRsp msg = rsp as ePayCRStateRsp;
            if (msg == null)
                return Dratetia.ePay.CardState.Unknown;

            if (msg.Response == 6) return Dratetia.ePay.CardState.NotInserted;
            if (msg.Response == 7) return Dratetia.ePay.CardState.Inserted;
            return Dratetia.ePay.CardState.Unknown;
        }

        /// <summary>
        /// Asks the terminal to block until the card is removed. A state reply maps as in
        /// GetCardState. If ePay answers with InvalidRequestType, it falls back to polling
        /// GetCardState about once a second until the stopwatch, started before the first request,
        /// reaches timeout. Example: with timeout 10000 and a first request that is refused after
        /// 3000 ms, roughly seven polls follow.
        /// </summary>
        public Dratetia.ePay.CardState WaitForCardToBeRemoved(string terminalName, int timeout, int? beepAfter = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            var req = new CRWaitForStatusReq();
            req.TerminalName = terminalName;
            req.Timeout = timeout;
            // A null beepAfter leaves the beep field unset in the request.
            req.BeepAfter = beepAfter;
            req.WaitForCardRemoved = true;

            IePayResponse rsp;
            // The reply timeout is the requested wait plus 20 * 1000. Example: a 30000 ms wait
            // gets a 50000 ms reply timeout, so the transport outlasts the terminal's own wait.
            if (!_comm.SendAndReceive(req, out rsp, timeout + 20 * 1000))
                return CardState.Unknown;

            ePayCRStateRsp stateRsp = rsp as ePayCRStateRsp;
            if (stateRsp != null)
            {
                if (stateRsp.Response == 6) return CardState.NotInserted;
                else if (stateRsp.Response == 7) return CardState.Inserted;
                else return CardState.Unknown; //odd
            }

            ePayErrorMsg errMsg = rsp as ePayErrorMsg;
            if (errMsg == null)
                return CardState.Unknown;

            // Only InvalidRequestType leads to polling; any other error ends the wait as Unknown.
            if (errMsg.Reason != ePayErrorMsg.ErrorReason.InvalidRequestType)
                return CardState.Unknown;

            //ok, treasury returned incorrect response code (because it was busy handling ePay.2 and not this one separately)
            //we will have to poll
            while (stopwatch.ElapsedMilliseconds < timeout)
            {
                // Each poll is a full SendAndReceive round trip, so polls are spaced by one second
                // plus that round trip.
                CardState st = GetCardState(terminalName);
                switch (st)
                {
                    // Card still present: sleep one second and poll again.
                    case CardState.Inserted: //still waiting
                        System.Threading.Thread.Sleep(1000);//1 sec
                        continue;
                    // Unknown and NotInserted both end the loop; NotInserted is the result this
                    // method is waiting for.
                    case CardState.Unknown:     //something odd is going on
                    default:
                        return st;
                }
            }

            // Time ran out while the card was still reported as inserted.
            return CardState.Inserted;
        }

        /// <summary>
        /// Mirror of WaitForCardToBeRemoved with WaitForCardRemoved false. Polling continues while
        /// the card is NotInserted, returns Inserted or Unknown as soon as either is seen, and
        /// returns NotInserted when time runs out.
        /// </summary>
        public Dratetia.ePay.CardState WaitForCardToBeInserted(string terminalName, int timeout, int? beepAfter = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            var req = new CRWaitForStatusReq();
            req.TerminalName = terminalName;
            req.Timeout = timeout;
            req.BeepAfter = beepAfter;
            req.WaitForCardRemoved = false;

            IePayResponse rsp;
            // Same 20 * 1000 margin over the requested wait as in WaitForCardToBeRemoved.
            if (!_comm.SendAndReceive(req, out rsp,  timeout+20*1000))
                return CardState.Unknown;


            ePayCRStateRsp stateRsp = rsp as ePayCRStateRsp;
            if (stateRsp != null)
            {
                if (stateRsp.Response == 6) return CardState.NotInserted;
                else if (stateRsp.Response == 7) return CardState.Inserted;
                else return CardState.Unknown; //odd
            }

            ePayErrorMsg errMsg = rsp as ePayErrorMsg;
            if (errMsg == null)
                return CardState.Unknown;

            // Only InvalidRequestType switches to polling; any other error returns Unknown.
            if (errMsg.Reason != ePayErrorMsg.ErrorReason.InvalidRequestType)
                return CardState.Unknown;

            //ok, treasury returned incorrect response code (because it was busy handling ePay.2 and not this one separately)
            //we will have to poll
            while (stopwatch.ElapsedMilliseconds < timeout)
            {
                CardState st = GetCardState(terminalName);
                switch (st)
                {
                    // No card yet: sleep one second and poll again.
                    case CardState.NotInserted: //still waiting
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    // Inserted falls through to default and is returned, as is Unknown.
                    case CardState.Unknown: //something odd is going on
                    default:
                        return st;
                }
            }

            // Time ran out without a card being seen.
            return CardState.NotInserted;
        }


        /// <summary>
        /// Synchronous screen command. The definition is serialised to JSON and sent under the
        /// given command id. With no definition timeout the reply timeout is -1; otherwise it is
        /// the definition's timeout plus 10000, so 30000 becomes 40000. A failed send becomes
        /// screen_ProperCommsFailure, and def must be non-null because def.ToJson runs first.
        /// </summary>
        private ePayScreenResponse ShowGenericScreen(string terminalName, ScreenDefinition def, string commandId, bool isIdleScreen = false)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var req = new ScreenReq
            {
                TerminalName = terminalName,
                CommandId = commandId,
                Json = def.ToJson(),
                IsIdle = isIdleScreen
            };

            // Dump is built only when VerboseLogging is on, since it is evaluated as a log
            // argument.
            if (_settings.VerboseLogging)
                Logger.Debug(_name, "Sending to screen:{0}{1}", Environment.NewLine, def.Dump());

            IePayResponse rsp;
            ePayScreenResponse ret = _comm.SendAndReceive(req, out rsp, def.Timeout == null ? -1 : def.Timeout+10000) ? new ePayScreenResponse(rsp) : screen_ProperCommsFailure();

            if(_settings.VerboseLogging)
                Logger.Debug(_name, "Sending to screen finished with: {0}", ret.ToString());

            return ret;            
        }

        /// <summary>
        /// Async twin of ShowGenericScreen. The request is the same, but the reply arrives through
        /// the callback given to SendAndRegisterAsync, with no reply timeout (an empty int?).
        /// asyncCb is checked up front, so a missing callback throws to the caller instead of
        /// inside the reply handling.
        /// </summary>
        private void ShowGenericScreenAsnyc(string terminalName, ScreenDefinition def, string commandId, Action<ePayScreenResponse> asyncCb, bool isIdleScreen = false)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            if (asyncCb == null)
                throw new ArgumentNullException("asyncCb");

            var req = new ScreenReq
            {
                TerminalName = terminalName,
                CommandId = commandId,
                Json = def.ToJson(),
                IsIdle = isIdleScreen
            };

            if (_settings.VerboseLogging)
                Logger.Debug(_name, "Sending to screen:{0}{1}", Environment.NewLine, def.Dump());

            // The lambda runs when ePayComm delivers the reply; verbose logging and the caller's
            // callback happen there, not in this method.
            _comm.SendAndRegisterAsync(req, x =>
            {
                // A null reply is treated as a communication failure, so asyncCb always receives a
                // response object.
                ePayScreenResponse ret = x == null ? screen_ProperCommsFailure() : new ePayScreenResponse(x);

                if (_settings.VerboseLogging)
                    Logger.Debug(_name, "Sending to screen finished with: {0}", ret.ToString());

                asyncCb(ret);
            }, new int?());
        }

        /// <summary>
        /// Picks the command id from the definition's runtime type: custom 090, designed 091, input
        /// 092, menu 093. Tests run in that order, so the first matching type wins. An unsupported
        /// type returns InvalidCommand without checking IsSetUp or contacting the terminal.
        /// </summary>
        public ePayScreenResponse ShowScreen(string terminalName, ScreenDefinition def, bool isIdleScreen = false)
        {
            if (def is CustomScreenDefinition) return ShowGenericScreen(terminalName, def, "090", isIdleScreen);
            if (def is DesignedScreenDefinition) return ShowGenericScreen(terminalName, def, "091", isIdleScreen);
            if (def is InputScreenDefinition) return ShowGenericScreen(terminalName, def, "092", isIdleScreen);
            if (def is MenuScreenDefinition) return ShowGenericScreen(terminalName, def, "093", isIdleScreen);
            return ePayScreenResponse.InvalidCommand;
        }

        /// <summary>
        /// Same mapping as ShowScreen. Because this method returns nothing, an unsupported type
        /// throws ArgumentException instead of returning InvalidCommand.
        /// </summary>
        public void ShowScreenAsync(string terminalName, ScreenDefinition def, Action<ePayScreenResponse> asnycCb, bool isIdleScreen = false)
        {
            if (def is CustomScreenDefinition) ShowGenericScreenAsnyc(terminalName, def, "090", asnycCb, isIdleScreen);
            else if (def is DesignedScreenDefinition) ShowGenericScreenAsnyc(terminalName, def, "091", asnycCb, isIdleScreen);
            else if (def is InputScreenDefinition) ShowGenericScreenAsnyc(terminalName, def, "092", asnycCb, isIdleScreen);
            else if (def is MenuScreenDefinition) ShowGenericScreenAsnyc(terminalName, def, "093", asnycCb, isIdleScreen);
            else throw new ArgumentException("Screen definition not supported.");
        }

        /// <summary>
        /// Displays a web HTML screen on the pinpad.
        /// Command sends the '090' command.
        /// 
        /// ScreenElements are allowed to be mixed with header and menu item lines. ePay will sort them by page
        /// number and treat empty lines as custom screen elements (menu items are skipped).
        /// 
        /// Every different page must have its own screen element. Screen element line positions are
        /// relative to the pinpad screen and not to the web page shown on the pinpad.
        /// 
        /// Printing is also possible before the screen has been displayed. In this case ECR must provide
        /// an ECR ticket as json. All images and web pages referenced within the json must be already
        /// stored on treasury local storage or otherwise accessible by ePay via http.
        /// </summary>
        /// <returns>ePayScreenResponse</returns>
        public ePayScreenResponse ShowCustomScreen(string terminalName, CustomScreenDefinition def, bool isIdleScreen = false)
        {
            // Routed through ShowScreen, which selects 090 for this type.
            return ShowScreen(terminalName, def, isIdleScreen);
        }

        /// <summary>
        /// Displays an idle screen. Calling this method is equivalent to 
        /// calling ShowCustomScreen and setting isIdleScreen to true.
        /// See ShowCustomScreen for more details.
        /// </summary>
        public ePayScreenResponse ShowIdleScreen(string terminalName, CustomScreenDefinition def)
        {
            // Bypasses ShowScreen and always sends command 090 with isIdleScreen true.
            return ShowGenericScreen(terminalName, def, "090", true);
        }

        /// <summary>
        /// Displays a web HTML screen on the pinpad.
        /// Command sends the '091' command.
        /// 
        /// ScreenElements are allowed to be mixed with header and menu item lines. ePay will sort them by page
        /// number and treat empty lines as custom screen elements (menu items are skipped).
        /// 
        /// Every different page must have its own screen element. Screen element line positions are
        /// relative to the pinpad screen and not to the web page shown on the pinpad.
        /// 
        /// Printing is also possible before the screen has been displayed. In this case ECR must provide
        /// an ECR ticket as json. All images and web pages referenced within the json must be already
        /// stored on treasury local storage or otherwise accessible by ePay via http.
        /// </summary>
        /// <returns>ePayScreenResponse</returns>
        public ePayScreenResponse ShowDesignedScreen(string terminalName, DesignedScreenDefinition def, bool isIdleScreen = false)
        {
            // Routed through ShowScreen, which selects 091 for this type.
            return ShowScreen(terminalName, def, isIdleScreen);
        }

        /// <summary>
        /// Displays a web HTML screen on the pinpad.
        /// Command sends the '092' command.
        /// 
        /// As well as screen element line, input field positions are also relative to the pinpad screen
        /// and not to the web page. Every input field must be between some HTML element so it can be
        /// identified by the cursor position.
        /// 
        /// ePay is very limited when it comes to data input from the pinpad. It can only input alpha-numeric
        /// characters and slash. It can not input currency, date or pin code keyboards. This is why
        /// in most cases this method will not be used.
        /// 
        /// Printing is also possible before the screen has been displayed. In this case ECR must provide
        /// an ECR ticket as json. All images and web pages referenced within the json must be already
        /// stored on treasury local storage or otherwise accessible by ePay via http.
        /// </summary>
        /// <returns>ePayScreenResponse</returns>
        public ePayScreenResponse ShowInputScreen(string terminalName, InputScreenDefinition def, bool isIdleScreen = false)
        {
            // Routed through ShowScreen, which selects 092 for this type.
            return ShowScreen(terminalName, def, isIdleScreen);
        }

        /// <summary>
        /// Displays a web HTML screen on the pinpad.
        /// Command sends the '093' command.
        /// 
        /// ePay will attempt to sort all menu items if possible but columns must be kept in mind. 
        /// For example if 9 options are given, and all have no hotkey defined, in columns, ePay
        /// will not change the order of the entries as these appear logical and equally spacing between.
        /// If however hotkeys are defined then ePay will sort the menu options into rows.
        /// Menu entries are limited by various screen dimensions.
        /// If non English special characters are used, menu entry length is limited to 15 characters.
        /// If using ASCII characters menu entry length is limited to 21 characters.
        /// Special sequences take 1 character: ASCII(1), ù(3), ò(4). Example:
        ///     H1 - ASCII : maximum 20 characters can be displayed
        ///     H2 - special sequence: contains 20 characters, 33% less then the maximum length. 
        ///          Information is still sent to ePay therefore can be read from the Async.
        /// If more menu entries are provided then the screen can display, ePay adds 'pagination'.
        /// Pagination screen units are counted from 0.
        /// 
        /// Printing is also possible before the screen has been displayed. In this case ECR must provide
        /// an ECR ticket as json. All images and web pages referenced within the json must be already
        /// stored on treasury local storage or otherwise accessible by ePay via http.
        /// </summary>
        /// <returns>ePayScreenResponse</returns>
        public ePayScreenResponse ShowMenuScreen(string terminalName, MenuScreenDefinition def, bool isIdleScreen = false)
        {
            // Routed through ShowScreen, which selects 093 for this type.
            return ShowScreen(terminalName, def, isIdleScreen);
        }


        /// <summary>
        /// Runs three resolvers in a fixed order: confirm, completion, voice authorisation. Each
        /// takes the previous one's output, so if the confirm resolver retries and the retry
        /// reports a pending completion, the completion resolver handles that newer reply. Each
        /// resolver returns its input unchanged unless its own error reason is present and the
        /// settings and handlers allow acting on it.
        /// </summary>
        private ePayResponseBaseEx Resolve(ePayResponseBaseEx trRsp, IePayRequest req)
        {
            trRsp = ResolveWaitingConfirmCommand(trRsp, req);
            trRsp = ResolveWaitingCompletionCommand(trRsp, req);
            trRsp = ResolveWaitingVoiceAuthorisationCommand(trRsp, req);
            return trRsp;
        }

        /// <summary>
        /// Handles the WaitingConfirmCommand error. In order it requires an error with that reason,
        /// ResolveWaitingConfirmation on, resolving allowed for this request, confirm data present
        /// and a handler attached; any failed check returns the original response. It then asks the
        /// ECR, sends TrConfirmReq, reports through ResolvedWaitingConfirmDetails and, on success,
        /// resends the original request once.
        /// </summary>
        private ePayResponseBaseEx ResolveWaitingConfirmCommand(ePayResponseBaseEx transactionResponse, IePayRequest originalRequest)
        {
            if (!transactionResponse.HasErrorOccured)
                return transactionResponse;

            if (transactionResponse.ErrorMessage.Reason != ePayErrorMsg.ErrorReason.WaitingConfirmCommand)
                return transactionResponse;

            if (!_settings.ResolveWaitingConfirmation)
            {
                Logger.Debug(_name, "Waiting confirm detected, but resolving is not allowed.");
                return transactionResponse;
            }

            // Requests implementing ICheckStateReq count as outside a transaction; everything else
            // needs AllowResolvingDuringTransaction. Example: a sale with the switch off returns
            // the error as is, while a check-state request proceeds.
            if (!_settings.AllowResolvingDuringTransaction &&
                !(originalRequest is ICheckStateReq))
            {
                Logger.Debug(_name, "Waiting confirm detected, but resolving during transaction is not allowed.");
                return transactionResponse;
            }

            // Without confirm data there is no invoice number to confirm or reject.
            if (transactionResponse.ErrorMessage.ConfirmData == null)
            {
                Logger.Warning(_name, "ePay is waiting confirm command, but data required for confirm is not specified. Can not resolve. Returning original response.");
                return transactionResponse;
            }

            Logger.Warning(_name, "ePay is waiting confirm command for invoice number {0}. Asking ECR what to do with this.", transactionResponse.ErrorMessage.ConfirmData.InvoiceNumber);
            if (ResolveWaitingConfirm == null)
            {
                Logger.Info(_name, "Nobody is listening to WaitingConfirmCommandReceived. Returning original response.");
                return transactionResponse;
            }

            // InTheMiddleOfTransaction uses the same ICheckStateReq test as the permission check
            // above, so handlers see the same distinction.
            var ev = new WaitingConfirmEventArgs
            {
                TerminalName = originalRequest.TerminalName,
                InvoiceNumber = transactionResponse.ErrorMessage.ConfirmData.InvoiceNumber,
                InTheMiddleOfTransaction = !(originalRequest is ICheckStateReq),
                UnfinishedTransactionDetail = transactionResponse.ErrorMessage.UnfinishedTransactionDetail
        };
            // A throwing handler is logged and handled like DoNothing, returning the original
            // response.
            try
            {
                ResolveWaitingConfirm(this, ev);
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with unconfirmed transaction. Returning original response.", ex);
                return transactionResponse;
            }

            // Only the two retry actions continue; DoNothing and any unknown value return the
            // original response.
            switch (ev.ResolveWith)
            {
                case WaitingConfirmEventArgs.ResolvingAction.DoNothing:
                    Logger.Info(_name, "ECR decided to do nothing regarding unfinished transaction. Returning original response.");
                    return transactionResponse;
                case WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry:
                    Logger.Info(_name, "ECR decided confirm unfinished transaction and to retry the transaction.");
                    break;
                case WaitingConfirmEventArgs.ResolvingAction.RejectTransactionAndRetry:
                    Logger.Info(_name, "ECR decided reject unfinished transaction and to retry the transaction.");
                    break;
                default:
                    Logger.Warning(_name, "ECR returned unsupported action regarding unfinished transaction. Returning original response.");
                    return transactionResponse;
            }

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                // Confirm is true only for ConfirmTransactionAndRetry. RejectTransactionAndRetry
                // sends the same request with Confirm false.
                var trConfirmReq = new TrConfirmReq
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = transactionResponse.ErrorMessage.ConfirmData.InvoiceNumber,
                    Confirm = (ev.ResolveWith == WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry)
                };
                IePayResponse confirmRejectRsp;
                // If the confirm or reject cannot be sent, the ECR is not told and the original
                // response comes back.
                if (!_comm.SendAndReceive(trConfirmReq, out confirmRejectRsp))
                {
                    Logger.Warning(_name,
                                   "Failed to send confirm/reject command to ePay. Returning original response.");
                    return transactionResponse;
                }
                // A reply that is not an ePayTrConfirmRsp, such as an error message, means the
                // pending transaction was not settled.
                var confirmRejectTransactionResponse = confirmRejectRsp as ePayTrConfirmRsp;
                if (confirmRejectTransactionResponse == null)
                {
                    Logger.Warning(_name,
                                   "Unfinished transaction still not confirmed/rejected. Returning original response.");
                    return transactionResponse;
                }

                if (ResolvedWaitingConfirmDetails == null)
                {
                    Logger.Info(_name, "Nobody is listening to ResolvedWaitingConfirmDetails. Can not inform ECR.");
                }
                else
                {
                    // Result is Error when the reply's Confirmed flag is false, otherwise
                    // Confirmed or Rejected according to the chosen action. Example:
                    // RejectTransactionAndRetry with Confirmed true reports Rejected. EcrTag is
                    // copied from the first event to this one.
                    var eargs =
                        new ResolvedWaitingConfirmDetailsEventArgs
                        {
                            TerminalName = trConfirmReq.TerminalName,
                            InvoiceNumber = trConfirmReq.InvoiceNumber,
                            EcrTag = ev.EcrTag,
                            Result =
                                !confirmRejectTransactionResponse.Confirmed
                                    ? ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Error
                                    : (ev.ResolveWith ==
                                       WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry
                                           ? ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Confirmed
                                           : ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Rejected)
                        };
                    // Not wrapped in try/catch, unlike the first handler call, so an exception
                    // here passes through the finally below and out of Resolve.
                    ResolvedWaitingConfirmDetails(this, eargs);
                }

                // Confirmed false for either action stops here, after the ECR has already been
                // told Error.
                if (!confirmRejectTransactionResponse.Confirmed)
                {
                    Logger.Warning(_name,
                                   "Unfinished transaction still not confirmed/rejected. Returning original response.");
                    return transactionResponse;
                }
            }
            finally
            {
                Logger.Trace(_name,
                             "Diagnostics: ePay.SolveWaitingConfirmCommand (Confirm/Reject) took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }

            if (ev.ResolveWith == WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry)
                Logger.Info(_name, "Unfinished transaction confirmed. Retrying original request.");
            else
                Logger.Info(_name, "Unfinished transaction rejected. Retrying original request.");

            // The same stopwatch is reset so the retry is timed separately from the confirm step.
            stopwatch.Reset();
            try
            {
                stopwatch.Start();
                IePayResponse trRsp;
                // The retry is sent exactly once and its reply is not re-examined by this
                // resolver; a failure gives transaction_ProperCommsFailure.
                if (!_comm.SendAndReceive(originalRequest, out trRsp))
                    return transaction_ProperCommsFailure();

                // Wrapped as the base ePayResponseBaseEx; callers rebuild their own type from
                // ActualResponse.
                return new ePayResponseBaseEx(trRsp);
            }
            finally
            {
                Logger.Trace(_name,
                             "Diagnostics: ePay.SolveWaitingConfirmCommand (Original request) took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Handles the WaitingCompletionTransaction error in two ECR rounds. First the ECR decides
        /// whether to accept or reject the pending pre-authorisation and gives the actual amount,
        /// and a CompletionReq is sent. Then the ECR sees the completion reply and decides whether
        /// to confirm or reject that completion with TrConfirmReq. The original request is resent
        /// only after a confirm reply with Confirmed true; the guards before the first event match
        /// the confirm resolver's, using ResolveWaitingCompletion and CompletionData.
        /// </summary>
        private ePayResponseBaseEx ResolveWaitingCompletionCommand(ePayResponseBaseEx originalTransactionResponse,
                                                             IePayRequest originalRequest)
        {
            if (!originalTransactionResponse.HasErrorOccured)
                return originalTransactionResponse;

            if (originalTransactionResponse.ErrorMessage.Reason != ePayErrorMsg.ErrorReason.WaitingCompletionTransaction)
                return originalTransactionResponse;

            if (!_settings.ResolveWaitingCompletion)
            {
                Logger.Debug(_name, "Waiting completion detected, but resolving is not allowed.");
                return originalTransactionResponse;
            }

            if (!_settings.AllowResolvingDuringTransaction &&
                !(originalRequest is ICheckStateReq))
            {
                Logger.Debug(_name, "Waiting completion detected, but resolving during transaction is not allowed.");
                return originalTransactionResponse;
            }

            if (originalTransactionResponse.ErrorMessage.CompletionData == null)
            {
                Logger.Warning(_name, "ePay is waiting completion command, but completion data is not specified. Can not resolve. Returning original response.");
                return originalTransactionResponse;
            }

            Logger.Warning(_name, "ePay is waiting pre-authorization completion command for invoice number {0}. Asking ECR what to do with this.", originalTransactionResponse.ErrorMessage.CompletionData.InvoiceNumber);
            if (ResolveWaitingCompletion == null)
            {
                Logger.Info(_name, "Nobody is listening to WaitingCompletionCommandReceived. Returning original response.");
                return originalTransactionResponse;
            }

            // Prefilled from the terminal's completion data. ResolveWith starts at DoNothing, so a
            // handler that sets nothing changes nothing.
            var ev = new WaitingCompletionEventArgs
            {
                ResolveWith = WaitingCompletionEventArgs.ResolvingAction.DoNothing,
                TerminalName = originalRequest.TerminalName,
                InvoiceNumber = originalTransactionResponse.ErrorMessage.CompletionData.InvoiceNumber,
                ResolvingDataPresent = originalTransactionResponse.ErrorMessage.CompletionData.DataPresent,
                ApprovalCode = originalTransactionResponse.ErrorMessage.CompletionData.ApprovalCode,
                AuthorizationSequence = originalTransactionResponse.ErrorMessage.CompletionData.AuthorizationSequence,
                AuthorizedAmount = originalTransactionResponse.ErrorMessage.CompletionData.Amount,
                InTheMiddleOfTransaction = !(originalRequest is ICheckStateReq),
                UnfinishedTransactionDetail = originalTransactionResponse.ErrorMessage.UnfinishedTransactionDetail
            };
            try
            {
                ResolveWaitingCompletion(this, ev);
                // Checked inside the try, so a negative ActualAmount is handled like a handler
                // exception. Example: -1 returns the original response without sending anything.
                ValidateAmount(ev.ActualAmount);
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with transaction waiting completion. Returning original response.", ex);
                return originalTransactionResponse;
            }


            // Only accept or reject continue; DoNothing and unknown values return the original
            // response.
            switch (ev.ResolveWith)
            {
                case WaitingCompletionEventArgs.ResolvingAction.DoNothing:
                    Logger.Info(_name, "ECR decided to do nothing regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
                case WaitingCompletionEventArgs.ResolvingAction.AcceptTransactionAndRetry:
                    Logger.Info(_name, "ECR decided accept unfinished transaction and to retry the transaction.");
                    break;
                case WaitingCompletionEventArgs.ResolvingAction.RejectTransactionAndRetry:
                    Logger.Info(_name, "ECR decided reject unfinished transaction and to retry the transaction.");
                    break;
                default:
                    Logger.Warning(_name, "ECR returned unsupported action regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
            }


            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                // Filled from the event args after the handler ran, not from the error data
                // directly. A null AuthorizedAmount is sent as 0 and the language is left null.
                var completionReq = new CompletionReq
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = ev.InvoiceNumber,
                    TerminalLanguage = null,
                    Accept = (ev.ResolveWith == WaitingCompletionEventArgs.ResolvingAction.AcceptTransactionAndRetry),
                    ApprovalCode = ev.ApprovalCode,
                    AuthorizationSequence = ev.AuthorizationSequence,
					OriginalAmount = ev.AuthorizedAmount ?? 0,
                    ActualAmount = ev.ActualAmount
                };
                IePayResponse completeRejectRsp;
                ePayTransactionResponse completionTrRsp;
                // A failed send is not an early exit: the failure response is still handed to the
                // ECR in the next event.
                if (!_comm.SendAndReceive(completionReq, out completeRejectRsp))
                {
                    Logger.Warning(_name,
                                   "Failed to send completion command to ePay.");
                    completionTrRsp = transaction_ProperCommsFailure();
                }
                else
                {
                    completionTrRsp = new ePayTransactionResponse(completeRejectRsp);
                }

                // Without a listener the flow ends with the original response, although the
                // completion has already been sent.
                if (ResolvedWaitingCompletionDetails == null)
                {
                    Logger.Warning(_name, "Nobody is listening to ResolvedCompletionDetailsReceived. Returning original response.");
                    return originalTransactionResponse;
                }

                var eargs = new ResolvedWaitingCompletionDetailsEventArgs
                {
                    TerminalName = completionReq.TerminalName,
                    PreauthInvoiceNumber = completionReq.InvoiceNumber,
                    CompletionResponse = completionTrRsp,
                    EcrTag = ev.EcrTag
                };

                // A throwing handler ends the flow with the original response; the completion
                // already sent stays as it is.
                try
                {
                    ResolvedWaitingCompletionDetails(this, eargs);
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with completion transaction. Returning original response.", ex);
                    return originalTransactionResponse;
                }

                // An erroneous completion reply ends the flow, after the ECR has seen it.
                if (completionTrRsp.HasErrorOccured)
                {
                    Logger.Info(_name, "ECR was informed of the error that has occurred. Returning original response.");
                    return originalTransactionResponse;
                }
                // Only Confirm or Reject continue; any other value leaves the completion
                // unconfirmed and returns the original response.
                if (eargs.ResolveWith != ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Confirm &&
                    eargs.ResolveWith != ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Reject)
                {
                    Logger.Info(_name, "ECR decided to do nothing after completion transaction details were sent to it. Returning original response.");
                    return originalTransactionResponse;
                }

                // Confirms or rejects the completion transaction itself, using the invoice number
                // from the completion reply rather than the pre-authorisation's invoice number.
                var trConfirmReq = new TrConfirmReq
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = completionTrRsp.TransactionDetails.InvoiceNumber,
                    Confirm = (eargs.ResolveWith == ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Confirm)
                };
                IePayResponse confirmRejectRsp;
                if (!_comm.SendAndReceive(trConfirmReq, out confirmRejectRsp))
                {
                    Logger.Warning(_name,
                                   "Failed to send confirm/reject command for completion transaction we have sent to ePay. Returning original response.");
                    return originalTransactionResponse;
                }
                // Any reply type other than ePayTrConfirmRsp means the completion was not settled.
                var confirmRejectTransactionResponse = confirmRejectRsp as ePayTrConfirmRsp;
                if (confirmRejectTransactionResponse == null)
                {
                    Logger.Warning(_name,
                                   "Completion transaction is not confirmed/rejected. Returning original response.");
                    return originalTransactionResponse;
                }

                // Reuses ResolvedWaitingConfirmDetails to report this confirm or reject, with
                // EcrTag taken from the second event.
                if (ResolvedWaitingConfirmDetails == null)
                {
                    Logger.Info(_name, "Nobody is listening to ResolvedWaitingConfirmDetails. Can not inform ECR.");
                }
                else
                {
                    var eargs2 = new ResolvedWaitingConfirmDetailsEventArgs
                    {
                        TerminalName = trConfirmReq.TerminalName,
                        InvoiceNumber = trConfirmReq.InvoiceNumber,
                        EcrTag = eargs.EcrTag,
                        Result =
                            !confirmRejectTransactionResponse.Confirmed
                                ? ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Error
                                : (eargs.ResolveWith ==
                                    ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Confirm
                                       ? ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Confirmed
                                       : ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Rejected)
                    };
                    ResolvedWaitingConfirmDetails(this, eargs2);
                }

                // Confirmed false for either choice stops the flow before the retry.
                if (!confirmRejectTransactionResponse.Confirmed)
                {
                    Logger.Warning(_name, "Completion transaction still not confirmed/rejected. Returning original response.");
                    return originalTransactionResponse;
                }

            }
            finally
            {
                Logger.Trace(_name,
                             "Diagnostics: ePay.SolveWaitingCompletionCommand (Accept/Reject) took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }

            if (ev.ResolveWith == WaitingCompletionEventArgs.ResolvingAction.AcceptTransactionAndRetry)
                Logger.Info(_name, "Completion transaction performed. Retrying original request.");
            else
                Logger.Info(_name, "Completion transaction rejected. Retrying original request.");

            // Reset so the retry of the original request is timed on its own.
            stopwatch.Reset();
            try
            {
                stopwatch.Start();
                IePayResponse trRsp;
                if (!_comm.SendAndReceive(originalRequest, out trRsp))
                    return transaction_ProperCommsFailure();

                // Unlike the confirm resolver, this resolver wraps the retry reply as
                // ePayTransactionResponse.
                return new ePayTransactionResponse(trRsp);
            }
            finally
            {
                Logger.Trace(_name,
                             "Diagnostics: ePay.SolveWaitingCompletionCommand (Original request) took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }


        }

        /// <summary>
        /// Handles WaitingVoiceAuthorisationCommand in the same two-round shape as the completion
        /// resolver. The ECR approves or declines with an approval code, and a VoiceAuthReq is
        /// sent. The ECR then sees that reply and chooses confirm or reject, and a successful
        /// TrConfirmReq leads to one retry of the original request. The outcome of the confirm step
        /// is not reported through ResolvedWaitingConfirmDetails.
        /// </summary>
        private ePayResponseBaseEx ResolveWaitingVoiceAuthorisationCommand(ePayResponseBaseEx originalTransactionResponse,
                                                             IePayRequest originalRequest)
        {
            if (!originalTransactionResponse.HasErrorOccured)
                return originalTransactionResponse;

            if (originalTransactionResponse.ErrorMessage.Reason !=
                ePayErrorMsg.ErrorReason.WaitingVoiceAuthorisationCommand)
                return originalTransactionResponse;

            if (!_settings.ResolveWaitingVoiceAuthorisation)
            {
                Logger.Debug(_name,
                             "Waiting voice authorisation detected, but resolving is not allowed.");
                return originalTransactionResponse;
            }

            if (!_settings.AllowResolvingDuringTransaction &&
                !(originalRequest is ICheckStateReq))
            {
                Logger.Debug(_name, "Waiting voice authorisation detected, but resolving during transaction is not allowed.");
                return originalTransactionResponse;
            }

            if (originalTransactionResponse.ErrorMessage.VoiceAuthorisationData == null)
            {
                Logger.Warning(_name,
                               "ePay is waiting voice authorisation command, but voice authorisation data is not specified. Can not resolve. Returning original response.");
                return originalTransactionResponse;
            }

            Logger.Warning(_name, "ePay is waiting voice authorisation command for invoice number {0}. Asking ECR what to do with this.", originalTransactionResponse.ErrorMessage.VoiceAuthorisationData.InvoiceNumber);
            if (ResolveWaitingVoiceAuthorisation == null)
            {
                Logger.Info(_name, "Nobody is listening to ResolveWaitingVoiceAuthorisation. Returning original response.");
                return originalTransactionResponse;
            }

            // ResolveWith starts at DoNothing; TerminalName is not set on these args.
            var ev = new WaitingVoiceAuthorisationEventArgs
            {
                ResolveWith = WaitingVoiceAuthorisationEventArgs.ResolvingAction.DoNothing,
                InvoiceNumber = originalTransactionResponse.ErrorMessage.VoiceAuthorisationData.InvoiceNumber,
                UnfinishedTransactionDetails = originalTransactionResponse.ErrorMessage.UnfinishedTransactionDetail
    };
            try
            {
                ResolveWaitingVoiceAuthorisation(this, ev);
                // The approval code is required only for approve, matching the public
                // VoiceAuthorisation method; a failure is caught below.
                if (ev.ResolveWith == WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry)
                    ValidateApprovalCode(ev.ApprovalCode);
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with transaction waiting voice authorisation. Returning original response.", ex);
                return originalTransactionResponse;
            }


            // Only approve or decline continue; anything else returns the original response.
            switch (ev.ResolveWith)
            {
                case WaitingVoiceAuthorisationEventArgs.ResolvingAction.DoNothing:
                    Logger.Info(_name, "ECR decided to do nothing regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
                case WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry:
                    Logger.Info(_name, "ECR said that transaction was approved by bank.");
                    break;
                case WaitingVoiceAuthorisationEventArgs.ResolvingAction.DeclineTransactionAndRetry:
                    Logger.Info(_name, "ECR or bank declined the transaction");
                    break;
                default:
                    Logger.Warning(_name, "ECR returned unsupported action regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
            }


            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                // Approved follows the ECR's choice, and ApprovalCode is sent as given, possibly
                // null on decline.
                var voiceAuthorisationReq = new VoiceAuthReq()
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = ev.InvoiceNumber,
                    Approved = (ev.ResolveWith == WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry),
                    ApprovalCode = ev.ApprovalCode
                };
                IePayResponse voiceAuthRejectRsp;
                ePayTransactionResponse voiceAuthTrRsp;
                // A failed send becomes a failure response that still reaches the ECR in the next
                // event.
                if (!_comm.SendAndReceive(voiceAuthorisationReq, out voiceAuthRejectRsp))
                {
                    Logger.Warning(_name,
                                   "Failed to send voice authorisation command to ePay.");
                    voiceAuthTrRsp = transaction_ProperCommsFailure();
                }
                else
                {
                    voiceAuthTrRsp = new ePayTransactionResponse(voiceAuthRejectRsp);
                }

                if (ResolvedWaitingVoiceAuthorisationDetails == null)
                {
                    Logger.Warning(_name, "Nobody is listening to ResolvedWaitingVoiceAuthorisationDetails. Returning original response.");
                    return originalTransactionResponse;
                }

                // This event carries only the reply and EcrTag; no terminal or invoice fields are
                // set.
                var eargs = new ResolvedWaitingVoiceAuthorisationDetailsEventArgs
                {
                    VoiceAuthorisationResponse = voiceAuthTrRsp,
                    EcrTag = ev.EcrTag
                };

                try
                {
                    ResolvedWaitingVoiceAuthorisationDetails(this, eargs);
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with voice authorisation transaction. Returning original response.", ex);
                    return originalTransactionResponse;
                }

                // An erroneous voice authorisation reply ends the flow, after the ECR has seen it.
                if (voiceAuthTrRsp.HasErrorOccured)
                {
                    Logger.Info(_name, "ECR was informed of the error that has occurred. Returning original response.");
                    return originalTransactionResponse;
                }
                if (eargs.ResolveWith != ResolvedWaitingVoiceAuthorisationDetailsEventArgs.ResolvingAction.Confirm &&
                    eargs.ResolveWith != ResolvedWaitingVoiceAuthorisationDetailsEventArgs.ResolvingAction.Reject)
                {
                    Logger.Info(_name, "ECR decided to do nothing after voice authorisation transaction details were sent to it. Returning original response.");
                    return originalTransactionResponse;
                }

                // Uses the invoice number from the voice authorisation reply.
                var trConfirmReq = new TrConfirmReq
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = voiceAuthTrRsp.TransactionDetails.InvoiceNumber,
                    Confirm = (eargs.ResolveWith == ResolvedWaitingVoiceAuthorisationDetailsEventArgs.ResolvingAction.Confirm)
                };

                IePayResponse confirmRejectRsp;
                if (!_comm.SendAndReceive(trConfirmReq, out confirmRejectRsp))
                {
                    Logger.Warning(_name,
                                   "Failed to send confirm/reject command for voice authorisation transaction we have sent to ePay. Returning original response.");
                    return originalTransactionResponse;
                }
                var confirmRejectTransactionResponse = confirmRejectRsp as ePayTrConfirmRsp;
                // A missing ePayTrConfirmRsp and a false Confirmed flag are treated alike; both
                // return the original response.
                if (confirmRejectTransactionResponse == null || !confirmRejectTransactionResponse.Confirmed)
                {
                    Logger.Warning(_name,
                                   "Completion transaction is not confirmed/rejected. Returning original response.");
                    return originalTransactionResponse;
                }
            }
            finally
            {
                Logger.Trace(_name,
                             "Diagnostics: ePay.ResolveWaitingVoiceAuthorisationCommand (Approve/Decline) took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }

            if (ev.ResolveWith == WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry)
                Logger.Info(_name, "Voice authorisation transaction approved. Retrying original request.");
            else
                Logger.Info(_name, "Voice authorisation transaction declined. Retrying original request.");

            // Reset so the retry is timed separately.
            stopwatch.Reset();
            try
            {
                stopwatch.Start();
                IePayResponse trRsp;
                if (!_comm.SendAndReceive(originalRequest, out trRsp))
                    return transaction_ProperCommsFailure();

                return new ePayTransactionResponse(trRsp);
            }
            finally
            {
                Logger.Trace(_name,
                             "Diagnostics: ePay.ResolveWaitingVoiceAuthorisationCommand (Original request) took {0} ms.",
                             stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Uses code -3 when CloseConnection has set _forceCloseSocket and -1 otherwise, with no
        /// further data.
        /// </summary>
        private ePayTransactionResponse transaction_ProperCommsFailure()
        {
            if (_forceCloseSocket)
                return new ePayTransactionResponse(new ePayErrorMsg(-3, null));
            else
                return new ePayTransactionResponse(new ePayErrorMsg(-1, null));
        }

        /// <summary>
        /// Same two codes as transaction_ProperCommsFailure, wrapped for screen replies.
        /// </summary>
        private ePayScreenResponse screen_ProperCommsFailure()
        {
            if (_forceCloseSocket)
                return new ePayScreenResponse(new ePayErrorMsg(-3, null));
            else
                return new ePayScreenResponse(new ePayErrorMsg(-1, null));
        }
        #region Treasury

        /// <summary>
        /// Daily closing with the default timeout; the reply is returned without Resolve.
        /// </summary>
        public ePayDailyClosingResponse PerformDailyClosing(string terminalName)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);


            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new DailyClosingReq
                {
                    TerminalName = terminalName
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayDailyClosingResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayDailyClosingResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformBatchUpload took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }
        #endregion

        /// <summary>
        /// Sends a caller-built command string unchanged in a GenericReq. On failure a reply is
        /// synthesised through CommsFailure, so the result is always an ePayCommandResponse built
        /// from a decoded message.
        /// </summary>
        public ePayCommandResponse SendAndReceiveRaw(string command)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new GenericReq();
                req.Request = command;

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    rsp = CommsFailure("", _forceCloseSocket);

                return new ePayCommandResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SendAndReceiveRaw took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Null and empty pass. Example: ref-42 passes, while a|b throws ArgumentException naming
        /// customEcrPayload.
        /// </summary>
        private void ValidateCustomEcrPayload(string customEcrPayload)
        {
            if (String.IsNullOrEmpty(customEcrPayload))
                return;

            if (customEcrPayload.Contains('|'))
                throw new ArgumentException("Must not contain '|'.", "customEcrPayload");
        }

        /// <summary>
        /// Null, empty and whitespace-only names all throw ArgumentNullException, so a single space
        /// is rejected too.
        /// </summary>
        private void ValidateTerminalName(string terminalName)
        {
            if (String.IsNullOrWhiteSpace(terminalName))
                throw new ArgumentNullException("terminalName");

        }
        /// <summary>
        /// Same rule as the terminal name: blank codes throw ArgumentNullException.
        /// </summary>
        private void ValidateApprovalCode(string approvalCode)
        {
            if (String.IsNullOrWhiteSpace(approvalCode))
                throw new ArgumentNullException("approvalCode");
        }

        /// <summary>
        /// Zero passes and -1 throws. Also applied to amounts returned by event handlers, where the
        /// throw is caught by the calling resolver or responder.
        /// </summary>
        private void ValidateAmount(int amount)
        {
            if (amount < 0)
                throw new ArgumentOutOfRangeException("amount", "Amount can't be negative.");
        }

        /// <summary>
        /// Zero passes; only negative numbers throw.
        /// </summary>
        private void ValidateInvoiceNumber(int invoiceNumber)
        {
            if (invoiceNumber < 0)
                throw new ArgumentOutOfRangeException("invoiceNumber", "Invoice number can't be negative.");
        }
        
        /// <summary>
        /// Sets _forceCloseSocket before disconnecting, so commands that fail after this call
        /// report -3 instead of -1. Does nothing before SetUp.
        /// </summary>
        public void CloseConnection()
        {
            if (_comm != null)
            {
                _forceCloseSocket = true;
                Logger.Info("ePayInterface", "ECR requested socket disconnect.");
                _comm.Disconnect();
            }
        }

        /// <summary>
        /// False before SetUp; otherwise the answer comes from the comm object.
        /// </summary>
        public bool IsConnected()
        {
            if (_comm != null) {
                return _comm.IsConnected();

            }
            return false;
        }

        /// <summary>
        /// Returns false before SetUp. Clears the flag before reconnecting, so later failures
        /// report -1 again.
        /// </summary>
        public bool OpenConnection()
        {
            if (_comm == null)
                return false;
            _forceCloseSocket = false;
            return _comm.Connect();
        }

        /// <summary>
        /// Public and settable. Read by every failure path, and written by CloseConnection and
        /// OpenConnection.
        /// </summary>
        public bool _forceCloseSocket { get; set; }

        /// <summary>
        /// Throws before SetUp; otherwise hands the abort to _comm.AbortCurrentCommand.
        /// </summary>
        public void CancelCommand()
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");


            _comm.AbortCurrentCommand();
        }

        /// <summary>
        /// Device query with no terminal name and the default timeout.
        /// </summary>
        public ePayGetDeviceInfoRsp GetDeviceInfo()
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new GetDeviceInfoReq();

                IePayResponse rsp;

                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayGetDeviceInfoRsp.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayGetDeviceInfoRsp(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetDeviceInfo took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        #region SolnenorBalance

        /// <summary>
        /// Balance inquiry; every argument, including the encryption key, goes into the request
        /// unchanged.
        /// </summary>
        public ePaySolnenorBalanceInquiryResponse SolnenorBalanceInquiry(string terminalName, string terminalLanguage, string encryptionKey)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new SolnenorBalanceInquiryReq
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePaySolnenorBalanceInquiryResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePaySolnenorBalanceInquiryResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorBalanceInquiry took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }
        /// <summary>
        /// cashout is sent as 1 or 0 in CashoutFlag. cuid goes to CardUIDCheck, and cardPayload,
        /// when given, goes to CardPayloadBase64.
        /// </summary>
        public ePaySolnenorBalanceModifyResponse SolnenorBalanceModify(string terminalName, string terminalLanguage, string encryptionKey, int amount, int ecrId, string ecrData, string cuid, bool cashout, string cardPayload = null)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new SolnenorBalanceModifyReq
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey,
                    Amount = amount,
                    EcrId = ecrId,
                    EcrData = ecrData,
                    CardUIDCheck = cuid,
                    CashoutFlag = (cashout ? 1 : 0),
                    CardPayloadBase64 = cardPayload
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePaySolnenorBalanceModifyResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePaySolnenorBalanceModifyResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorBalanceModify took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Retry-write request; cuid goes to CardUID and the payload is passed through as given.
        /// </summary>
        public ePaySolnenorOverwriteResponse SolnenorOverwrite(string terminalName, string terminalLanguage, string encryptionKey, string cuid, string cardPayloadBase64)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new SolnenorRetryWriteReq
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey,
                    CardUID = cuid,
                    CardPayloadBase64 = cardPayloadBase64
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePaySolnenorOverwriteResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePaySolnenorOverwriteResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorOverwrite took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Reset request carrying the amount and ECR identifiers unchanged.
        /// </summary>
        public ePaySolnenorResetCardResponse SolnenorResetCard(string terminalName, string terminalLanguage, string encryptionKey, int amount, int ecrId, string ecrData)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new SolnenorResetCardReq
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey,
                    Amount = amount,
                    EcrId = ecrId,
                    EcrData = ecrData
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePaySolnenorResetCardResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePaySolnenorResetCardResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorResetCard took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }
        #endregion

        #region LoyaltyCard

        /// <summary>
        /// cardDataType is passed through unchecked; the reply is returned unresolved.
        /// </summary>
        public ePayReadLoyaltyCardResponse ReadLoyaltyCard(string terminalName, string terminalLanguage, int cardDataType)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();

                var req = new LoyaltyCardReadReq
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CardDataType = cardDataType
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp))
                    return ePayReadLoyaltyCardResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayReadLoyaltyCardResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ReadLoyaltyCard took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }
        #endregion


        /// <summary>
        /// A null batchNumber leaves the batch field unset. Uses a 60000 ms reply timeout.
        /// </summary>
        public ePayPrintResponse PrintBatchReport(string terminalName, BatchReportPrintFormat format, string hostName, int? batchNumber)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new TerminalPrintBatchReportReq
                {
                    TerminalName = terminalName,
                    Format = format,
                    HostName = hostName,
                    BatchNumber = batchNumber
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp, 60000))
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayPrintResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PrintBatchReport took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same request shape and 60000 ms timeout as PrintBatchReport, without a batch number.
        /// </summary>
        public ePayPrintResponse PrintXReport(string terminalName, BatchReportPrintFormat format, string hostName)
        {
            if (!IsSetUp)
                throw new Exception("ePayInterface not initialized properly.");
            ValidateTerminalName(terminalName);

            var stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                var req = new TerminalPrintXReportReq
                {
                    TerminalName = terminalName,
                    Format = format,
                    HostName = hostName
                };

                IePayResponse rsp;
                if (!_comm.SendAndReceive(req, out rsp, 60000))
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);

                var tr = new ePayPrintResponse(rsp);
                return tr;
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PrintXReport took {0} ms.", stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
