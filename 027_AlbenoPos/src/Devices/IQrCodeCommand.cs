/*
 * Writes output for buffer into the caller's IByteArrayBuilder.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.Devices.ThermalPrinter;

    internal interface IQrCodeCommand{
        void Append(IByteArrayBuilder builder, string buffer);
    }
}
