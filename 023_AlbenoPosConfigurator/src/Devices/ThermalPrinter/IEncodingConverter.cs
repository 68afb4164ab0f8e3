namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    /// <summary>
    /// Turns text into the characters the printer's code page prints.
    /// </summary>
    internal interface IEncodingConverter {
        string Convert(string input);
    }
}
