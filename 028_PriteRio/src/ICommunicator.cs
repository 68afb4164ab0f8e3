/*
 * Connection contract that sends ECRCommand objects; data and errors come back through the two
 * events, since Send returns nothing.
 */
using PosEcrDll;
using static PosEcrDll.Comm;

namespace PriteRio
{
    internal interface ICommunicator
    {
        void Connect();
        void Disconnect();
        void Send(ECRCommand command);

        event PosEcrEventHandler CommunicationDataReceived;

        event PosEcrErrorEventHandler CommunicationErrorReceived;
    }
}
