namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Represetation of a fiscal printer.
    /// </summary>
    public interface IPrinterConfiguration
    {
        /// <summary>
        /// Gets or sets driver name.
        /// </summary>
        string Name { get; set; }
    }
}
