/*
 * Accumulates text, single bytes or byte arrays, and exposes the running Length and a ToArray
 * result.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal interface IByteArrayBuilder {
        void Append(string text);
        void Append(byte b);
        void Append(byte[] bytes);
        int Length { get; }
        byte[] ToArray();
    }
}
