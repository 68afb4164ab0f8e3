namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// WinserviceSettings Configuration.
    /// </summary>
    public interface IWinServiceConfiguration
    {
        /// <summary>
        /// Gets or sets host port
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets host address
        /// </summary>
        string Iphost { get; set; }
    }
}
