/*
 * Appends output for a buffer, or for an additional row, into a caller's IByteArrayBuilder, and
 * exposes the code page type, a margin string and the IPrinterSetupCommands to use.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.Devices.ThermalPrinter;

    internal interface IQrCodeGenerator {
        void Append(IByteArrayBuilder builder, string buffer);
        void AppendAdditionalRow(IByteArrayBuilder builder, string buffer);
        CodePageCyrillicType CodePageType { get; }
        string PadStringMargin { get; }
        IPrinterSetupCommands PrinterSetupCommands { get; }
    }
}
