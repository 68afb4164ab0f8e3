namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Internal cards configuration.
    /// </summary>
    public interface IInternalCardsConfiguration
    {
        /// <summary>
        /// Gets or sets internal cards server url.
        /// </summary>
        string ServerUrl { get; set; }

        /// <summary>
        /// Gets or sets internal cards valid minutes.
        /// </summary>
        int ValidMinutes { get; set; }

        /// <summary>
        /// Gets or sets whether to use alter track.
        /// </summary>
        bool UseAlterTrack { get; set; }
    }
}
