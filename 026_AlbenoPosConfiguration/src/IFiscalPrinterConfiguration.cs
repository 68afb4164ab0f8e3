namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Representation of a serial fiscal printer.
    /// </summary>
    public interface IFiscalPrinterConfiguration : IPrinterConfiguration
    {
        /// <summary>
        /// Gets or sets connection speed.
        /// </summary>
        int BaudRate { get; set; }

        /// <summary>
        /// Gets or sets port.
        /// </summary>
        int Port { get; set; }
    }
}
