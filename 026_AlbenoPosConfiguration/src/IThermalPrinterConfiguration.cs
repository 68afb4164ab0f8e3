namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Representation of a thermal fiscal printer.
    /// </summary>
    public interface IThermalPrinterConfiguration : IPrinterConfiguration
    {
        /// <summary>
        /// Gets or sets path.
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// Gets or sets customer display.
        /// </summary>
        IDisplayConfiguration Display { get; set; }

        /// <summary>
        /// Gets or sets fiskal printer webservice.
        /// </summary>
        string FiskalizationService { get; set; }
    }
}
