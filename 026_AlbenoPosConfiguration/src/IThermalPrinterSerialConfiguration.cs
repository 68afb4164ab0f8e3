namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Representation of a thermal fiscal printer in serial variation.
    /// </summary>
    public interface IThermalPrinterSerialConfiguration : IFiscalPrinterConfiguration
    {
        /// <summary>
        /// Gets or sets customer display.
        /// </summary>
        IDisplayConfiguration Display { get; set; }

        /// <summary>
        /// Gets or sets fiskal printer webservice.
        /// </summary>
        string FiskalizationService { get; set; }

        /// <summary>
        /// Gets or sets paper width size.
        /// </summary>
        ThermalPrinterPaperWidth PaperWidth { get; set; }

        /// <summary>
        /// Gets or sets training mode.
        /// </summary>
        int TrainingMode { get; set; }

        /// <summary>
        /// Gets or sets protocol type.
        /// </summary>
        ProtocolType ProtocolType { get; set; }
    }
}
