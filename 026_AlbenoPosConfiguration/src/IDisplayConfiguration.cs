namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Customer display configuration.
    /// </summary>
    public interface IDisplayConfiguration
    {
        /// <summary>
        /// Gets or sets customer display port
        /// </summary>
        int Port { get; set; }
    }
}
