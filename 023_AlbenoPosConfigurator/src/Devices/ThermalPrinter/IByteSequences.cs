namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    /// <summary>
    /// The printer's command bytes.
    /// </summary>
    internal interface IByteSequences {
        byte[] PaperCut { get; }
        byte[] PrintMode { get; }
    }
}
