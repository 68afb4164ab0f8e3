/*
 * Defines the abstract transport: subclasses implement Connect, Disconnect and Send. They pass the
 * bytes they receive to RaiseDataReceived, which forwards them to DataReceived subscribers.
 */
namespace ECR_API
{
    public delegate void CommDataReceivedEventHandler(byte[] data);

    public abstract class CommunicationInterface
    {
        private volatile object dataReceivedLock = new object();

        protected internal abstract void Connect(); 
        protected internal abstract void Disconnect();
        protected internal abstract void Send(byte[] data);
        protected internal event CommDataReceivedEventHandler DataReceived;

        /// <summary>
        /// Runs the subscribers synchronously on the thread that calls it, usually the transport's
        /// receive thread. With no subscriber the bytes are dropped.
        /// </summary>
        protected internal void RaiseDataReceived(byte[] data)
        {
            if (DataReceived != null)
            {
                DataReceived(data);
            }
        }
    }
}
