namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Factory that creates new instances of IPosConfigurationManager.
    /// </summary>
    public interface IPosConfigurationManagerFactory
    {
        /// <summary>
        /// Creates new configuration manager.
        /// </summary>
        /// <returns>Configuration manager.</returns>
        IPosConfigurationManager Create();

    }
}
