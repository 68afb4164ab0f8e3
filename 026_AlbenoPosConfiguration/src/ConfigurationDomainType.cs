namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Represents application domain specific configuration.
    /// </summary>
    /// <remarks>Default configuration directory value could be wrong if specific configuration domain hasn't been choosen, configuration itself could still remain usable depending on the implementation of configuration manager (ConfigurationManager vs ConfigurationManagerPos).</remarks>
    public enum ConfigurationDomainType
    {
        /// <summary>
        /// Unknown configuration.
        /// </summary>
        Unknown,

        /// <summary>
        /// Front-end application.
        /// </summary>
        Pos,

        /// <summary>
        /// Back-office application.
        /// </summary>
        Agent
    }
}
