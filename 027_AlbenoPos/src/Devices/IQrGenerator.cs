/*
 * Appends into a builder; AppendEmptyLine is a read-only flag beside it.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.Devices.ThermalPrinter;

    internal interface IQrGenerator {
        void Append(IByteArrayBuilder builder, string buffer);

        bool AppendEmptyLine { get; }

    }
}
