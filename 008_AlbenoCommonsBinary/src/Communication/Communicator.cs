using System;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Albeno.Commons.Communication
{
    /// <summary>
    /// Byte transport to a device. Send returns the reply, while SendOnly and Receive are separate.
    /// Call Connect before use and Disconnect after.
    /// </summary>
    public interface ICommunicator
    {
        void SendOnly(Byte[] bytes);
        byte[] Send(Byte[] bytes);
        /// <summary>
        /// Throws CommunicationTimeout when no whole message arrives within Timeout.
        /// </summary>
        byte[] Receive();
        event BytesReceivedEventHandler Received;
        /// <summary>
        /// Timeout used for device exchanges, settable per communicator.
        /// </summary>
        int Timeout { get; set; }
        /// <summary>
        /// Opens the connection; throws CommunicationException when it cannot be opened.
        /// </summary>
        void Connect();
        void Disconnect();
        /// <summary>
        /// Exposes the underlying serial port for serial connections.
        /// </summary>
        SerialPort SerialPort { get; }
    }

    public interface ICommunicatorConfiguration
    {
        Int32 Timeout { get; set; }
    }

    public interface ICommunicatorFactory
    {
        /// <summary>
        /// Creates a communicator from the configuration, feeding received bytes to the message
        /// builder.
        /// </summary>
        ICommunicator Create(ICommunicatorConfiguration configuration, IBinaryMessageBuilder messageBuilder);
    }
}
