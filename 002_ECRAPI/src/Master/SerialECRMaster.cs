using System.Threading;
using ECR_API.Communication;
using ECR_API.Exceptions;
using ECR_API.Message.Composer;
using ECR_API.Message.Decomposer;

namespace ECR_API.Master
{
    /// <summary>
    /// ECRMaster over a serial line. Each message is sent until the terminal acknowledges it, at
    /// most SendAttempts times; every whole frame received is acknowledged before it is decoded.
    /// </summary>
    public class SerialECRMaster : ECRMaster
    {
        private const int AcknowledgeTimeout = 1000;
        private const int SendAttempts = 3;

        private readonly SerialMessageDecomposer serialDecomposer;
        private readonly AutoResetEvent acknowledged = new AutoResetEvent(false);

        public SerialECRMaster(SerialMessageComposer composer, SerialMessageDecomposer decomposer, SerialCommunicationInterface comm)
            : base(composer, decomposer, comm)
        {
            serialDecomposer = decomposer;
            serialDecomposer.Acknowledged += () => acknowledged.Set();
        }

        protected override void TransmitMessage(byte[] message)
        {
            acknowledged.Reset();
            for (int attempt = 0; attempt < SendAttempts; attempt++)
            {
                Comm.Send(message);
                if (acknowledged.WaitOne(AcknowledgeTimeout))
                {
                    return;
                }
            }
            throw new ECRTimeoutException("The terminal has not acknowledged the message.");
        }

        protected override void DataReceivedHandler(byte[] data)
        {
            foreach (byte[] message in serialDecomposer.Decompose(data))
            {
                Comm.Send(new[] { SerialMessageComposer.ACK });
                HandleDecomposed(message);
            }
        }
    }
}
