/*
 * Runs one request and reply exchange with the payment terminal. Execute turns the named
 * parameters into an ECRCommand, sends it through the communicator, and blocks on a
 * synchronization manager until the receive handler or the ACK timer releases it. The receive
 * handler, subscribed by Initialize, ignores replies unless the active flag is set and records an
 * ACK. It turns an ECRReply into an AuthorizationResponse with a Success or Rejected status.
 * Callers fill parameters with AddParameter before each Execute and read ResponseStatus and
 * ResponseValue afterwards; the parameter table, status and value live on the instance and are
 * shared by every execution.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Albeno.Commons.Threading;
using log4net;
using log4net.Config;
using PosEcrDll;

namespace PriteRio
{

    internal class AuthorizationCommand : ICommand
    {

        /// <summary>
        /// These are the keys into the parameter table. Execute reads each value only when it is
        /// not null and casts it to a fixed type, so the value stored must be boxed as the type
        /// Execute casts it to. For example, ParameterEcrtranno must be a ushort and
        /// ParameterAmount a decimal; otherwise the unboxing cast throws InvalidCastException.
        /// </summary>
        public const string ParameterEcrNumber = "EcrNumber";
        public const string ParameterEcrtranno = "EcrTranNo";
        public const string ParameterAuthorizationType = "AuthorizationType";
        public const string ParameterAmount = "Amount";
        public const string ParameterInstallmentNo = "InstallmentNo";
        public const string ParameterAuthorizationCode = "AuthorizationCode";
        public const string ParameterProcessId = "ProcessId";
        public const string ParameterInstallmentAmount = "InstallmentAmount";

        /// <summary>
        /// One-shot timer (AutoReset is false) that Execute starts at the beginning of each
        /// exchange.
        /// </summary>
        private System.Timers.Timer aTimer;
        private readonly IDictionary parameters;
        private readonly ICommunicator communicator;
        /// <summary>
        /// Wait limit in seconds; Execute multiplies it by 1000, so a value of 30 gives a wait of
        /// 30000 ms.
        /// </summary>
        private readonly int timeout;

        /// <summary>
        /// Status of the latest exchange, written by the receive handler, the ACK timer or the
        /// timeout catch in Execute.
        /// </summary>
        private CommandResponseStatusType responseStatus;

        /// <summary>
        /// Execute waits on this object, and both the receive handler and the ACK timer end that
        /// wait by calling Set.
        /// </summary>
        private SynchronizationManager synchronizationManager;

        /// <summary>
        /// Holds the AuthorizationResponse built from the latest ECRReply, or null after a null
        /// reply, an unknown reply or an ACK timeout.
        /// </summary>
        private Object responseValue;

        /// <summary>
        /// True while Execute is sending and waiting. Replies that arrive while it is false are
        /// dropped, and a second Execute during that window returns at once.
        /// </summary>
        private bool active;

        /// <summary>
        /// Set when the terminal acknowledges the request; the timer uses it to tell a silent
        /// terminal from one that is still working.
        /// </summary>
        private bool ack;

        /// <summary>
        /// ACK wait in milliseconds: a terminal that sends no ACK within 3 seconds ends the
        /// exchange as Timeout, well before the overall timeout.
        /// </summary>
        private int internTimeout = 3000;

        public AuthorizationCommand(ICommunicator communicator, int timeout)
        {
            parameters = new Hashtable();
            this.communicator = communicator;
            this.timeout = timeout;

            // The timer and the synchronization manager are created once here and reused by every
            // Execute.
            OnInitSyncManagerAndTimer();
        }

        private void OnInitSyncManagerAndTimer()
        {
            // Create synchronization manager as an Initial state            
            synchronizationManager = new SynchronizationManager(false);
            aTimer = new System.Timers.Timer();
            aTimer.Interval = internTimeout;
            aTimer.Elapsed += OnTimedEvent;
            // Fires only once per Start, so Execute has to start it again for each exchange.
            aTimer.AutoReset = false;
            Logger.Log.Debug("AuthorizationCommand initialization .... at " + DateTime.Now.ToString("dd.MM.yyyy"));
        }

        /// <summary>
        /// Runs on a timer thread. If no ACK has arrived, it marks the exchange as timed out with
        /// no value and releases the waiting Execute. Once an ACK has been seen it changes nothing,
        /// and Execute keeps waiting for the full reply.
        /// </summary>
        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            aTimer.Stop();
            if (ack == false)
            {
                Logger.Log.Debug("OnTimedEvent.");

                active = false;
                responseValue = null;
                responseStatus = CommandResponseStatusType.Timeout;

                synchronizationManager.ResetTimeout();
                // Releases Execute's wait so that it returns with the Timeout status set above.
                synchronizationManager.Set();
                Logger.Log.Warn("SynchronizationManagerException has been caught during the AuthorizationCommand execution OnTimedEvent.");
                throw new SynchronizationManagerTimeoutException();
            }
        }


        /// <summary>
        /// Without this subscription no reply reaches the command, and every exchange ends through
        /// the ACK timer; TerminalManager.Initialize calls it.
        /// </summary>
        public void Initialize()
        {            
            Logger.Log.Debug("Subscribing to the Communicator.MessageReceived event.");
            communicator.CommunicationDataReceived += CommunicatorOnMessageReceived;
        }

        /// <summary>
        /// Stores or overwrites a value by name; values stay in the table across executions until
        /// they are replaced.
        /// </summary>
        public void AddParameter(string name, object value)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Setting parameter {0} to {1}", name, value);
            }
            parameters[name] = value;
        }

        /// <summary>
        /// ACK and NACK replies return without releasing Execute; every other reply, including
        /// null, sets the status and value and then calls Set. Exceptions are logged and swallowed
        /// here, so they do not propagate back into the communicator's event.
        /// </summary>
        private void CommunicatorOnMessageReceived(PosEcrDll.Reply e)
        {

            try
            {
               
                Logger.Log.Debug("Message has been received by AuthorizationCommand.");
                Logger.Log.Debug("Checking if the command is activated.");
                // A reply that arrives when no exchange is in flight is ignored.
                if (!active)
                {                   
                    Logger.Log.Debug("AuthorizationCommand is not active. Aborting message handling.");
                    return;
                }
                // An ACK only marks the request as received; the final ECRReply still has to
                // arrive before Execute's wait runs out.
                if (e is PosEcrDll.ACKReply)
                {
                    ack = true;
                    Logger.Log.Debug("AuthorizationCommand CommunicatorOnMessageReceived. Got ACKReply at " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                    return;
                }
                else if (e is PosEcrDll.NACKReply)
                {                    
                    // A NACK leaves ack false, so the ACK timer later ends the exchange as
                    // Timeout.
                    Logger.Log.Debug("AuthorizationCommand CommunicatorOnMessageReceived. Got NACKReply at " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                    return;
                }
                else if (e is PosEcrDll.ECRReply)
                {
                    PosEcrDll.ECRReply ecrReply = (PosEcrDll.ECRReply)e;
                    Logger.Log.Debug("AuthorizationCommand CommunicatorOnMessageReceived. Got ECRReply at " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                    // "000" is the only reply code treated as success, the same test
                    // AuthorizationResponse.Approved uses. Any other code gives Rejected, but the
                    // full response is still returned in ResponseValue.
                    if (ecrReply.ReplyCode == "000")
                    {
                        responseStatus = CommandResponseStatusType.Success;
                    }
                    else
                    {
                        responseStatus = CommandResponseStatusType.Rejected;
                    }
                    Logger.Log.Debug("ECRReply responseStatus is:" + responseStatus);

                 
                    // Copies the library's reply field by field into this library-independent
                    // response type.
                    IAuthorizationResponse response = new AuthorizationResponse();
                    response.ComandNumber = ecrReply.ComandNumber;
                    response.ComandType = ecrReply.ComandType;
                    response.MessageType = ecrReply.MessageType;
                    response.TillNo = ecrReply.TillNo;
                    response.Amount = ecrReply.Amount;
                    response.EncashmentCount = ecrReply.EncashmentCount;                    
                    response.ReplyCode = ecrReply.ReplyCode;
                    response.AuthCode = ecrReply.AuthCode;                    
                    response.PosTransactionType = ecrReply.PosTransactionType;
                    response.SpecialInput = ecrReply.SpecialInput;
                    response.TermId = ecrReply.TermId;
                    response.Batch = ecrReply.Batch;
                    response.TransactionCode = ecrReply.TransactionCode;
                    response.Pan = ecrReply.Pan;                            
                    response.Date = ecrReply.Date;                    
                    response.Time = ecrReply.Time;
                    response.MerchantNo = ecrReply.MerchantNo;
                    response.PosEntyMode = ecrReply.PosEntyMode;
                    response.PosConditionCode = ecrReply.PosConditionCode;
                    response.CardHolderVerificationCharacter = ecrReply.CardHolderVerificationCharacter;
                    response.RRN = ecrReply.RRN;
                    response.TVR = ecrReply.TVR;
                    response.ApplicationID = ecrReply.ApplicationID;
                    response.TC = ecrReply.TC;
                    response.ApplicationLabel = ecrReply.ApplicationLabel;
                    response.VisualHostResponse = ecrReply.VisualHostResponse;
                    response.NetworkId = ecrReply.NetworkId;
                    response.EodTotalCount = ecrReply.EodTotalCount;

                    // If copying the end-of-day totals fails, the failure is swallowed, EodTotals
                    // stays null and the rest of the response is still returned.
                    try
                    {
                        List<EodTotal> totals = new List<EodTotal>();
                        EodTotal total = new EodTotal();
                        // Each terminal total becomes a new EodTotal; because EodTotal is a
                        // struct, the list holds copies of these values.
                        foreach (PosEcrDll.EodTotal ecrTotal in ecrReply.EodTotals)
                        {
                            total = new EodTotal();
                            total.CurrencyCode = ecrTotal.CurrencyCode;
                            total.Total = ecrTotal.Total;                            
                            totals.Add(total);
                        }
                        response.EodTotals = totals;
                    }
                    catch { }

                    responseValue = response;


                }
                else if (e == null)
                {
                    // A null reply fails every is-test above and ends up here, where it counts as
                    // Rejected with no value.
                    Logger.Log.Debug("AuthorizationCommand CommunicatorOnMessageReceived. Reply is NULL >> WARNING << " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                    responseValue = null;
                    responseStatus = CommandResponseStatusType.Rejected;
                }
                else
                {
                    Logger.Log.Debug("AuthorizationCommand CommunicatorOnMessageReceived. Reply is UNDEFINED & UNHANDLED TYPE: " + e.GetType() + " TIME:" + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                    responseValue = null;
                    responseStatus = CommandResponseStatusType.Rejected;
                }
               
                Logger.Log.Debug("Receiving thread notifies the synchroinzation manager the operation is complete.");
                // Releases Execute's wait; this is reached only for ECRReply, null and unknown
                // replies.
                synchronizationManager.Set();
            }
            catch (Exception ee)
            {
                Logger.Log.Debug("Exception caught CommunicatorOnMessageReceived !!! = " + ee.Message);
            }

        }

        /// <summary>
        /// Blocks the calling thread for the whole exchange. It starts the ACK timer, builds an
        /// ECRCommandHelper from the parameters that are not null, then converts and sends it and
        /// waits. A SynchronizationManagerTimeoutException becomes the Timeout status. A
        /// SynchronizationManagerException is unwrapped and its inner exception rethrown.
        /// </summary>
        public void Execute()
        {
            Logger.Log.Debug("Executing AuthorizationCommand command.");
            aTimer.Start();
            try
            {

                // A call made while another exchange is still waiting returns without sending
                // anything.
                if (active)
                {
                    return;
                }
                // Cleared before sending, so an ACK from an earlier exchange cannot satisfy this
                // exchange's timer.
                ack = false;
                Logger.Log.Debug("Activating command.");
                // Set before Send, so a reply that arrives immediately is not discarded.
                active = true;

                Logger.Log.Debug("Creating request.");
                ECRCommandHelper ecrCommandHelper = new ECRCommandHelper();

                if (parameters[ParameterEcrNumber] != null)
                {
                    ecrCommandHelper.EcrNumber = (int)parameters[ParameterEcrNumber];
                }
                if (parameters[ParameterEcrtranno] != null)
                {
                    ecrCommandHelper.EcrTranNo = (ushort)parameters[ParameterEcrtranno];
                }
                if (parameters[ParameterAuthorizationType] != null)
                {
                    ecrCommandHelper.AuthorizationType = (int)parameters[ParameterAuthorizationType];
                }
                if (parameters[ParameterAmount] != null)
                {
                    // Converts the decimal amount to hundredths, truncating toward zero: 12.34
                    // becomes 1234 and 12.345 becomes 1234.
                    ecrCommandHelper.Amount = (int)((decimal)parameters[ParameterAmount] * 100);
                }
                if (parameters[ParameterInstallmentNo] != null)
                {
                    ecrCommandHelper.InstallmentNo = (int)parameters[ParameterInstallmentNo];
                }
                if (parameters[ParameterAuthorizationCode] != null)
                {
                    ecrCommandHelper.AuthorizationCode = parameters[ParameterAuthorizationCode].ToString();
                }
                if (parameters[ParameterProcessId] != null)
                {
                    ecrCommandHelper.ProcessId = (int)parameters[ParameterProcessId];
                }
                if (parameters[ParameterInstallmentAmount] != null)
                {
                    // Uses the same hundredths conversion as Amount, so 100.50 becomes 10050.
                    ecrCommandHelper.InstallmentAmount = (int)((decimal)parameters[ParameterInstallmentAmount] * 100);
                }

                ECRCommandConverter converter = new ECRCommandConverter();
                ECRCommand request = converter.Convert(ecrCommandHelper);
                Logger.Log.Debug("Sending request.");
                communicator.Send(request);

                Logger.Log.Debug("Waiting for receiving thread to complete the command execution.");
                // The timeout is given in seconds: an AuthorizationTimeout of 60 waits up to 60000
                // ms.
                synchronizationManager.Wait(timeout * 1000);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                aTimer.Stop();
            }
            catch (SynchronizationManagerTimeoutException e)
            {
                Logger.Log.Error("SynchronizationManagerTimeoutException has been caught during the AuthorizationCommand execution.", e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                aTimer.Stop();
                // Callers such as TerminalManager.Authorize check this status before they look at
                // the response value.
                responseStatus = CommandResponseStatusType.Timeout;
            }
            catch (SynchronizationManagerException e)
            {
                Logger.Log.Error("SynchronizationManagerException has been caught during the AuthorizationCommand execution.", e);
                Logger.Log.Debug("Deactivating command.");
                active = false;
                aTimer.Stop();
                Logger.Log.Warn("Rethrowing the inner, original exception.", e.InnerException);
                // Because the inner exception is thrown again with a new throw statement, its
                // stack trace restarts at this line.
                throw (Exception)e.InnerException;
            }

            Logger.Log.Debug("AuthorizationCommand execution has been finished.");
        }

        /// <summary>
        /// Meaningful only after Execute returns; before the first execution it reads Success, the
        /// enum's zero value.
        /// </summary>
        public CommandResponseStatusType ResponseStatus
        {
            get { return responseStatus; }
        }

        /// <summary>
        /// An AuthorizationResponse after an ECRReply, or null after a null reply, an unknown reply
        /// or an ACK timeout.
        /// </summary>
        public Object ResponseValue
        {
            get { return responseValue; }
        }


    }
}
