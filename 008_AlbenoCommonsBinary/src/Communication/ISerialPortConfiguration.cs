/*
 * Serial port settings built on the shared communicator configuration, using the System.IO.Ports
 * Parity and StopBits enums.
 */
namespace Albeno.Commons.Communication {
    using System.IO.Ports;

    public interface ISerialPortConfiguration : ICommunicatorConfiguration {

        string Name { get; set; }
        int BaudRate { get; set; }
        Parity Parity { get; set; }
        int DataBits { get; set; }
        StopBits StopBits { get; set; }
    }
}
