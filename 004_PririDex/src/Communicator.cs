using System;
using System.Threading;
using Dratetia.ePay;
using Dratetia.ePay.Messages;

namespace PririDex
{
    /// <summary>
    /// Wraps one ePayInterface session. Send, CheckState, Connect and Disconnect all go through the
    /// same interface instance, and the terminal name is looked up once and then reused.
    /// </summary>
    public class Communicator : ICommunicator
    {
        /// <summary> 
        /// Sys context ePay inteface data.
        /// </summary> 
        private readonly ePayInterface ePayInterface;

        /// <summary> 
        /// Dratetia configuration.
        /// </summary> 
        private readonly DratetiaConfiguration dratetiaConfig;

        /// <summary> 
        /// Master communicator instance.
        /// </summary> 
        private readonly IMasterCommunicator masterCommunicator;

        /// <summary> 
        /// Pos terminal to work with.
        /// </summary> 
        private string terminalName;

        /// <summary>
        /// Initializes a new instance of the Communicator class.
        /// </summary>
        /// <param name="dratetiaConfiguration">Given communicator parameters.</param>
        public Communicator(DratetiaConfiguration dratetiaConfiguration)
        {
            EpLogger.Log.Debug("Creating ePayInterface implementation (ePayInterface) instance.");
            // The interface is created with the Logger adapter, so the library's own log lines
            // reach the same log4net logger as this class.
            this.ePayInterface = new ePayInterface(new Logger());

            // These handlers only log what they receive. They are subscribed in the constructor so
            // they are in place before Connect opens the connection.
            this.ePayInterface.InfoMessageReceived += this._ePay_InfoMessageReceived;
            this.ePayInterface.PinPadStatusMessageReceived += this._ePay_PinPadStatusMessageReceived;
            this.ePayInterface.CardReaderStatusMessageReceived += this._ePay_CardReaderStatusMessageReceived;
            this.ePayInterface.ResolveWaitingConfirm += this._ePay_ResolveWaitingConfirm;

            this.dratetiaConfig = dratetiaConfiguration;

            // MasterCommunicator shares this ePayInterface, so the connection state set up here is
            // the one it sends on.
            this.masterCommunicator = new MasterCommunicator(this.ePayInterface, this.dratetiaConfig);
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="dratetiaConfig">A given terminal to configure.</param>
        /// <returns>.</returns>
        private ePayInterfaceSettings OnInterfaceSettings(DratetiaConfiguration dratetiaConfig)
        {
            // Copies the LAN, timeout and protocol options into the settings object. Connect
            // rebuilds it on every call, so configuration changes take effect on the next Connect.
            var settings = new ePayInterfaceSettings();
            settings.VerboseLogging = dratetiaConfig.ProtocolV1.VerboseLogging;
            settings.IP = dratetiaConfig.LAN.IP_address;
            settings.Port = dratetiaConfig.LAN.Port;
            settings.Timeout = dratetiaConfig.TimeOut.Function_timeout;
            settings.ResolveWaitingConfirmation = dratetiaConfig.ProtocolV1.ResolveWaitingConfirmation;
            settings.AllowResolvingDuringTransaction = dratetiaConfig.ProtocolV1.AllowResolvingDuringTransaction;
            settings.HoldConnectionOpen = dratetiaConfig.ProtocolV1.HoldConnectionOpened;
            settings.ConnectTimeout = dratetiaConfig.TimeOut.Connect_timeout;

            return settings;
        }

        /// <summary>
        /// Connects the communicator with server.
        /// </summary>
        public void Connect()
        {
            EpLogger.Log.Info("Connecting the communicator.");
            try
            {
                var settings = this.OnInterfaceSettings(dratetiaConfig);
                // SetUp runs before the IsConnected check, so settings are reapplied even when the
                // connection is already open.
                ePayInterface.SetUp(settings);

                if (this.ePayInterface.IsConnected())
                {
                    EpLogger.Log.Info("Communicator is already connected.");
                    return;
                }

                // A false result is turned into an DratetiaException. The catch below wraps that
                // exception once more, so callers always see an DratetiaException whose inner
                // exception holds the cause.
                bool result = ePayInterface.OpenConnection();

                if (!result)
                {
                    EpLogger.Log.Error("Exception has been thrown. Unable to connect to DratetiaPOS device.");
                    throw new DratetiaException("Exception has been thrown. Unable to connect to DratetiaPOS device.");
                }
            }
            catch (Exception ex)
            {
                EpLogger.Log.Error("Generic Exception has been caught while trying to connect to ePayInterface.", ex);
                throw new DratetiaException("Generic Exception has been caught while trying to connect to ePayInterface.", ex);
            }
        }

        /// <summary>
        /// Disconnects from server.
        /// </summary>
        public void Disconnect()
        {
            EpLogger.Log.Info("Disconnecting the communicator.");

            try
            {
                // Calling Disconnect on a closed connection only logs and returns, so calling it
                // twice is harmless.
                if (this.ePayInterface.IsConnected() == false)
                {
                    EpLogger.Log.Info("Communicator is already disconnected.");
                    return;
                }

                this.ePayInterface.CloseConnection();
            }
            catch (Exception ex)
            {
                EpLogger.Log.Error("Generic Exception has been caught while trying to disconnect from ePayInterface.", ex);
                throw new DratetiaException("Generic Exception has been caught while trying to disconnect from ePayInterface.", ex);
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="e">.</param>
        private void _ePay_InfoMessageReceived(object sender, InfoMessageEventArgs e)
        {
            EpLogger.Log.Debug("Communicator has received the InfoMessageEventArgs message [InfoMessageReceived].");
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="e">.</param>
        private void _ePay_PinPadStatusMessageReceived(object sender, PinPadStatusEventArgs e)
        {
            EpLogger.Log.Debug("Communicator has received the PinPadStatusEventArgs message [PinPadStatusMessageReceived].");
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="e">.</param>
        private void _ePay_CardReaderStatusMessageReceived(object sender, CardReaderStatusEventArgs e)
        {
            EpLogger.Log.Debug("Communicator has received the CardReaderStatusEventArgs message [CardReaderStatusMessageReceived].");
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="e">.</param>
        private void _ePay_ResolveWaitingConfirm(object sender, WaitingConfirmEventArgs e)
        {
            // This handler logs only. Whether a waiting confirmation gets resolved is decided by
            // the ResolveWaitingConfirmation settings passed in Connect.
            EpLogger.Log.Debug(string.Format("Communicator has received the WaitingConfirmEventArgs message [ResolveWaitingConfirm]. InvoiceNumber: {0}", e.InvoiceNumber));

            var elements = e.UnfinishedTransactionDetail;

            if (elements != null)
            {
                EpLogger.Log.Debug(string.Format("[ResolveWaitingConfirm]. UnfinishedTransactionDetail: {0}, InTheMiddleOfTransaction: {1}, InvoiceNumber: {2}", elements, e.InTheMiddleOfTransaction, e.InvoiceNumber));
            }
        }

        /// <summary>
        /// Sends the message to server.
        /// </summary>
        /// <param name="request">Given request.</param>
        public void Send(AuthorizationRequest request)
        {
            EpLogger.Log.Debug("Communicator sends the message.");

            try
            {
                // Make the request and obtain response object as a result.
                IResponseManager rsp = this.masterCommunicator.Send(request, this.GetTerminalName());
                // The response is passed to subscribers on the same call stack.
                // ConfirmationCommand relies on this, because it is released from inside this
                // call.
                this.OnMessageReceived(rsp);
            }
            catch (Exception ex)
            {
                EpLogger.Log.Error("Generic Exception has been caught while trying to send data.", ex);
                throw new DratetiaException("Generic Exception has been caught while trying to send data.", ex);
            }
        }

        /// <summary>
        /// Occurs when message is received.
        /// </summary>
        public event ReceiveMessageHandler MessageReceived;

        /// <summary>
        /// Notifies subscribers, that the message has been received.
        /// </summary>
        /// <param name="message">Received message.</param>
        private void OnMessageReceived(IResponseManager message)
        {
            EpLogger.Log.Debug("Invoking MessageReceived event.");
            // With no subscriber the response is dropped without any notice.
            if (this.MessageReceived != null)
            {
                this.MessageReceived(this, message);
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <returns>.</returns>
        private string GetTerminalName()
        {
            // The name is cached after the first successful lookup. A null or empty result is
            // fetched again on the next call.
            if (string.IsNullOrEmpty(this.terminalName))
            {
                this.terminalName = this.ePayInterface.GetDeviceInfo().Details.TerminalConfigNames;
                EpLogger.Log.Debug("Getting terminalName in Communicator >> " + this.terminalName);
            }

            return this.terminalName;
        }

        /// <summary>
        /// .
        /// </summary>
        /// <returns>.</returns>
        public ICheckStateResponse CheckState()
        {
            EpLogger.Log.Info("Checking state of pos terminal in the communicator.");

            // The result starts as failed with code 9996. Each branch below replaces it, and only
            // Idle clears the error. The codes are 9996 for an exception, 9997 when
            // there are no state details, and 9999 for any other state.
            bool hasError = true;
            int errorCode = 9996;
            int invoiceNum = 0; //Old Tag field, which was used to store the invoice number (DratetiaPOS)numeric.
            string errorMsg = "Failed while checking if ePay is ready for work.";

            try
            {
                //Returns information about ePay terminal state (the implementation of the ePayInterface.CheckTerminalState method).
                ePayCheckTerminalStateResponse rsp = this.ePayInterface.CheckTerminalState(this.GetTerminalName());

                // Check if response message received.
                if (rsp.HasErrorOccured == true)
                {
                    // Error message received; There was some error while performing this message on the interface.
                    EpLogger.Log.Debug(string.Format(
                        "MasterCommunicator ePayCheckTerminalStateResponse has returned flag HasErrorOccured. rsp.ErrorMessage.Code: {0}, rsp.ErrorMessage.Reason: {1}",
                        rsp.ErrorMessage.Code, rsp.ErrorMessage.Reason));
                    errorCode = rsp.ErrorMessage.Code;
                    // A missing Message becomes an empty string, so the text is " " followed by
                    // the reason. For example, a null Message with reason X gives " X".
                    errorMsg = (string.IsNullOrEmpty(rsp.ErrorMessage.Message) == true ? "" : rsp.ErrorMessage.Message) + " " + rsp.ErrorMessage.Reason.ToString();
                    // The invoice of the transaction still waiting for confirmation is passed back
                    // to the caller in Tag.
                    invoiceNum = rsp.ErrorMessage.ConfirmData.InvoiceNumber;
                }
                else if (rsp.StateDetails != null)
                {
                    // Result received.
                    ePayCheckTerminalStateMsg._State checkStateResp = rsp.StateDetails.State;
                    if (checkStateResp == ePayCheckTerminalStateMsg._State.Idle)
                    {
                        hasError = false;
                        errorCode = 0;
                        errorMsg = string.Empty;
                    }
                    else
                    {
                        errorCode = 9999;
                        errorMsg = "Unexpected result for terminal check state.";
                    }
                }
                else
                {
                    // Undefined/unexpected exception.
                    errorCode = 9997;
                    errorMsg = "Not ready.";
                }
            }
            catch (Exception e)
            {
                hasError = true;
                errorCode = 9996;
                // The exception text is appended directly, with no separator.
                errorMsg = "Failed while checking if ePay is ready for work." + e.Message;
            }

            ICheckStateResponse ResponseStatus = new CheckStateResponse();
            ResponseStatus.HasErrorOccured = hasError;
            ResponseStatus.ErrorCode = errorCode;
            ResponseStatus.ErrorMessage = errorMsg;
            ResponseStatus.Tag = invoiceNum;
            // Only failures are logged, because this check runs often.
            if (hasError)
            {
                //Check status is sent frequently.
                //Write only if there is some issue.
                EpLogger.Log.InfoFormat("ICheckStateResponse properties; HasErrorOccured >> {0}, ErrorCode >> {1}, ErrorMessage >> {2}, Tag >> {3}", hasError, errorCode, errorMsg, invoiceNum);
            }
            return ResponseStatus;
        }
    }
}
