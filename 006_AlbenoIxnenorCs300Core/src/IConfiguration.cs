/*
 * Exposes connection settings: a serial port name, two timeouts and a read-only checksum.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    public interface IConfiguration
    {
        string SerialPortName { get; set; }

        ushort Checksum { get; }

        int CommunicationTimeout { get; set; }

        int MeasurementTimeout { get; set; }
    }
}
