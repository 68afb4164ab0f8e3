namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    /// <summary>
    /// Collects text and bytes for one document sent to the printer.
    /// </summary>
    internal interface IByteArrayBuilder {
        void Append(string text);
        void Append(byte b);
        void Append(byte[] bytes);
        byte[] ToArray();
    }
}
