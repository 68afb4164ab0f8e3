/*
 * Adapts the process-wide serial connection held in PosEcr.commnication to the ICommunicator
 * contract. The constructor subscribes to that shared object's data and error events and relays
 * each one through this instance's own events, which AuthorizationCommand listens to. Connect,
 * Send and Disconnect call the library directly. They turn any non-Ok result code or exception
 * into a BankSoftException that carries the library's last error description.
 */
using PosEcrDll;

namespace PriteRio
{
    internal class Communicator : ICommunicator
    {
        /// <summary>
        /// Read only in Connect, for the port number.
        /// </summary>
        private ITerminalConfiguration configuration;
        
        public Communicator(ITerminalConfiguration configuration)
        {
            Logger.Log.Debug("Creating Communicator (Serial) instance.");
            this.configuration = configuration;
            // The handlers are attached to the static shared object, so every Communicator that is
            // created subscribes again, and each reply is relayed by all of them.
            PosEcr.commnication.DataReceived += new PosEcrDll.Comm.PosEcrEventHandler(this.OnMessageReceived);
            PosEcr.commnication.ErrorReceived += new PosEcrDll.Comm.PosEcrErrorEventHandler(this.OnErrorReceived);
        }

        public void Connect()
        {
            Logger.Log.Info("Connecting the Communicator.");
            try
            {
                
                // The configured port number is cast to an unsigned value; a negative Port would
                // wrap around to a large number.
                Comm.resultcodes result = PosEcr.commnication.Open((uint)configuration.Port);

                if (result != Comm.resultcodes.Ok)
                {
                    Logger.Log.Error("Error (on Connect) " + PosEcr.commnication.LastError.Description);
                    throw new BankSoftException("Error (on Connect) " + PosEcr.commnication.LastError.Description);
                }
            }
            catch (System.Exception e)
            {
                // This also catches the BankSoftException thrown just above, so a non-Ok result
                // reaches the caller wrapped twice, with the first exception as InnerException.
                Logger.Log.Error("Generic Exception has been caught while trying to connect to the COM port.", e);
                throw new BankSoftException("Generic Exception has been caught while trying to connect to the COM port.", e);
            }
        }

        public void Disconnect()
        {
            Logger.Log.Info("Disconnect the Communicator.");
            try
            {
                
                Comm.resultcodes result = PosEcr.commnication.Close();
                if (result != Comm.resultcodes.Ok)
                {
                    Logger.Log.Error("Error (on Disconnect) " + PosEcr.commnication.LastError.Description);
                    throw new BankSoftException("Error (on Disconnect) " + PosEcr.commnication.LastError.Description);
                }
            }
            catch (System.Exception e)
            {
                Logger.Log.Error("Generic Exception has been caught while trying to Disconnect the COM port.", e);
                throw new BankSoftException("Generic Exception has been caught while trying to Disconnect the COM port.", e);
            }
        }

        public void Send(ECRCommand command)
        {
            Logger.Log.Info("Communicator sends the message.");
            
            try
            {
                // Replies do not come back from this call; they arrive later through the
                // DataReceived event and OnMessageReceived.
                Comm.resultcodes result = PosEcr.commnication.Send(command);
                if (result != Comm.resultcodes.Ok)
                {
                    Logger.Log.Error("ResultCodes not Ok, while trying to send data to the COM port: " + PosEcr.commnication.LastError.Description);
                    throw new BankSoftException("ResultCodes not Ok, while trying to send data to the COM port: " + PosEcr.commnication.LastError.Description);
                }                          
            }
            catch (System.Exception e)
            {
                Logger.Log.Error("Generic Exception has been caught while trying to send data to the COM port.", e);
                throw new BankSoftException("Generic Exception has been caught while trying to send data to the COM port.", e);
            }
        }

        #region ICommunicator Members

        public event PosEcrDll.Comm.PosEcrEventHandler CommunicationDataReceived;
        public event PosEcrDll.Comm.PosEcrErrorEventHandler CommunicationErrorReceived;


        
        /// <summary>
        /// With no subscriber the reply is dropped, so AuthorizationCommand.Initialize must have
        /// run before any reply arrives.
        /// </summary>
        private void OnMessageReceived(PosEcrDll.Reply message)
        {
            Logger.Log.Debug("Invoking MessageReceived event.");
            if (CommunicationDataReceived != null)
            {
                CommunicationDataReceived(message);
            }
        }

        /// <summary>
        /// Relays library errors to CommunicationErrorReceived; AuthorizationCommand does not
        /// subscribe to it, so an error does not end a waiting exchange.
        /// </summary>
        private void OnErrorReceived(ComError error)
        {
            Logger.Log.Debug("Invoking OnErrorReceived event.");
            if (CommunicationErrorReceived != null)
            {
                CommunicationErrorReceived(error);
            }
        }



        #endregion
    }
}
